using System.Drawing.Drawing2D;
using Agilent.MassSpectrometry.MIDAC;
using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// uses 2D gfx path object for an irregular selection area with anti-aliasing.
    /// </summary>
    public interface IGraphics2DRegion : ICloneable
    {
        /// <summary>
        /// The axis units state how the path coordinates are to be read.
        /// </summary>
        GraphicsPath GraphicsPath { get; set; }
        MidacUnits XAxisUnits { get; set; }
        MidacUnits YAxisUnits { get; set; }

        /// <summary>
        /// IsEmpty reports whether the region holds no selection; Clear resets it.
        /// </summary>
        bool IsEmpty { get; }
        void Clear();

        /// <summary>
        /// Equals compares regions, and Clone returns a typed copy alongside ICloneable.
        /// </summary>
        bool Equals(IGraphics2DRegion other);
        IGraphics2DRegion Clone();
        String ToString();
    }
}
