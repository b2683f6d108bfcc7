using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// The event data of BDAProgressEventHandler.
    /// </summary>
    public class BDAProgressEventArgs : EventArgs
    {
    }
}
