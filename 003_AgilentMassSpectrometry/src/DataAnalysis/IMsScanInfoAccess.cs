using System;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Not CLS-compliant, so languages other than C# may be unable to use every member.
    /// </summary>
    [CLSCompliant(false)]
    public interface IMsScanInfoAccess
    {
        #region Properties
        /// <summary>
        /// False while data is still being acquired, so counts can grow between reads.
        /// </summary>
        bool AcquisitionIsComplete { get; }
        bool HasFixedCycleData { get; }
        /// <summary>
        /// True when the file holds ion-mobility frames in addition to scans.
        /// </summary>
        bool HasImsFrames { get; }

        IMsScanInfoCollection ScanInfoCollection { get; }

        /// <summary>
        /// Conversion from base data type for m/z - only important GetSpectrum_BinarySearch
        /// which may require m/z axis conversions, if the data directory has been converted.
        /// Otherwise, export raw data is probably what we want. Using base data helps support
        /// convert/recalibrate as well.
        /// </summary>
        IImsUnitConverter FileUnitConverter { get; }

        /// <summary>
        ///  The same data bundle facility as the FileConverter, except with the Zs
        ///  for various spectra representations and calibrants in units of the data for display purposes...
        /// </summary>
        // This CONVERSION object assumes frames are ATOFMS/T1 data.
        IImsUnitConverter FrameUnitConverter(int startFrameNumber, int endFrameNumber);
        // This CONVERSION object assumes frames are ATOFMS/T1 data.
        IImsUnitConverter FrameUnitConverter(List<int> frameNumberList);
        // This CONVERSION object assumes frames are ATOFMS/T1 data.
        IImsUnitConverter FrameUnitConverter(int[] frameNumberArray);
        /// <summary>
        ///  This is specifically for the Frame-specific x axis units for Tof-Tof data...
        ///  ATOFMS, T1 and Tof-Tof...
        ///  You can safely use this property when UseFrameTimeUnits = false...
        /// </summary>
        ITofMassCalInfo FrameTofMassCalInfo(int frameNumber);
        #endregion Properties

        #region Methods
        /// <summary>
        /// Empties the loaded data, and ReadFiles fills it again from disk.
        /// </summary>
        void Clear();
        void ReadFiles();
        /// <summary>
        /// When makeBackups is true, backups of the existing files are kept before they are written
        /// over.
        /// </summary>
        void WriteFiles(bool makeBackups);
        #endregion Methods
    }
}
