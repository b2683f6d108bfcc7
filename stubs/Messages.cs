// Stand-in for the user-message types of the vendor's common assembly (not available): the message
// attributes on the library's enums, and the exception that carries a user message. The text of a
// message is the library's resource named after the message, formatted with its arguments.
using System;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public enum UserMessageType
    {
        Error,
        Warning
    }

    public enum ProgramModule
    {
        DataAccess,
        BaseDataAccess
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MessageTypeAttribute : Attribute
    {
        public MessageTypeAttribute(UserMessageType messageType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class DisplayTextResourceAssemblyAttribute : Attribute
    {
        public DisplayTextResourceAssemblyAttribute(string resourceBaseName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DisplayTextResourceAttribute : Attribute
    {
        public DisplayTextResourceAttribute(string resourceKey)
        {
        }
    }

    public class UserMessage
    {
        public UserMessage(ProgramModule module, Enum message, params object[] args)
        {
            string format = BaseUtilities.GetResourceStringForAssembly(message.GetType().Assembly, message.ToString(), true);
            Text = string.Format(CultureInfo.CurrentCulture, format ?? message.ToString(), args);
        }

        public string Text { get; }
    }

    public class MSDAApplicationException : Exception
    {
        public MSDAApplicationException(UserMessage message)
            : base(message.Text)
        {
        }
    }
}
