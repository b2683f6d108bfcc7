/*
 * Serves the message texts of the embedded resource table as static properties. Each property asks
 * one shared ResourceManager for its key in the current UI culture, and that manager is created
 * the first time any text is read.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The message texts of Properties/Resources.resx, which is embedded as
    /// Agilent.MassSpectrometry.DataAnalysis.Properties.Resources.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read, then kept for the life of the process.
        /// </summary>
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on first read rather than when the type loads. The base name must match
                // the embedded resource's full name, namespace and Properties folder included, or
                // no lookup finds a resource set.
                if (s_resourceManager == null)
                {
                    s_resourceManager = new ResourceManager("Agilent.MassSpectrometry.DataAnalysis.Properties.Resources", typeof(Resources).Assembly);
                }
                return s_resourceManager;
            }
        }

        /// <summary>
        /// Each property looks its key up again on every read, so a change of
        /// CultureInfo.CurrentUICulture shows on the next read. A text missing for that culture
        /// falls back through the parent cultures to the neutral resources.
        /// </summary>
        internal static string Err_CalibrationStep { get { return ResourceManager.GetString("Err_CalibrationStep", CultureInfo.CurrentUICulture); } }
        internal static string Err_MSLevelScanDoNotMatch { get { return ResourceManager.GetString("Err_MSLevelScanDoNotMatch", CultureInfo.CurrentUICulture); } }
        internal static string Err_MultipleCalibStep { get { return ResourceManager.GetString("Err_MultipleCalibStep", CultureInfo.CurrentUICulture); } }
        internal static string InvalidAcqStatus { get { return ResourceManager.GetString("InvalidAcqStatus", CultureInfo.CurrentUICulture); } }
        internal static string InvalidBasePeakMassValue { get { return ResourceManager.GetString("InvalidBasePeakMassValue", CultureInfo.CurrentUICulture); } }
        internal static string InvalidContentsFile { get { return ResourceManager.GetString("InvalidContentsFile", CultureInfo.CurrentUICulture); } }
        internal static string InvalidDDScanID { get { return ResourceManager.GetString("InvalidDDScanID", CultureInfo.CurrentUICulture); } }
        internal static string InvalidMSLevel { get { return ResourceManager.GetString("InvalidMSLevel", CultureInfo.CurrentUICulture); } }
        internal static string InvalidScanID { get { return ResourceManager.GetString("InvalidScanID", CultureInfo.CurrentUICulture); } }
        internal static string InvalidSpectrumID { get { return ResourceManager.GetString("InvalidSpectrumID", CultureInfo.CurrentUICulture); } }
        internal static string NotImplementedColumnName { get { return ResourceManager.GetString("NotImplementedColumnName", CultureInfo.CurrentUICulture); } }
        internal static string NullDefaultCalibFileName { get { return ResourceManager.GetString("NullDefaultCalibFileName", CultureInfo.CurrentUICulture); } }
        internal static string Unspecified_MSScanType { get { return ResourceManager.GetString("Unspecified_MSScanType", CultureInfo.CurrentUICulture); } }
        internal static string UnsupportedCalibFormula { get { return ResourceManager.GetString("UnsupportedCalibFormula", CultureInfo.CurrentUICulture); } }
    }
}
