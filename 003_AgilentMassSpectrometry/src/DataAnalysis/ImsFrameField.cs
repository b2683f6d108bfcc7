/*
 * Identifies the fields of a frame record. Values are implicit, counting up from Unknown at 0, so
 * NumTransients is 27 and UnknownByte is 28; inserting a member renumbers every member after it.
 * Apart from Unknown and FrameRecordStart, the names match the ImsFrameSchemaConstants values.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum ImsFrameField
    {
         Unknown,
         FrameRecordStart,
         FrameId, 
         FrameMethodId, 
         TimeSegmentId, 
         ActualsOffset, 
         CycleNumber,  
         FirstNonzeroDriftBin, 
         FragClass,
         FragEnergy,
         FrameBaseAbund, 
         FrameBaseDriftBin, 
         FrameBaseMsBin, 
         FrameScanTime, 
         FrameSpecAbundLimit, 
         FrameTic, 
         ImsField, 
         ImsPressure, 
         ImsTrapPressure, 
         ImsTemperature, 
         ImsTrapTime, 
         IsolationEndMz, 
         IsolationMz,
         IsolationStartMz, 
         IsolationZ, 
         LastNonzeroDriftBin, 
         MassCalOffset, 
         NumTransients,

        // unknown fields are at the end
         UnknownByte, 
         UnknownShort, 
         UnknownInt,
         UnknownLong,
         UnknownFloat,
         UnknownDouble

    }
}
