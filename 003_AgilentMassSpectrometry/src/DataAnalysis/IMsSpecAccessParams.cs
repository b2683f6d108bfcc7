namespace Agilent.MassSpectrometry.DataAnalysis
{
	/// <summary>
	/// ;
	/// This is the interface for the specAccess structure consisting of the
	/// fields below...
	/// ;; Scan Data Load Parameters...
	/// 'List;Specified by BDA :::3-CommonParamaters;
	/// ≦     ComponentType=Object;ObjectTypeDef=MSSPectrumParams;
	/// ≦     ComponentName=Specified by BDA;
	/// ≦     RequiresCollectionProperties = SpecFmtID|LD|NLD|ByteOffset|ByteCount|NZPointCount|PointCount|AutoLoadSpec;
	///	
	/// ;;Break;;BDA bundled load of spectral data...;;;;;
	/// ≦     Bundle;Include Specified by BDA;False
	/// ≦     Include;Include MinMZ;True;MinMZ;;0.0;;0.1;
	/// ≦     Include;Include MaxMZ;True;MaxMZ;;3000.0;;0.1;
	/// ≦     Include;Include MinY;True;MinY;;0.0;;0.1;
	/// ≦     Include;Include MaxY;True;MaxY;;100.0;;0.1;
	/// ≦     Include;Include MeasNoise;True;MeasNoise;;10.0;;0.1;
	/// ≦     Include;Include DeltaOffset;True;DeltaOffset;;0;;0.1;
	/// 
	/// </summary>
	public interface IMsSpecAccessParams
    {
        #region Methods

		/// <summary>
		/// Copy of these access parameters.
		/// </summary>
		IMsSpecAccessParams Clone();
        #endregion Methods

        #region Properties

        /// <summary>
        /// Specifies the binary format of the actual data pointers in the data relationship.
        /// </summary>
        short SpecFmtId { get; }
		/// <summary>
		/// The format that SpecFmtId names.
		/// </summary>
		IMsSpectrumFmt SpecFmtReference { get; }

        /// <summary>
        /// Spectral data size
        /// </summary>
        int ByteCount { get; }

        /// <summary>
        /// Offset to spectral data
        /// </summary>
        long ByteOffset { get; }
        /// <summary>
        /// Full stored size, which may differ from ByteCount.
        /// </summary>
        int FullByteCount { get; }
        /// <summary>
        /// MinMz and MaxMz bound the X range of the spectrum.
        /// </summary>
        double MaxMz { get; }
        /// <summary>
        /// Minimum value for the spectrum data.
        /// </summary>
		double MinMz { get; }
        /// <summary>
        /// Number of actual spectral points
        /// </summary>
		int PointCount { get; }

        /// <summary>
		/// Number of non-zero spectral points
        /// </summary>
        int NzPointCount { get; }
        /// <summary>
        /// MinY and MaxY bound the Y values of the spectrum.
        /// </summary>
        double MinY { get; }
        double MaxY { get; }
        double MeasuredNoise { get; }
        /// <summary>
        /// Offset applied to Y when data is stored with a single data range.
        /// </summary>
        int OneDataRangeDeltaYOffset { get; }


        #endregion Properties
    }
}
