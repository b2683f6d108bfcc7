/*
 * Callers set each acquisition value through set-only properties, then call WriteContentsXmlFile.
 * That method takes no arguments, so it can only write what was set beforehand.
 */
namespace Agilent.MassSpectrometry
{
    internal interface IContentsXmlWriter
    {
        Agilent.MassSpectrometry.DataAnalysis.AcqStatus AcqStatus { set; }
        System.DateTime AcqDateTime { set; }
        string InstrumentName { set; }
        bool LockedMode { set; }
        string AcqSoftwareVersion { set; }
        Agilent.MassSpectrometry.DataAnalysis.MeasurementType MeasurementType { set; }
        Agilent.MassSpectrometry.DataAnalysis.SeparationTechnique SeparationTechnique { set; }

        void WriteContentsXmlFile();
    }
}
