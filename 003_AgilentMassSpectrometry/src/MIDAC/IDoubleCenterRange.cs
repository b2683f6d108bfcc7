/*
 * Combines the double range and the centered range; its Clone hides both inherited ones.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
    public interface IDoubleCenterRange : ICenterRange<double>, IDoubleRange
    {
        new IDoubleCenterRange Clone();
    }
}
