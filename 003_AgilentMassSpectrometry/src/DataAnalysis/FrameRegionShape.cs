/*
 * Lists the shapes a frame region selection can report through SelectionShape; Unspecified is
 * zero.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum FrameRegionShape
    {
        Unspecified,
        DriftRange,
        MassRange,
        Rectangle,
        Ellipse,
        Polygon,
        AcqTimeRange
    }
}
