using System.Xml.Schema;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Walks a compiled record schema (.xsd): the elements of a complex type's sequence in their
    /// order, each simple-typed element handed to ReadSchemaSimpleType, each complex-typed one
    /// walked in turn under its own name.
    /// </summary>
    internal abstract class SchemaReaderBase : DisposableBase
    {
        /// <summary>
        /// Takes one element of a simple type; parentString names the complex type that holds it
        /// (null for a top-level element).
        /// </summary>
        protected abstract void ReadSchemaSimpleType(string parentString, XmlSchemaElement element);

        protected void ReadXmlSchemaComplexType(string name, XmlSchemaComplexType complexType)
        {
            XmlSchemaGroupBase group = complexType.ContentTypeParticle as XmlSchemaGroupBase;
            if (group == null)
            {
                return;
            }
            foreach (XmlSchemaObject item in group.Items)
            {
                XmlSchemaElement element = item as XmlSchemaElement;
                if (element != null)
                {
                    ReadXmlSchemaElement(name, element);
                }
            }
        }

        protected void ReadXmlSchemaElement(string parentString, XmlSchemaElement element)
        {
            XmlSchemaComplexType complexType = element.ElementSchemaType as XmlSchemaComplexType;
            if (complexType != null)
            {
                ReadXmlSchemaComplexType(element.Name, complexType);
            }
            else
            {
                ReadSchemaSimpleType(parentString, element);
            }
        }
    }
}
