/*
 * Describes a whole method as a parameter set that can also be saved to a path and read back, with
 * ReadValues returning whether reading worked.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using Agilent.MassSpectrometry.DataAnalysis;
    using Agilent.MassSpectrometry.MIDAC;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml.XPath;

    public interface IImsMethod : IMethParameterSet, IMethParameter, IMethParameterXmlIo, IEnumerable
    {
        IImsMethod Clone();
        bool IsFactoryMethod { get; set; }
        void SaveValues(string destinationPath);
        bool ReadValues(string sourcePath);
    }
}
