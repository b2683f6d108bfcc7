/*
 * Signature for handlers of the ValueChangedEvent of IMethParameter; it uses the same argument
 * type as validation events.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public delegate void ImsValueChangeEventHandler(object sender, ImsMethParameterChangeEventArgs args);
}
