/*
 * Lists chromatogram sub types for COM clients. Each member names a display text resource in the
 * resource set given on the type.
 */
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Sub type of a chromatogram (reference ion or fragmented)
    /// </summary>
    [DisplayTextResourceAssembly("Agilent.MassSpectrometry.DataAnalysis.Properties.Resources")]
    [ComVisible(true)]
    [Guid("5CE86451-B114-4e5e-B08A-0495191C2EFA")]
    public enum ChromSubType
    {
        /// <summary>
        /// Unspecified is zero, so a default-initialised field holds this member.
        /// </summary>
        [DisplayTextResource("ChromSubType_Unspecified")]
        Unspecified = 0,

        [DisplayTextResource("ChromSubType_AllIonsFrag")]
        AllIonsFrag = 1,

        [DisplayTextResource("ChromSubType_ReferenceIon")]
        ReferenceIon = 2
    }
}
