/*
 * Holds the name, ordinal number and type of a device. The public properties are set-only, and the
 * values are read back only through the IMidacDeviceInfo getters. A new instance starts with an
 * empty name, ordinal 1 and an unspecified type.
 */
namespace Agilent.MassSpectrometry.MIDAC
{
  internal class MidacDeviceInfo : IMidacDeviceInfo
  {
    public MidacDeviceInfo()
    {
      m_deviceName = string.Empty;
      m_ordinalNumber = 1;
      m_deviceType = DataAnalysis.DeviceType.Unspecified;
    }

    public MidacDeviceInfo(MidacDeviceInfo src)
    {
      m_deviceName = src.m_deviceName;
      m_ordinalNumber = src.m_ordinalNumber;
      m_deviceType = src.m_deviceType;
    }

    public string DeviceName
    {
      set { m_deviceName = value; }
    }

    public int OrdinalNumber
    {
      set { m_ordinalNumber = value; }
    }

    /// <summary>
    /// The DevType value is stored as DataAnalysis.DeviceType by casting its underlying number, and
    /// is cast back on read, so it round-trips unchanged.
    /// </summary>
    public DevType DeviceType
    {
      set { m_deviceType = (DataAnalysis.DeviceType)value; }
    }

    #region IMidacDeviceInfo Members

    IMidacDeviceInfo IMidacDeviceInfo.Clone()
    {
      return new MidacDeviceInfo(this);
    }

    string IMidacDeviceInfo.DeviceName
    {
      get { return m_deviceName; }
    }

    int IMidacDeviceInfo.OrdinalNumber
    {
      get { return m_ordinalNumber; }
    }

    DevType IMidacDeviceInfo.DeviceType
    {
      get { return (DevType)m_deviceType; }
    }
    #endregion

    #region Instance data
    private string m_deviceName;
    private int m_ordinalNumber;
    private DataAnalysis.DeviceType m_deviceType;
    #endregion
  }
}
