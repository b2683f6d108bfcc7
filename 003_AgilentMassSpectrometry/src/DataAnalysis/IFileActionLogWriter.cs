/*
 * A log file writer with operations to remove, begin appending, close, indent, unindent and write
 * messages.
 */
using Agilent.MassSpectrometry.MIDAC;
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IFileActionLogWriter
    {
        void RemoveLogFile();
        void BeginAppending();
        void CloseLogFile();
        void IncreaseIndent();
        void DecreaseIndent();
        void LogMessage(string message);
    }

}
