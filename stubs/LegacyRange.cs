// Stand-in for the range interfaces of the vendor's common assembly (not available) that the
// library's DoubleRange and DoubleCwRange still implement.
using System.Xml;

namespace Agilent.MassSpectrometry.DataAnalysis
{
    public interface IConsistency
    {
        bool CheckingSuspended { get; set; }
        bool HasChanged { get; }
        void MakeConsistent();
    }

    public interface IUnitsAndPrecision
    {
        void CopyFrom(IUnitsAndPrecision source);
        DataUnit DataUnit { get; set; }
        DataValueType DataValueType { get; set; }
        bool Equals(IUnitsAndPrecision other);
        long PrecisionDigits { get; set; }
        DisplayPrecisionType PrecisionType { get; set; }
    }

    public interface IReadOnlyObject
    {
        bool IsReadOnly { get; }
        IReadOnlyObject ReadOnly();
    }

    public interface IRange : IConsistency, IUnitsAndPrecision, IReadOnlyObject
    {
        IRange Clone();
        double Start { get; }
        double End { get; }
        bool Equals(IRange other);
        string ExtendedValueString(bool withUnits, out int nValues);
        bool IsEmpty();
        bool IsValueWithinRange(double valToCheck);
        void SetEmpty();
        string ValueString(bool withUnits, out int nValues);
        void WriteXml(XmlWriter writer);
    }
}
