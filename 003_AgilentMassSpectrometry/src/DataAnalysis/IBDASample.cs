using System;
using System.Data;
using System.Runtime.InteropServices;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface to read the sample information from the data acqusition file.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B5A3F889-9FEC-417e-A945-4590494AC6A6")]
    [ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    public interface IBDASample
    {
        /// <summary>
        /// get all samples based on the category value
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        [ComVisible(false)]
        DataSet GetSampleData(SampleCategory category);


        /// <summary>
        /// Must implement an Indexer to allow access to Display Names without regard to internal name or category
        /// can do a case insensitive compare in the implementation of this so that we can QUERY the data
        /// in an easy way from clients using the Display name for example:
        /// string myActualValue = VirtualSample[DisplayName]
        /// We dont worry about casesensitivity and deal with the fact that were going to have to run through
        /// the entire diccollection to find the request value. Alternative to having a more complext related
        /// dictionary collections - a set with two keys if you will.
        /// </summary>
        /// <param name="internalName"></param>
        /// <returns></returns>
        string GetSampleValue(string internalName);

        /// <summary>
        /// get all samples based on the internal name prefix
        /// </summary>
        /// <param name="internalNamePrefix"></param>
        /// <returns></returns>
        [ComVisible(false)]
        DataSet GetSampleData(string internalNamePrefix);


        /// <summary>
        /// Allows the caller to get an enumerated list of the information with one call instead
        /// of iterating through this object.  Also reduces calls back and forth t othe UI 
        /// for windows bindings. --- better still would be if behind everything was a real object model
        /// that allowed us to bind caches of these values directly.
        /// </summary>
        /// <returns></returns>
        IBDASampleData[] GetSampleCollection(SampleCategory category);

        /// <summary>
        /// Allows the caller to retrieve a collection of sample data by providing a prefix string
        /// To search on.
        /// </summary>
        /// <returns></returns>
        IBDASampleData[] GetSampleInfo(string internalNamePrefix);
    }
}
