/*
 * A range over a comparable struct type, set from a center plus an absolute width, a ppm width, a
 * percent width or separate low and high deltas. It reports those widths and the two half widths
 * back.
 */
using System;

namespace Agilent.MassSpectrometry.MIDAC
{
    public interface ICenterRange<T> : IRange<T> where T : struct, IComparable
    {
        void SetCenterWidth(T center, T width);
        void SetCenterWidthPpm(T center, T widthPpm);
        void SetCenterWidthPct(T center, T widthPct);
        void SetCenterDeltas(T center, T deltaLow, T deltaHigh);

        T Width { get; }
        T WidthPpm { get; }
        T WidthPct { get; }
        void GetHalfWidths(out T lower, out T upper);
        ICenterRange<T> Clone();
    }
}
