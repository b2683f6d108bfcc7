/*
 * Defines one method parameter: an untyped Value with its units and text form, a usage key, flags
 * for limits and allowed values, validation state and message, value-change and validation events,
 * three kinds of equality, and XML reading and writing.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using Agilent.MassSpectrometry.MIDAC;
    using System;
    using System.Xml.XPath;

    public interface IMethParameter : IMethParameterXmlIo
    {
        IMethParameter Clone();
        /// <summary>
        /// This overload takes an IMethParameter, so it does not override object.Equals.
        /// </summary>
        bool Equals(IMethParameter source);
        bool EqualsValue(IMethParameter source);
        bool EqualsStructure(IMethParameter source);
        bool HasLimits { get; }
        bool HasAllowedValues { get; }
        bool IsValid { get; }
        void SetValidation(bool validationState, string validationMessage);
        MidacUnits Units { get; }
        string UsageKey { get; set; }
        bool Validate();
        string ValidationMessage { get; }
        event ImsValidationSetEventHandler ValidationSetEvent;
        event ImsValueChangeEventHandler ValueChangedEvent;
        System.Object Value { get; set; }
        string ValueString { get; }
    }
}
