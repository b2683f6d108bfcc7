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
	internal interface IMsSpecAccessParamsInternal
	{
		#region Properties

		/// <summary>
		/// Specifies the binary format of the actual data pointers in the data relationship.
		/// </summary>
		short SpecFmtId { get; set; }
		/// <summary>
		/// Must match SpecFmtId; setting one without the other leaves the two out of step.
		/// </summary>
		IMsSpectrumFmt SpecFmtReference { get; set; }

		/// <summary>
		/// Spectral data size
		/// </summary>
		int ByteCount { get; set; }

		/// <summary>
		/// Offset to spectral data
		/// </summary>
		long ByteOffset { get; set; }
		/// <summary>
		/// Set with ByteCount and ByteOffset from the same stored record.
		/// </summary>
		int FullByteCount { get; set; }
		double MaxMz { get; set; }
		/// <summary>
		/// Minimum value for the spectrum data.
		/// </summary>
		double MinMz { get; set; }
		/// <summary>
		/// Number of actual spectral points
		/// </summary>
		int PointCount { get; set; }

		/// <summary>
		/// Number of non-zero spectral points
		/// </summary>
		int NzPointCount { get; set; }
		/// <summary>
		/// MinY and MaxY bound the Y values and are filled when the spectrum is loaded.
		/// </summary>
		double MinY { get; set; }
		double MaxY { get; set; }
		double MeasuredNoise { get; set; }
		/// <summary>
		/// Y offset used for single data-range storage.
		/// </summary>
		int OneDataRangeDeltaYOffset { get; set; }


		#endregion Properties
	}
}
