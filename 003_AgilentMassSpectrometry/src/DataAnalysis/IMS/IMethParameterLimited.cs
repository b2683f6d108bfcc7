/*
 * Adds limits of a separate type Tlimit to a typed parameter, plus text that describes them.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public interface IMethParameterLimited<T, Tlimit> : IMethParameter<T>, IMethParameter, IMethParameterXmlIo
    {
        IMethParameterLimits<Tlimit> Limits { get; set;
        }
        string LimitString(bool withType);
    }
}
