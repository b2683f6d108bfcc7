using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Thrown when a scan record holds a field that the reader cannot read: its size is not known,
    /// so the rest of the record cannot be found.
    /// </summary>
    public class UnrecognizedFieldException : Exception
    {
        public UnrecognizedFieldException(string fieldName)
            : base(string.Format("Unrecognized field in scan record: {0}", fieldName))
        {
        }
    }
}
