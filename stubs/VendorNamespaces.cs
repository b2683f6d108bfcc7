// Stand-in for the vendor's assemblies that some files name only in a using directive: the
// namespaces, with none of their types (the files use none of them).
namespace BaseCommon.Type { }
namespace BaseTofConvert { }
namespace ABCBinIo { }
namespace Agilent.MSTofFactory { }
namespace Agilent.TofMethodXml { }
namespace Agilent.MassSpectrometry.MSData { }
namespace Agilent.MassSpectrometry.DataAccess.ImsScanBinary { }
namespace Agilent.MassSpectrometry.FileIO.MIDAC { }
namespace Agilent.MassSpectrometry.DataAnalysis.Internal { }
namespace Agilent.TofMSTools.SampleInformation { }
namespace Agilent.MassSpectrometry.DataAnalysis.MSD { }
namespace MIDAC { }
