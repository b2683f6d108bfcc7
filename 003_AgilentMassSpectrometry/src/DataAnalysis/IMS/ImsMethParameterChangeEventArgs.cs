/*
 * Event arguments carrying one string usage key, set in the constructor and exposed read-only; a
 * null key is kept as given.
 */
using System;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    public class ImsMethParameterChangeEventArgs: EventArgs
    {
        private string m_usageKey;

        public ImsMethParameterChangeEventArgs( string usageKey )
        {
            m_usageKey = usageKey;
        }

        public string UsageKey
        {
            get
            {
                return m_usageKey;
            }
        }
    }

}
