// Stand-in for the utility classes BaseUtilities and BUF of the vendor's common assembly (not
// available): file time stamps, resource strings, scan type to MS level, and the checks that raise
// the library's user messages.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public static class BaseUtilities
    {
        /// <summary>The offset of a time stamp that names no time zone.</summary>
        public static readonly TimeSpan NULL_TIME_SPAN = TimeSpan.MinValue;

        private const int MsMsScanTypes = 0xFF00;

        /// <summary>
        /// Parses an ISO 8601 time stamp into this machine's local time and the offset from UTC it
        /// was written with; a stamp without an offset is taken as local time, with NULL_TIME_SPAN.
        /// </summary>
        public static void ParseFileTimeStamp(string timeStamp, out DateTime time, out TimeSpan offset)
        {
            DateTime parsed = DateTime.Parse(timeStamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (parsed.Kind == DateTimeKind.Unspecified)
            {
                time = DateTime.SpecifyKind(parsed, DateTimeKind.Local);
                offset = NULL_TIME_SPAN;
                return;
            }
            DateTimeOffset stamp = DateTimeOffset.Parse(timeStamp, CultureInfo.InvariantCulture);
            time = stamp.LocalDateTime;
            offset = stamp.Offset;
        }

        /// <summary>Looks the key up in the string resources of the assembly; null if none holds it.</summary>
        public static string GetResourceStringForAssembly(Assembly assembly, string key, bool localized)
        {
            CultureInfo culture = localized ? CultureInfo.CurrentUICulture : CultureInfo.InvariantCulture;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                if (name.EndsWith(".resources", StringComparison.Ordinal))
                {
                    ResourceManager manager = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
                    string text = manager.GetString(key, culture);
                    if (text != null)
                    {
                        return text;
                    }
                }
            }
            return null;
        }

        public static string GetResourceString(string key, bool localized)
        {
            return GetResourceStringForAssembly(typeof(BaseUtilities).Assembly, key, localized);
        }

        public static string GetEnumString(Enum value, bool localized)
        {
            return value.ToString();
        }

        /// <summary>MS/MS scan types give MSMS, the others MS, a mix of both All.</summary>
        public static MSLevel MapScanTypeToMSLevel(MSScanType scanType)
        {
            bool msms = ((int)scanType & MsMsScanTypes) != 0;
            bool ms = ((int)scanType & ~MsMsScanTypes) != 0;
            if (ms && msms)
            {
                return MSLevel.All;
            }
            if (msms)
            {
                return MSLevel.MSMS;
            }
            return ms ? MSLevel.MS : MSLevel.Undefined;
        }
    }

    public static class BUF
    {
        public static void Validate(string filePath)
        {
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("File not found: " + filePath, filePath);
            }
        }

        public static void ThrowUserMessageError(Enum message, string argument)
        {
            throw new MSDAApplicationException(new UserMessage(ProgramModule.BaseDataAccess, message, argument));
        }
    }
}
