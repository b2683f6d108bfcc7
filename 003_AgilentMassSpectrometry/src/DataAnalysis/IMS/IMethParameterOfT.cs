/*
 * Gives a parameter a typed Value and an allowed-values list; the typed Value hides the untyped
 * Value of IMethParameter.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using Agilent.MassSpectrometry.MIDAC;
    using System.Collections.Generic;
    using System.Xml.XPath;
    public interface IMethParameter<T> : IMethParameter, IMethParameterXmlIo
    {
        IMethParameter<T> Clone();
        bool Equals(IMethParameter<T> source);
        T Value { get; set; }
        List<T> AllowedValues { get; set;}
    }
}
