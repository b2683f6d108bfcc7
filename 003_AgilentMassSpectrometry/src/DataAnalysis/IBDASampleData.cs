/*
 * A COM-visible dual interface for one sample data item: a category, a raw object value, and
 * separate display and internal name strings alongside a string display value.
 */
using Agilent.MassSpectrometry.DataAnalysis;
using System;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    [Guid("4E95DCFD-7DA1-4558-8081-043304654CCC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IBDASampleData
    {

        SampleCategory Category { get; set; }
        object DataValue { get; set; }
        string DisplayName { get; set; }
        string DisplayValue { get; set; }
        string InternalName { get; set; }
    }
}
