/*
 * Lets a parameter write itself with an XmlWriter and read itself from an XPath iterator.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System.Xml;
    using System.Xml.XPath;

    public interface IMethParameterXmlIo
    {
        void WriteParameter(XmlWriter writer);
        void ReadParameter(XPathNodeIterator nodeIter);
    }
}
