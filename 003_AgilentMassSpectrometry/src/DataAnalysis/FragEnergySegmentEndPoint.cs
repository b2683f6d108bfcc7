/*
 * Holds one end point of a fragmentation-energy segment as a drift bin and an energy, exposed only
 * through IFragEnergySegmentEndPoint, whose Clone returns an independent copy of both values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
  class FragEnergySegmentEndPoint : IFragEnergySegmentEndPoint
  {
    int m_driftBin;
    float m_fragEnergy;

    public FragEnergySegmentEndPoint()
    {
      // The unset state is drift bin -1 and energy NaN; NaN compares unequal even to itself, so
      // test it with float.IsNaN.
      m_driftBin = -1;
      m_fragEnergy = float.NaN;
    }

    public FragEnergySegmentEndPoint(FragEnergySegmentEndPoint src)
    {
      m_driftBin = src.m_driftBin;
      m_fragEnergy = src.m_fragEnergy;
    }

    #region IFragEnergySegmentEndPoint Members

    IFragEnergySegmentEndPoint IFragEnergySegmentEndPoint.Clone()
    {
      return new FragEnergySegmentEndPoint(this);
    }
    int IFragEnergySegmentEndPoint.DriftBin
    {
      set { m_driftBin = value; }
      get { return m_driftBin; }
    }
    float IFragEnergySegmentEndPoint.FragmentationEnergy
    {
      set { m_fragEnergy = value; }
      get { return m_fragEnergy; }
    }
    #endregion
  }
}
