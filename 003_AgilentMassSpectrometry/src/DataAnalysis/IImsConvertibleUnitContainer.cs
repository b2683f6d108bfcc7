using Agilent.MassSpectrometry.MIDAC;
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// Returns a Boolean reporting whether the unit change happened.
    /// </summary>
    public interface IImsConvertibleUnitContainer
    {
        /// <summary>
        /// <para>Change the units of the frame info properties held</para>
        /// <para>by a frame info object.</para>
        /// </summary>
        Boolean ChangeUnits(IImsUnits desiredUnits, IImsUnitConverter converter);
    }
}
