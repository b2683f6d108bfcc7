namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Constant for dataTable column
    /// </summary>
    public static class ColumnConstants
    {
        /// <summary>
        /// Constant for FileName column in a Datatable
        /// </summary>
        public const string FileName = "FileName";

        /// <summary>
        /// Constant for Category column in a DataTable
        /// </summary>
        public const string Category = "Category";

        /// <summary>
        /// Constant for DisplayName column in a DataTable
        /// </summary>
        public const string DisplayName = "DisplayName";

        /// <summary>
        /// Constant for InternalName column in a DataTable
        /// </summary>
        public const string InternalName = "InternalName";

        /// <summary>
        /// Constant for DataValue column in a DataTable
        /// </summary>
        public const string DataValue = "DataValue";

        /// <summary>
        /// Constant for DisplayValue column in a DataTable
        /// </summary>
        public const string DisplayValue = "DisplayValue";

        /// <summary>
        /// Constant for Unit column in a DataTable
        /// </summary>
        public const string Unit = "Unit";

        ///<summary>
        /// Constant for DisplayEffectType Column in a DataTable
        /// </summary>
        public const string DisplayEffectType = "DisplayEffectType";
    }
}
