/*
 * Lists the user messages the data access layer can raise. Each of the 20 members has an explicit
 * value from 0 to 19 and a MessageType attribute that marks it as an error or a warning. Six
 * members are warnings and the other fourteen are errors.
 */
namespace Agilent.MassSpectrometry.DataAnalysis
{
    /// <summary>
    /// User messages raised by the data access layer
    /// </summary>
    public enum BaseDataAccessMessages
    {
        /// <summary>
        /// Errors and warnings are mixed through the numbering, so a member's value says nothing
        /// about its severity. Read the MessageType attribute to find out.
        /// </summary>
        [MessageType(UserMessageType.Error)]
        ContentsFile_Invalid = 0,

        [MessageType(UserMessageType.Warning)]
        Datafile_NoData = 1,

        [MessageType(UserMessageType.Error)]
        Datafile_OpenError = 2,

        [MessageType(UserMessageType.Error)]
        Datafile_Invalid = 3,

        [MessageType(UserMessageType.Warning)]
        Datafile_Locked = 4,

        [MessageType(UserMessageType.Error)]
        No_MSNonMSData = 5,

        [MessageType(UserMessageType.Error)]
        Datafile_ReadCompleteError = 6,

        [MessageType(UserMessageType.Error)]
        No_MSData = 7,

        [MessageType(UserMessageType.Error)]
        No_UVData = 8,

        /// <summary>
        /// This member and Datafile_NoWorklistFound_AcqCompleted are both warnings; they differ
        /// only in the acquisition state their names give.
        /// </summary>
        [MessageType(UserMessageType.Warning)]
        Datafile_NoWorklistFound_AcqIncomplete = 9,

        [MessageType(UserMessageType.Error)]
        WorklistFile_Old = 10,

        [MessageType(UserMessageType.Error)]
        Matching_Spectrum_Error = 11,

        [MessageType(UserMessageType.Warning)]
        ZeroSpectrumExported = 12,

        [MessageType(UserMessageType.Error)]
        ErrorLoadingXMLFile = 13,

        [MessageType(UserMessageType.Warning)]
        CorruptedScans = 14,

        [MessageType(UserMessageType.Warning)]
        Datafile_NoWorklistFound_AcqCompleted = 15,

        [MessageType(UserMessageType.Error)]
        SamplingType_NotSupported = 16,

        [MessageType(UserMessageType.Error)]
        CantOverwriteFactoryMethod = 17,

        [MessageType(UserMessageType.Error)]
        PressureNotStoredInNonImsFiles_0 = 18,

        [MessageType(UserMessageType.Error)]
        EffectiveDriftLengthOutOfRange_0_1 = 19
    }
}
