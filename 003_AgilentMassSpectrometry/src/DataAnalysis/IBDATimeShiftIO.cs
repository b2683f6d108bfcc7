using System.Linq;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Interface for TimeShiftIO.cs
    /// </summary>
    public interface IBDATimeShiftIO
    {        
        /// <summary>
        /// Gets/Sets the TimeShift model instance
        /// </summary>
        ITimeShiftModel TimeShiftModel { get; set; }

        /// <summary>
        /// Gets the TimeShift model parameters associated with a TimeShiftModel
        /// </summary>
        ITimeShiftModelParameters TimeShiftModelParameters { get;}
        /// <summary>
        /// Writes the Time shift xml file.
        /// </summary>
        void WriteTimeShiftXmlFile();

        /// <summary>
        /// Removes the timeshift from all the files in the dataanalysis file list.
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// unlock current file and delete its TS xml
        /// </summary>
        void RemoveCurrent();

        /// <summary>
        /// For PH... compare TS model names
        /// </summary>
        bool Equals(IBDATimeShiftIO other);


    }
}
