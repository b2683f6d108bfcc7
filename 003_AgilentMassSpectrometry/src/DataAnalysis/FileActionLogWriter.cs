/*
 * Writes indented, time-stamped lines to a log file in the AcqData folder under a data path.
 * LogMessage writes only after BeginAppending opens a writer and drops messages otherwise.
 * BeginAppending and RemoveLogFile first close any open writer.
 */
using System;
using System.Text;
using System.IO;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    class FileActionLogWriter : IFileActionLogWriter
    {
        private TextWriter m_logWriter;
        private string m_logFilePath;
        private int m_indent;

        public FileActionLogWriter(string dataFilePath, string logFileName)
        {
            // For example, "D:\run.d" and "log.txt" give "D:\run.d\AcqData\log.txt".
            m_logFilePath = Path.Combine(dataFilePath, "AcqData", logFileName);
            m_logWriter = null;
            m_indent = 0;
        }

        void IFileActionLogWriter.RemoveLogFile()
        {
            ((IFileActionLogWriter)this).CloseLogFile();
            // Closing first releases this object's own handle so the delete is not blocked by it.
            if (File.Exists(m_logFilePath))
            {
                File.Delete(m_logFilePath);
            }
        }

        void IFileActionLogWriter.BeginAppending()
        {
            ((IFileActionLogWriter)this).CloseLogFile();
            // Passing true appends to an existing file instead of overwriting it.
            m_logWriter = new StreamWriter(m_logFilePath, true, Encoding.Default);
        }

        void IFileActionLogWriter.CloseLogFile()
        {
            if (m_logWriter != null) { m_logWriter.Flush(); m_logWriter.Close(); }
            m_logWriter = null;
        }

        void IFileActionLogWriter.IncreaseIndent() { m_indent++; }
        void IFileActionLogWriter.DecreaseIndent() { m_indent--; if (m_indent < 0) { m_indent = 0; } }

        void IFileActionLogWriter.LogMessage(string message)
        {
            if (m_logWriter != null)
            {
                string s = null;
                // With m_indent 2, "x" becomes "\t\tx"; with 0, the null s concatenates to just
                // the message.
                for (int i = m_indent; i > 0; i--)
                {
                    s += "\t";
                }
                s += message;
                m_logWriter.WriteLine(TimeStampedString(s));
            }
        }

        private string TimeStampedString(string msg)
        {
            DateTime now = DateTime.Now;
            // Local time in the current culture's default format, then a tab, then the message.
            return string.Format("{0}\t{1}", now.ToString(), msg);
        }
    }
}
