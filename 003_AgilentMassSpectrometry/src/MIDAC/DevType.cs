/*
 * Device kinds with explicit values. Detector names sit mostly in 10 to 19 and 50 to 52, pump
 * names in 30 to 35, and CompactLC names in 90 to 99. Because every value is explicit, inserting a
 * member renumbers nothing. Declaration order does not follow the numbers: MultiColumnCluster at
 * 83, NitrogenPhosphorousDetector at 51 and FlamePhotometricDetector at 52 come last. C# accepts
 * duplicate values without error, so check the numbers in use before adding a member.
 */
using Agilent.MassSpectrometry.DataAnalysis;

namespace Agilent.MassSpectrometry.MIDAC
{
    public enum DevType
    {
        Unknown = 0,
        Mixed = 1,
        Quadrupole = 2,
        IonTrap = 3,
        TimeOfFlight = 4,
        TandemQuadrupole = 5,
        QuadrupoleTimeOfFlight = 6,
        FlameIonizationDetector = 10,
        ThermalConductivityDetector = 11,
        RefractiveIndexDetector = 12,
        MultiWavelengthDetector = 13,
        DiodeArrayDetector = 14,
        VariableWavelengthDetector = 15,
        AnalogDigitalConverter = 16,
        ElectronCaptureDetector = 17,
        FluorescenceDetector = 18,
        EvaporativeLightScatteringDetector = 19,
        ALS = 20,
        WellPlateSampler = 21,
        MicroWellPlateSampler = 22,
        CTC = 23,
        IsocraticPump = 30,
        BinaryPump = 31,
        QuaternaryPump = 32,
        CapillaryPump = 33,
        NanoPump = 34,
        LowFlowPump = 35,
        ThermostattedColumnCompartment = 40,
        ChipCube = 41,
        CANValves = 42,
        UIB2 = 43,
        FlexCube = 44,
        GCDetector = 50,
        CE = 60,
        SFC = 70,
        PumpValveCluster = 80,
        ColumnCompCluster = 81,
        HDR = 82,
        CompactLCIsoPump = 90,
        CompactLCGradPump = 91,
        CompactLC1220IsoPump = 92,
        CompactLC1220GradPump = 93,
        CompactLCColumnOven = 94,
        CompactLCSampler = 95,
        CompactLC1220Sampler = 96,
        CompactLCVWD = 97,
        CompactLC1220VWD = 98,
        CompactLC1220DAD = 99,
        MultiColumnCluster = 83,
        NitrogenPhosphorousDetector = 51,
        FlamePhotometricDetector = 52
    }
}
