using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface defines the functionalities of VirtualActual object
    /// </summary>
    [GuidAttribute("D82436B0-4914-40e5-B4B5-351678F0F871")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBDAActualData
    {
        /// <summary>
        /// Get/Set to specify the Category value
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Get/Set to specify the Data value represented by the VirtualActual object    
        /// </summary>
        object DataValue { get; set; }

        /// <summary>
        /// Get/Set the effect to use to display the data 
        /// </summary>
        DisplayEffectType DisplayEffectType { get; set; }

        /// <summary>
        /// Get/Set to specify the display name
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Get/Set the formated string to display the value e.g. - 3.4 C
        /// </summary>
        string DisplayValue { get; set; }

        /// <summary>
        /// Get/Set the internal name to uniquely identify the VirtualActual object
        /// </summary>
        string InternalName { get; set; }

        /// <summary>
        /// Get/Set to specify the Unit
        /// </summary>
        string Unit { get; set; }

    }
}
