/*
 * Tests saving and reading back the values of an IMS method parameter set through a small subclass
 * with three keyed parameters. A path ending in .m is treated as a method folder that gets
 * DaMethod/ImsBrowser/browser.xml, and an .xml path as the file itself. Reading must restore every
 * value so that Equals holds. A different Version makes ReadValues return false. A method marked
 * as factory refuses to be overwritten.
 */
using System;
using System.IO;
using Agilent.MassSpectrometry.DataAnalysis;
using Agilent.MassSpectrometry.DataAnalysis.IMS;
using Agilent.MassSpectrometry.MIDAC;
using Xunit;

namespace Tests.Agilent
{
    public class MethodParameterTests
    {
        /// <summary>A caller's method: an ImsMethodParameterSet that adds its parameters.</summary>
        private class BrowserMethod : ImsMethodParameterSet
        {
            /// <summary>
            /// Each parameter is found later by its usage key, e.g. restored["DriftTime"].
            /// </summary>
            public BrowserMethod(double driftTime, string name, double mzMin, double mzMax)
            {
                AddParameter(Parameter(new MethParameter<double>(), "DriftTime", driftTime));
                AddParameter(Parameter(new MethParameter<string>(), "Name", name));
                AddParameter(Parameter(new MethParameterMinMaxRange<double>(), "MzRange", (IRange<double>)new Range<double>(mzMin, mzMax)));
            }

            /// <summary>
            /// VClone uses this copy constructor, so a clone stays a BrowserMethod.
            /// </summary>
            private BrowserMethod(BrowserMethod source)
                : base(source)
            {
            }

            protected override IMethParameter VClone()
            {
                return new BrowserMethod(this);
            }

            /// <summary>
            /// Returned as the non-generic interface so it fits AddParameter.
            /// </summary>
            private static IMethParameter Parameter<T>(IMethParameter<T> parameter, string key, T value)
            {
                parameter.UsageKey = key;
                parameter.Value = value;
                return parameter;
            }
        }

        [Fact]
        public void SavedValuesAreRestored()
        {
            string method = Path.Combine(TestData.NewFolder(), "Browser.m");
            IImsMethod saved = new BrowserMethod(12.5, "Run 1", 100, 1700);
            saved.SaveValues(method);
            Assert.True(File.Exists(Path.Combine(method, "DaMethod", "ImsBrowser", "browser.xml")));

            // Built with other values first, so the Equals check before reading shows that
            // ReadValues did the change.
            IImsMethod restored = new BrowserMethod(0, "", 1, 2);
            Assert.False(restored.Equals((IMethParameter)saved));
            Assert.True(restored.ReadValues(method));
            Assert.Equal(12.5, ((IMethParameter<double>)restored["DriftTime"]).Value);
            Assert.Equal("Run 1", ((IMethParameter<string>)restored["Name"]).Value);
            Assert.Equal(1700.0, ((IMethParameter<IRange<double>>)restored["MzRange"]).Value.Max);
            Assert.True(restored.Equals((IMethParameter)saved));
        }

        [Fact]
        public void RefusesOtherVersionsAndFactoryMethods()
        {
            string folder = TestData.NewFolder();
            IImsMethod method = new BrowserMethod(12.5, "Run 1", 100, 1700);
            // A path that is neither .m nor .xml gives ArgumentException.
            Assert.Throws<ArgumentException>(() => method.SaveValues(Path.Combine(folder, "Browser.txt")));

            string otherVersion = Path.Combine(folder, "Other.xml");
            method.SaveValues(otherVersion);
            File.WriteAllText(otherVersion, File.ReadAllText(otherVersion).Replace("<Version>1.0</Version>", "<Version>2.0</Version>"));
            // Another version is refused by returning false, not by throwing.
            Assert.False(method.ReadValues(otherVersion));

            string factory = Path.Combine(folder, "Factory.m");
            method.SaveValues(factory);
            string browser = Path.Combine(factory, "DaMethod", "ImsBrowser", "browser.xml");
            File.WriteAllText(browser, File.ReadAllText(browser).Replace("<Method>", "<Method factory=\"true\">"));
            Assert.Throws<MSDAApplicationException>(() => method.SaveValues(factory));
            // The refused save leaves the existing file in place.
            Assert.True(File.Exists(browser));
        }
    }
}
