/*
 * Writes a set of IMS frame methods to an indented IMSFrameMeth.xml file in the layout
 * ImsFrameMethReader parses. The file has a FrameMethods root holding a FileVersion of 1.1 and one
 * FrameMethod element per method. The methods are first indexed by ID, which rejects duplicates,
 * and are then written in ascending ID order. Each property is written only when it differs from
 * its unset marker, and explanatory XML comments are added only inside the first method written.
 * Numbers are formatted with the invariant culture, so decimals always use a period whatever the
 * machine's settings.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Globalization;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class ImsFrameMethodWriter
    {
        /// <summary>
        /// Written as FileVersion, so the reader's version 1.0 adjustments never apply to files
        /// produced here.
        /// </summary>
        const string CURRENT_FRAME_METHOD_VERSION = "1.1";

        /// <summary>
        /// Copies any collection into a list so that both entry points use the one writer below.
        /// </summary>
        public void WriteFrameMethods(string acqDataPath, ICollection<IImsFrameMethod> methodCollection)
        {
            List<IImsFrameMethod> methodList = new List<IImsFrameMethod>(methodCollection);
            WriteFrameMethods(acqDataPath, methodList);
        }

        public void WriteFrameMethods(string acqDataPath, List<IImsFrameMethod> methodList)
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;

            System.Xml.XmlWriter xw = null;
            try
            {
                // The file name is appended with no separator in between, so acqDataPath must
                // already end with one; "run.d/AcqData/" gives "run.d/AcqData/IMSFrameMeth.xml".
                string filePath = acqDataPath + @"IMSFrameMeth.xml";
                System.Xml.XmlWriterSettings xws = new XmlWriterSettings();
                xws.IndentChars = "    ";
                xws.Indent = true;

                // Creating the writer replaces any existing file at this path.
                xw = System.Xml.XmlWriter.Create(filePath, xws);
                xw.WriteStartElement("FrameMethods");

                xw.WriteElementString("FileVersion", CURRENT_FRAME_METHOD_VERSION);

                // IDs are widened to int for the dictionary and the sort. A repeated ID throws
                // before any FrameMethod element is written, but the root and FileVersion are
                // already written, and the finally block still flushes and closes the file.
                Dictionary<int, IImsFrameMethod> frameMethodDict = new Dictionary<int, IImsFrameMethod>();
                List<int> idList = new List<int>();
                foreach (IImsFrameMethod frameMethod in methodList)
                {
                    if (frameMethodDict.ContainsKey(frameMethod.FrameMethId))
                    {
                        throw new Exception("FrameMethod ID values are not unique");
                    }
                    frameMethodDict.Add((int)frameMethod.FrameMethId,frameMethod);
                    idList.Add((int)frameMethod.FrameMethId);
                }
                // Sorting makes the output order independent of the input order; methods with IDs
                // 5, 2 and 9 are written as 2, 5, 9.
                idList.Sort();
                IImsFrameMethod fm;
                // Explanatory comments go only into the first FrameMethod, the one with the lowest
                // ID, and only for fields that method writes. A field that first appears in a
                // later method gets no comment.
                bool firstEntry = true;
                foreach (int id in idList)
                {
                    fm = frameMethodDict[id];
                    xw.WriteStartElement("FrameMethod");

                    xw.WriteAttributeString("FrameMethId", fm.FrameMethId.ToString(ci));

                    // The unset markers below are NaN for floating values, zero or less for IDs
                    // and most counts, and UNKNOWN, OFF, None, raw or Uninitialized for enums. An
                    // element left out means the reader keeps that property at its starting value.
                    if (fm.DefMassCalId > 0)
                    {
                        xw.WriteElementString("DefMassCalId", fm.DefMassCalId.ToString(ci));
                    }

                    if (!double.IsNaN(fm.DetectorGainDeltaTo))
                    {
                        xw.WriteElementString("DetectorGainDeltaTo", fm.DetectorGainDeltaTo.ToString(ci));
                    }

                    // Enums are written as their integer values, which the reader casts back to
                    // the enum.
                    if (fm.DetectorGainMode != TofMsProcessingMode.raw)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Raw; 2=HiLow; 4=DualGain; 8=TLPP; etc");
                        }
                        xw.WriteElementString("DetectorGainMode", ((int)(fm.DetectorGainMode)).ToString(ci));
                    }

                    if (!double.IsNaN(fm.DetectorGainRatio))
                    {
                        xw.WriteElementString("DetectorGainRatio", fm.DetectorGainRatio.ToString(ci));
                    }

                    if (!float.IsNaN(fm.FragEnergy))
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("Volts");
                        }

                        xw.WriteElementString("FragEnergy", fm.FragEnergy.ToString(ci));
                    }

                    if (fm.FragEnergyMode != FragEnergyMode.Uninitialized)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Fixed; 2=MultiSegment");
                        }
                        xw.WriteElementString("FragEnergyMode", ((int)fm.FragEnergyMode).ToString(ci));
                    }

                    // Segments are written in list order, with the drift bin in db and the energy
                    // in e, the two attributes the reader parses. A null or empty list writes no
                    // element.
                    if (fm.FragEnergySegments != null && fm.FragEnergySegments.Count>0)
                    {
                        xw.WriteStartElement("FragEnergySegments");
                        foreach (IFragEnergySegmentEndPoint endPoint in fm.FragEnergySegments)
                        {
                            xw.WriteStartElement("EndPoint");
                            xw.WriteAttributeString("db",endPoint.DriftBin.ToString(ci));
                            xw.WriteAttributeString("e",endPoint.FragmentationEnergy.ToString(ci));
                            xw.WriteEndElement();
                        }
                        xw.WriteEndElement();
                    }

                    if (fm.FragOpMode != Agilent.MassSpectrometry.MIDAC.FragmentationOpMode.OFF)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=None; 2=Selective; 4=NonSelective; 8=HiLoFrag");
                        }
                        xw.WriteElementString("FragOpMode", ((int)fm.FragOpMode).ToString(ci));
                    }

                    if (!double.IsNaN(fm.FrameDtPeriod))
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("milliseconds");
                        }

                        xw.WriteElementString("FrameDtPeriod", fm.FrameDtPeriod.ToString(ci));
                    }

                    if (!double.IsNaN(fm.FrameMsXPeriod))
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("nanoseconds");
                        }

                        xw.WriteElementString("FrameMsXPeriod", fm.FrameMsXPeriod.ToString(ci));
                    }

                    if (!double.IsNaN(fm.FrameSpecAbundLimit))
                    {
                        xw.WriteElementString("FrameSpecAbundLimit", fm.FrameSpecAbundLimit.ToString(ci));
                    }

                    if (fm.FrameSpecFmtId > 0)
                    {
                        xw.WriteElementString("FrameSpecFmtId", fm.FrameSpecFmtId.ToString(ci));
                    }

                    if (fm.FrameType != ImsFrameType.UNKNOWN)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Sample; 2=Calibration; etc.");
                        }
                        xw.WriteElementString("FrameType", ((int)fm.FrameType).ToString(ci));
                    }

                    if (!double.IsNaN(fm.ImsField))
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("Volts/cm");
                        }

                        xw.WriteElementString("ImsField", fm.ImsField.ToString(ci));
                    }

                    // ImsGas is checked with IsNullOrEmpty, so whitespace-only text is still
                    // written, unlike ImsMuxSequence below.
                    if (!string.IsNullOrEmpty(fm.ImsGas))
                    {
                        xw.WriteElementString("ImsGas", fm.ImsGas);
                    }

                    if (fm.ImsGateMode != ImsGateMode.OFF)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=SingleGate; 2=MuxGate; etc.");
                        }
                        xw.WriteElementString("ImsGateMode", ((int)fm.ImsGateMode).ToString(ci));
                    }

                    if (!double.IsNaN(fm.ImsGateOpenTime))
                    {

                        if (firstEntry)
                        {
                            xw.WriteComment("Milliseconds");
                        }

                        xw.WriteElementString("ImsGateOpenTime", fm.ImsGateOpenTime.ToString(ci));
                    }

                    if (fm.ImsMuxProcessing != ImsMuxProcessing.NONE)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=None; 2=RealTime; 3=PostRun; etc.");
                        }
                        xw.WriteElementString("ImsMuxProcessing", ((int)fm.ImsMuxProcessing).ToString(ci));
                        // The sequence is nested inside the mux check, so it is written only when
                        // mux processing is not NONE and the text is not null, empty or
                        // whitespace.
                        if (!string.IsNullOrWhiteSpace(fm.ImsMuxSequence))
                        {
                            if (firstEntry)
                            {
                                xw.WriteComment("1=gate open, 0=gate closed; e.g., '0010111'");
                            }
                            xw.WriteElementString("ImsMuxSequence", fm.ImsMuxSequence);
                        }
                    }

                    if (fm.ImsTrapMode != ImsTrapMode.OFF)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Single; 2=Dynamic; 3=Multi; 4=Stitched; etc.");
                        }
                        xw.WriteElementString("ImsTrapMode", ((int)fm.ImsTrapMode).ToString(ci));
                    }

                    if (!double.IsNaN(fm.ImsTrapTime))
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("milliseconds");
                        }

                        xw.WriteElementString("ImsTrapTime", fm.ImsTrapTime.ToString(ci));
                    }

                    if (fm.IonizationMode != IonizationMode.None)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Mixed; 2=EI; 4=CI; 64=ESI; etc");
                        }
                        xw.WriteElementString("IonizationMode", ((int)fm.IonizationMode).ToString(ci));
                    }

                    if (fm.FrameIonPolarity != IonPolarity.IonPolarity_Unknown)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("0=Pos; 1=Neg; 3=Mixed");
                        }
                        xw.WriteElementString("IonPolarity", ((int)(fm.FrameIonPolarity)).ToString(ci));
                    }

                    // Unlike the other counts, MaxMsBin and MinMsBin are written when zero,
                    // because only negative values count as unset for them.
                    if (fm.MaxMsBin >= 0)
                    {
                        xw.WriteElementString("MaxMsBin", fm.MaxMsBin.ToString(ci));
                    }

                    if (fm.MaxMsPerFrame > 0)
                    {
                        xw.WriteElementString("MaxMsPerFrame", fm.MaxMsPerFrame.ToString(ci));
                    }

                    if (fm.MinMsBin >= 0)
                    {
                        xw.WriteElementString("MinMsBin", fm.MinMsBin.ToString(ci));
                    }

                    if (fm.NumActuals > 0)
                    {
                        xw.WriteElementString("NumActuals", fm.NumActuals.ToString(ci));
                    }

                    if (fm.NumTransients > 0)
                    {
                        xw.WriteElementString("NumTransients", fm.NumTransients.ToString(ci));
                    }

                    if (!double.IsNaN(fm.Threshold))
                    {
                        xw.WriteElementString("Threshold", fm.Threshold.ToString(ci));
                    }
                    
                    if (fm.TfsPeakFmtId > 0)
                    {
                        xw.WriteElementString("TfsPeakSpecFormatId", fm.TfsPeakFmtId.ToString(ci));
                    }

                    if (fm.TfsProfileFmtId > 0)
                    {
                        xw.WriteElementString("TfsProfileSpecFormatId", fm.TfsProfileFmtId.ToString(ci));
                    }

                    if (fm.TfsStorageMode != MSStorageMode.UNKNOWN)
                    {
                        if (firstEntry)
                        {
                            xw.WriteComment("1=Mixed; 2=Profile; 3=Peak");
                        }
                        xw.WriteElementString("TfsStorageMode", ((int)(fm.TfsStorageMode)).ToString(ci));
                    }

                    xw.WriteEndElement(); // close tag FrameMethod
                    // Cleared after the first method so that each explanatory comment appears at
                    // most once per file.
                    firstEntry = false;
                }

                xw.WriteEndElement(); // FrameMethods psuedo-root close tag

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Flush and Close run whether writing succeeded or failed, which releases the
                // file; after a failure it holds only what was written before the exception.
                if (xw != null)
                {
                    xw.Flush();
                    xw.Close();
                }
            }
        }
    }
}
