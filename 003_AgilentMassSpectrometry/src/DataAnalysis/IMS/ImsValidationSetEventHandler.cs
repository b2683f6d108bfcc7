/*
 * Signature for handlers of the ValidationSetEvent of IMethParameter, receiving the sender and
 * change arguments.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public delegate void ImsValidationSetEventHandler(object sender, ImsMethParameterChangeEventArgs args);
}
