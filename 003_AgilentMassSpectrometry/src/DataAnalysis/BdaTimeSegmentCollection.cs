using System;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// This class wraps the IrmTimeSegment table for a single IRM (one row
    /// in the IrmOptimization Table)
    /// </summary>
   internal class BdaTimeSegmentCollection : IBdaTimeSegmentCollection
    {
       private IRMStatus m_status;
       private IBdaTimeSegment[] m_segments;

       /// <summary>
       /// A null segment array is the empty state, and it stays null until segments are set.
       /// </summary>
       public BdaTimeSegmentCollection() {
           m_segments = null;
           m_status = IRMStatus.MaybeActive;
       }

       /// <summary>
       /// The array is rebuilt and each segment is cloned, so changing one copy never affects the
       /// other. A null entry in the source array throws here.
       /// </summary>
       public BdaTimeSegmentCollection(BdaTimeSegmentCollection src) {
           m_status = src.m_status;
           m_segments = null;
           if (src.m_segments != null) {
               m_segments = new IBdaTimeSegment[src.m_segments.Length];
               for (int i = 0; i < m_segments.Length; i++) {
                   m_segments[i] = src.m_segments[i].Clone();
               }
           }
       }


        #region IBdaTimeSegmentCollection Members
       /// <summary>
       /// Get/Set the Status for the IRM
       /// </summary>
       IRMStatus IBdaTimeSegmentCollection.IrmStatus {
           get {
               return m_status;
           }
           set {
               // Unlisted numeric values cast to IRMStatus fail here, so the stored status always
               // stays inside the four accepted values.
               switch (value) {
                   case IRMStatus.Active:
                   case IRMStatus.Maintenance:
                   case IRMStatus.MaybeActive:
                   case IRMStatus.NotActive:
                       this.m_status = value;
                       break;
                   default:
                       throw new ArgumentException("Invalid IRM Status");
               }
           }
       }

       /// <summary>
       /// retrieved (or set) all of the timesegments for this IRM as an array
       /// </summary>
       IBdaTimeSegment[] IBdaTimeSegmentCollection.TimeSegments { 
           // The getter and setter share the array by reference without copying it, so changes
           // made by the caller are visible here. Null is accepted by the setter.
           get {
               return m_segments;
           }
           set {
               this.m_segments = value;
           }
       }

       /// <summary>
       /// Return an independent, equivalent deep copy
       /// </summary>
       IBdaTimeSegmentCollection IBdaTimeSegmentCollection.Clone() {
           return new BdaTimeSegmentCollection(this);
       }
       #endregion
        
    }
}
