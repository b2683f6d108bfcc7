/*
 * Defines string keys for error conditions in the IMS data-analysis code, such as unsupported file
 * extensions, files that are missing or not open, out-of-range frame, drift and flight-time bins,
 * non-unique or non-increasing RT values and schema validation failures. Every value starts with
 * "Err_". Nothing in this class reads the keys, so what each key produces depends on the callers
 * that use it.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    static public class FAResourceKeys
    {
        /// <summary>
        /// Most fields are public and writable, not const, so any caller can reassign a key for the
        /// whole process.
        /// </summary>
        static public string NOT_IMPLEMENTED = "Err_NotImplemented";
        static public string INVALID_SCHEMA_FILE_VERSION = "Err_InvalidSchemaFileVersion";
        static public string UNSUPPORTED_FILE_EXTENSION = "Err_UnsupportedFileExtension";
        static public string NONEXISTENT_FILE = "Err_NonExistentFile";
        static public string CANT_OPEN_FILE = "Err_CantOpenFile";
        static public string FILE_NOT_OPEN = "Err_FileNotOpen";
        static public string FRAME_NUM_OUT_OF_RANGE = "Err_FrameNumOutOfRange";
        static public string NONEXISTENT_TOFCAL = "Err_NonexistentTofCal";
        static public string NONEXISTENT_BINRANGE = "Err_NonexistentBinRange";
        /// <summary>
        /// Unlike the other fields, this one is a const. The compiler copies its value into every
        /// calling assembly, so callers must be recompiled to see a change. It cannot be reassigned
        /// at run time, and it can be used where a constant is required, such as a case label.
        /// </summary>
        public const string CANT_OPEN_FRAMEBIN = "Err_CantCreateFrameBinFile";
        static public string OUTPUT_FILE_NOT_OPEN = "Err_OutputFileNotOpen";
        static public string CANT_LOCK_FILE = "Err_CantGetFileLock";
        static public string BAD_FILE_TYPE = "Err_BadFileType";
        static public string BAD_FILE_VERSION = "Err_BadFileVersion";
        static public string ILLEGAL_ID_VALUE = "Err_IllegalIdValue";
        static public string NONUNIQUE_ID = "Err_NonUniqueId";
        static public string UNSUPPORTED_VALUE = "Err_UnsupportedValue";
        static public string NOT_ENOUGH_FORMATS = "Err_NotEnoughFormats";
        static public string SCHEMA_VALIDATION_ERROR = "Err_SchemaValidation";
        static public string RT_NONUNIQUE = "Err_NonUniqueRt";
        static public string RT_NONINCREASING = "Err_NonIncreasingRt";
        static public string FT_BIN_OUT_OF_RANGE = "Err_FlightTimeBinOutOfRange";
        static public string DRIFT_BIN_OUT_OF_RANGE = "Err_DriftBinOutOfRange";
    }
}
