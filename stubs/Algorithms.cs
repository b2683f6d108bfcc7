// Stand-in for the algorithm helpers of the vendor's common assembly (not available): the base of
// the library's disposable readers, progress reporting and cancelling of long reads, and firing an
// event to each of its handlers in turn.
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public abstract class DisposableBase : IDisposable
    {
        private bool m_disposed;

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;
                Cleanup();
            }
        }

        protected virtual void Cleanup()
        {
        }
    }

    public enum ProgressStage
    {
        Waiting,
        Working,
        Processing
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(ProgressStage stage, string stageMessage, int percentComplete)
        {
            ProgressStage = stage;
            StageMessage = stageMessage;
            PercentComplete = percentComplete;
        }

        public ProgressStage ProgressStage { get; }
        public string StageMessage { get; }
        public int PercentComplete { get; }
    }

    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    public class CancelIndicator
    {
        public bool Cancel { get; set; }
    }

    public interface IInterruptAlgorithm
    {
        CancelIndicator CancelIndicator { get; set; }
        event ProgressEventHandler ProgressEvent;
    }

    public static class EventHelper
    {
        public static void FireEventSynchronously(Delegate handler, object sender, EventArgs args)
        {
            FireEventSynchronously(handler, new object[] { sender, args });
        }

        /// <summary>Calls each handler and waits for it.</summary>
        public static void FireEventSynchronously(Delegate handler, object[] args)
        {
            if (handler != null)
            {
                handler.DynamicInvoke(args);
            }
        }
    }
}
