/*
 * Loads and saves the per-frame-method settings kept in AcqData/IMSFrameMeth.xml under the data
 * directory given at construction. ReadFile clears the held data, opens the file and passes the
 * reader to ReadFrameMethFile. That method checks FileVersion, builds one ImsFrameMethod per
 * FrameMethod element, fills in defaults for version 1.0 files, validates each method and collects
 * them by FrameMethId. WriteFile goes the other way from whatever m_data holds: it writes methods
 * in ascending id order and leaves out any value that still holds its 'not set' marker. Data and
 * ReadFile share m_data, so Data must be set, or a ReadFile must have succeeded, before WriteFile
 * is called; otherwise reading m_data.Keys throws.
 */
namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;
    using Agilent.MassSpectrometry.MIDAC;

    // <summary>
    // Reads and writes 'IMSFrameMeth.xml' file
    // </summary>
    internal class ImsFrameMethXmlIo
    {
        // <summary>
        // Constant string indicating the current version of the IMSFrameMeth file.
        // </summary>
        private const string CURRENT_FRAME_METHOD_VERSION = "1.1";

        // <summary>
        // Full pathname to directory containing 'scan.bin' and 'IMSFrameMeth.xml' files.
        // </summary>
        private string m_dataFilePath;

        // <summary>
        // Data read from, or written to, IMSFrameMeth.xml file.
        // </summary>
        private IImsFrameMethXmlData m_data;

        /// <summary>
        /// Initializes a new instance of the ImsFrameMethXmlIo class.
        /// </summary>
        /// <param name="dataFilePath">Gets or sets full pathname to 
        /// directory containing 'scan.bin' and 'IMSFrameMeth.xml' files.</param>
        public ImsFrameMethXmlIo(string dataFilePath)
        {
            m_data = null;
            // The path is stored unchecked. ReadFile and WriteFile both append AcqData and the
            // fixed file name to it, so for a directory D the file used is
            // D/AcqData/IMSFrameMeth.xml.
            m_dataFilePath = dataFilePath;
        }

        /// <summary>
        /// Reads IMSFrameMeth.xml file and returns valid data, if possible.  Throws
        /// exception if any problems.
        /// </summary>
        /// <returns>
        /// IMS FrameMethod data from file.
        /// </returns>
        public IImsFrameMethXmlData ReadFile()
        {
            // Declared outside the try so the finally block can close it whichever step fails.
            XmlReader methReader = null;

            try
            {
                // Dropping the old data first means that if anything below throws, Data is left
                // null rather than still holding an earlier file's contents.
                this.Clear();
                string methfile = Path.Combine(m_dataFilePath, "AcqData", "IMSFrameMeth.xml");
                // Checked up front so a missing file gives a message that names the full path.
                if (!File.Exists(methfile))
                {
                    throw new Exception(string.Format("File {0} does not exist.", methfile));
                }

                methReader = XmlReader.Create(methfile);
                // m_data is assigned only after the whole file has been parsed and validated,
                // because ReadFrameMethFile throws on the first bad entry and never returns a
                // partial result.
                m_data = ReadFrameMethFile(methReader);
                return m_data;
            }
            catch 
            {
                throw;
            }
            finally
            {
                // The reader is still null when the existence check or XmlReader.Create failed, so
                // Close is called only on a reader that was actually opened.
                if (methReader != null)
                {
                    methReader.Close();
                }
                methReader = null;
            }
        }

        /// <summary>
        /// Writes current frame method data to IMSFrameMeth.xml file.  
        /// Throws exception any problems.
        /// </summary>
        public void WriteFile()
        {
            // Every number is formatted with the invariant culture, so 0.5 is written as 0.5 and
            // not as 0,5 on machines with a comma decimal separator; the reading side also parses
            // with culture-independent rules.
            CultureInfo prov = CultureInfo.InvariantCulture;
            XmlWriter xmlWriter = null;
            try
            {
                string methfile = Path.Combine(m_dataFilePath, "AcqData", "IMSFrameMeth.xml");

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.IndentChars = "    ";
                settings.Indent = true;

                // XmlWriter.Create replaces any existing file at this path, so the previous
                // contents are gone once this call succeeds, even if a later step throws.
                xmlWriter = XmlWriter.Create(methfile, settings);

                // FrameMethods is the document root and FileVersion its first child;
                // ReadFrameMethFile finds FileVersion with '//FileVersion' and reaches
                // FrameMethods from the document root.
                xmlWriter.WriteStartElement("FrameMethods");
                xmlWriter.WriteElementString("FileVersion", CURRENT_FRAME_METHOD_VERSION);

                // sort FrameMethod Ids and save in same order
                List<short> keys = new List<short>(m_data.Keys);
                // Sorting makes the output independent of the dictionary's enumeration order; for
                // ids {5, 1, 3} the FrameMethod elements come out as 1, 3, 5.
                keys.Sort();
                // Explanatory XML comments appear only inside the first FrameMethod written, the
                // one with the lowest id, because the flag is cleared at the end of the loop body;
                // later methods carry bare values.
                bool needParamComments = true; // first time through; then no more descriptive comments
                foreach (short frameMethId in keys)
                {
                    IImsFrameMethod fm = m_data[frameMethId];

                    xmlWriter.WriteStartElement("FrameMethod");

                    // NOTE: the order of the parameters in the XML file is important for backward compatibility with
                    // IDAS Sample Acquisition Software.  Any new parameters should be added to the end.
                    xmlWriter.WriteAttributeString("FrameMethId", fm.FrameMethId.ToString(prov));
                    // Each optional parameter is skipped when it holds its 'not set' marker: a
                    // non-positive id or count, NaN for doubles and floats, Invalid or Unassigned
                    // for enums, a negative bin number, or an empty string. On read, a missing
                    // element leaves whatever value the new ImsFrameMethod starts with.
                    if (fm.DefMassCalId > 0)
                    {
                        xmlWriter.WriteElementString("DefMassCalId", fm.DefMassCalId.ToString(prov));
                    }
                    if (!double.IsNaN(fm.DetectorGainDeltaTo))
                    {
                        xmlWriter.WriteElementString("DetectorGainDeltaTo", fm.DetectorGainDeltaTo.ToString(prov));
                    }

                    // Enums are written as their integer values and the reader casts the integer
                    // straight back, so changing an enum member's number would change what
                    // existing files mean.
                    if (fm.DetectorGainMode != TofMsProcessingMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Raw; 2=HiLow; 4=DualGain; 8=TLPP; etc");
                        }
                        xmlWriter.WriteElementString("DetectorGainMode", ((int)fm.DetectorGainMode).ToString(prov));
                    }

                    if (!double.IsNaN(fm.DetectorGainRatio))
                    {
                        xmlWriter.WriteElementString("DetectorGainRatio", fm.DetectorGainRatio.ToString(prov));
                    }

                    if (!float.IsNaN(fm.FragEnergy))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("Volts");
                        }
                        xmlWriter.WriteElementString("FragEnergy", fm.FragEnergy.ToString(prov));
                    }

                    if (fm.FragEnergyMode != FragEnergyMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Fixed; 2=MultiSegment");
                        }
                        xmlWriter.WriteElementString("FragEnergyMode", ((int)fm.FragEnergyMode).ToString(prov));
                    }

                    // new in IMSFrameMeth.xml file version 1.1
                    if (null != fm.FragEnergySegments && fm.FragEnergySegments.Count > 0)
                    {
                        // Each end point becomes an EndPoint element with a drift bin attribute db
                        // and an energy attribute e. A null or empty list writes no
                        // FragEnergySegments element at all.
                        xmlWriter.WriteStartElement("FragEnergySegments");
                        foreach (IFragEnergySegmentEndPoint ep in fm.FragEnergySegments)
                        {
                            xmlWriter.WriteStartElement("EndPoint");
                            // These two attributes use the invariant provider used for every
                            // other value.
                            xmlWriter.WriteAttributeString("db", ep.DriftBin.ToString(prov));
                            xmlWriter.WriteAttributeString("e", ep.FragmentationEnergy.ToString(prov));
                            xmlWriter.WriteEndElement(); // EndPoint
                        }
                        xmlWriter.WriteEndElement(); // FragEnergySegments
                    }

                    if (fm.FragOpMode != FragmentationOpMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=None; 2=Selective; 4=NonSelective; 8=HiLoFrag");
                        }
                        xmlWriter.WriteElementString("FragOpMode", ((int)fm.FragOpMode).ToString(prov));
                    }

                    // The units in these XML comments describe the stored number; the value is
                    // written as held, with no conversion.
                    if (!double.IsNaN(fm.FrameDtPeriod))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("milliseconds");
                        }
                        xmlWriter.WriteElementString("FrameDtPeriod", fm.FrameDtPeriod.ToString(prov));
                    }

                    if (!double.IsNaN(fm.FrameMsXPeriod))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("nanoseconds");
                        }
                        xmlWriter.WriteElementString("FrameMsXPeriod", fm.FrameMsXPeriod.ToString(prov));
                    }

                    if (!double.IsNaN(fm.FrameSpecAbundLimit))
                    {
                        xmlWriter.WriteElementString("FrameSpecAbundLimit", fm.FrameSpecAbundLimit.ToString(prov));
                    }

                    if (fm.FrameSpecFmtId > 0)
                    {
                        xmlWriter.WriteElementString("FrameSpecFmtId", fm.FrameSpecFmtId.ToString(prov));
                    }

                    if (fm.FrameType != ImsFrameType.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Sample; 2=Calibration; etc.");
                        }
                        xmlWriter.WriteElementString("FrameType", ((int)fm.FrameType).ToString(prov));
                    }

                    if (!double.IsNaN(fm.ImsField))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("Volts/cm");
                        }
                        xmlWriter.WriteElementString("ImsField", fm.ImsField.ToString(prov));
                    }

                    // The string is written as given, and XmlWriter escapes any markup characters
                    // in it; an empty gas name is left out like any other unset value.
                    if (!string.IsNullOrEmpty(fm.ImsGas))
                    {
                        xmlWriter.WriteElementString("ImsGas", fm.ImsGas);
                    }

                    if (fm.ImsGateMode != ImsGateMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=SingleGate; 2=MuxGate; etc.");
                        }
                        xmlWriter.WriteElementString("ImsGateMode", ((int)fm.ImsGateMode).ToString(prov));
                    }

                    if (!double.IsNaN(fm.ImsGateOpenTime))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("Milliseconds");
                        }
                        xmlWriter.WriteElementString("ImsGateOpenTime", fm.ImsGateOpenTime.ToString(prov));
                    }

                    if (fm.ImsMuxProcessing != ImsMuxProcessing.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=None; 2=RealTime; 3=PostRun; etc.");
                        }
                        xmlWriter.WriteElementString("ImsMuxProcessing", ((int)fm.ImsMuxProcessing).ToString(prov));

                        // The sequence is written only when a mux processing mode is also set,
                        // because this check sits inside the ImsMuxProcessing block;
                        // ReadFrameMethFile reads ImsMuxSequence on its own regardless.
                        if (!string.IsNullOrWhiteSpace(fm.ImsMuxSequence))
                        {
                            if (needParamComments)
                            {
                                xmlWriter.WriteComment("1=gate open, 0=gate closed; e.g., '0010111'");
                            }
                            xmlWriter.WriteElementString("ImsMuxSequence", fm.ImsMuxSequence);
                        }
                    }

                    if (fm.ImsTrapMode != ImsTrapMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Single; 2=Dynamic; 3=Multi; 4=Stitched; etc.");
                        }
                        xmlWriter.WriteElementString("ImsTrapMode", ((int)fm.ImsTrapMode).ToString(prov));
                    }

                    if (!double.IsNaN(fm.ImsTrapTime))
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("milliseconds");
                        }
                        xmlWriter.WriteElementString("ImsTrapTime", fm.ImsTrapTime.ToString(prov));
                    }

                    if (fm.IonizationMode != IonizationMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Mixed; 2=EI; 4=CI; 64=ESI; etc");
                        }
                        xmlWriter.WriteElementString("IonizationMode", ((int)fm.IonizationMode).ToString(prov));
                    }

                    if (fm.FrameIonPolarity != IonPolarity.Unassigned)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("0=Pos; 1=Neg; 3=Mixed");
                        }
                        xmlWriter.WriteElementString("IonPolarity", ((int)fm.FrameIonPolarity).ToString(prov));
                    }

                    // Bin limits test >= 0 rather than > 0, so a MinMsBin or MaxMsBin of 0 is
                    // written; only negative values count as unset.
                    if (fm.MaxMsBin >= 0)
                    {
                        xmlWriter.WriteElementString("MaxMsBin", fm.MaxMsBin.ToString(prov));
                    }

                    if (fm.MaxMsPerFrame > 0)
                    {
                        xmlWriter.WriteElementString("MaxMsPerFrame", fm.MaxMsPerFrame.ToString(prov));
                    }

                    if (fm.MinMsBin >= 0)
                    {
                        xmlWriter.WriteElementString("MinMsBin", fm.MinMsBin.ToString(prov));
                    }

                    if (fm.NumActuals > 0)
                    {
                        xmlWriter.WriteElementString("NumActuals", fm.NumActuals.ToString(prov));
                    }

                    if (fm.NumTransients > 0)
                    {
                        xmlWriter.WriteElementString("NumTransients", fm.NumTransients.ToString(prov));
                    }

                    if (!double.IsNaN(fm.Threshold))
                    {
                        xmlWriter.WriteElementString("Threshold", fm.Threshold.ToString(prov));
                    }

                    // Written under the Tfs element names; the reader accepts both these and the
                    // Tms names.
                    if (fm.TfsPeakFmtId > 0)
                    {
                        xmlWriter.WriteElementString("TfsPeakSpecFormatId", fm.TfsPeakFmtId.ToString(prov));
                    }

                    if (fm.TfsProfileFmtId > 0)
                    {
                        xmlWriter.WriteElementString("TfsProfileSpecFormatId", fm.TfsProfileFmtId.ToString(prov));
                    }

                    if (fm.TfsStorageMode != MSStorageMode.Invalid)
                    {
                        if (needParamComments)
                        {
                            xmlWriter.WriteComment("1=Mixed; 2=Profile; 3=Peak");
                        }
                        xmlWriter.WriteElementString("TfsStorageMode", ((int)fm.TfsStorageMode).ToString(prov));
                    }

                    xmlWriter.WriteEndElement(); // end FrameMethod

                    needParamComments = false;
                }

                xmlWriter.WriteEndElement();
            }
            catch (Exception e)
            {
                // Included only for debugging purposes
                string emsg = e.Message;
                
                // The exception is rethrown unchanged after the finally block has flushed and
                // closed the writer.
                throw;
            }
            finally
            {
                if (xmlWriter != null)
                {
                    // Flush pushes buffered output to the file before Close releases it. This runs
                    // on failure as well as success, so a failed write can leave a file holding
                    // part of the document.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
        }

        /// <summary>
        /// Clears data.
        /// </summary>
        public void Clear()
        {
            // Only this object's reference is dropped; an IImsFrameMethXmlData already returned by
            // ReadFile or passed to Data is not changed.
            m_data = null;
        }

        /// <summary>
        /// Gets or sets IMS FrameMethod data stored in file.
        /// </summary>
        public IImsFrameMethXmlData Data
        {
            get
            {
                return m_data;
            }

            set
            {
                // The caller's object itself is stored, so changes the caller makes to it
                // afterwards are what the next WriteFile writes.
                m_data = value;
            }
        }

        // <summary>
        // Reads data from XML reader based on IMSFrameMeth.xml format.
        // </summary>
        // <remarks>
        //  Throws exceptions if problems.
        // </remarks>
        // <param name="methReader">XML reader set to IMSFrameMeth.xml data.</param>
        // <returns>IMS FrameMethod data read from file.</returns>
        private IImsFrameMethXmlData ReadFrameMethFile(XmlReader methReader)
        {
            // Any failure below ends the whole read: the partly built imd is discarded and nothing
            // is returned.
            try
            {
                IImsFrameMethXmlData imd = new ImsFrameMethXmlData();

                // XPathDocument reads the whole stream into memory, so the reader is fully
                // consumed here and all later queries work on that in-memory tree.
                XPathDocument xpDoc = new XPathDocument(methReader);
                XPathNavigator nav = xpDoc.CreateNavigator();

                // '//FileVersion' matches anywhere in the document. If there is no such element,
                // SelectSingleNode returns null and the next line fails, ending the read.
                XPathNavigator fileVersionNode = nav.SelectSingleNode("//FileVersion");
                // ValueAsDouble parses with XML schema number rules, so the text '1.1' yields the
                // same double as the literal 1.1 and the exact comparisons here and further down
                // hold.
                double fileVersionDouble = fileVersionNode.ValueAsDouble;
                // Only versions 1.0 and 1.1 are accepted; a file stamped 1.2 or 2 is rejected
                // rather than read.
                if (fileVersionDouble != 1.0 && fileVersionDouble != 1.1)
                {
                    throw new Exception(
                        string.Format("Unsupported version ({0}) for IMSFrameMeth.xml file", fileVersionDouble));
                }

                // Positions the navigator on the FrameMethods root element. If that element is
                // missing, MoveToChild returns false and leaves the navigator at the root, where
                // no FrameMethod children exist, so an empty collection is returned.
                nav.MoveToRoot();
                nav.MoveToChild("FrameMethods", string.Empty);

                XPathNodeIterator methodIter = nav.SelectChildren("FrameMethod", string.Empty);

                while (methodIter.MoveNext())
                {
                    if (methodIter.Current.Name != "FrameMethod")
                    {
                        continue;
                    }

                    IImsFrameMethod fm = new ImsFrameMethod();

                    // GetAttribute returns an empty string when FrameMethId is missing, which
                    // Convert.ToInt16 rejects with a FormatException; an id outside the short
                    // range raises an OverflowException.
                    fm.FrameMethId = Convert.ToInt16(
                        methodIter.Current.GetAttribute("FrameMethId", string.Empty),
                        CultureInfo.InvariantCulture);

                    XPathNavigator entryNav = methodIter.Current;

                    // Each parameter element is optional and is looked up relative to this
                    // FrameMethod. An absent element leaves the property at its initial value, and
                    // non-numeric text in a numeric element throws and ends the read.
                    XPathNavigator valNode = entryNav.SelectSingleNode("DefMassCalId");
                    if (null != valNode)
                    {
                        // Short-typed properties go through Convert.ToInt16, which throws for
                        // values outside -32768 to 32767 instead of wrapping.
                        fm.DefMassCalId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("DetectorGainDeltaTo");
                    if (null != valNode)
                    {
                        fm.DetectorGainDeltaTo = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("DetectorGainMode");
                    if (null != valNode)
                    {
                        // The integer is cast with no range check, so an unknown number becomes an
                        // enum value with no named member; any check on it is left to the Validate
                        // call further down.
                        fm.DetectorGainMode = (TofMsProcessingMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("DetectorGainRatio");
                    if (null != valNode)
                    {
                        fm.DetectorGainRatio = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("FragEnergy");
                    if (null != valNode)
                    {
                        // The float property is filled from a double, and a value beyond float
                        // range becomes infinity instead of throwing.
                        fm.FragEnergy = Convert.ToSingle(valNode.ValueAsDouble);
                    }

                    valNode = entryNav.SelectSingleNode("FragEnergyMode");
                    if (null != valNode)
                    {
                        fm.FragEnergyMode = (FragEnergyMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("FragEnergySegments");
                    if (null != valNode)
                    {
                        List<IFragEnergySegmentEndPoint> endpts = new List<IFragEnergySegmentEndPoint>();
                        // An element with no EndPoint children produces an empty list, which is
                        // then not assigned.
                        XPathNodeIterator epIter = valNode.SelectChildren("EndPoint", "");
                        while (epIter.MoveNext())
                        {
                            // These starting values fail the checks below, so an end point whose
                            // attributes cannot be parsed is dropped.
                            int driftBin = -1;
                            float fe = float.NaN;

                            string driftBinStr = epIter.Current.GetAttribute("db", "");
                            string feStr = epIter.Current.GetAttribute("e", "");

                            // An end point is kept only when db parses as an integer, e parses as
                            // a number, the drift bin is non-negative and the energy is not NaN.
                            // For example, db='12' e='20.5' is kept, while db='-1' or an empty e
                            // is skipped without error.
                            if (int.TryParse(
                                    driftBinStr,
                                    NumberStyles.Integer,
                                    CultureInfo.InvariantCulture,
                                    out driftBin)
                                && float.TryParse(
                                    feStr,
                                    NumberStyles.Number,
                                    CultureInfo.InvariantCulture,
                                    out fe)
                                && driftBin >= 0
                                && !float.IsNaN(fe))
                            {
                                IFragEnergySegmentEndPoint ep = new FragEnergySegmentEndPoint();
                                ep.DriftBin = driftBin;
                                ep.FragmentationEnergy = fe;
                                // File order is kept; no sorting or duplicate check is done on
                                // drift bins.
                                endpts.Add(ep);
                            }
                        }

                        // If every end point was rejected, FragEnergySegments keeps its initial
                        // value instead of being set to an empty list.
                        if (endpts.Count > 0)
                        {
                            fm.FragEnergySegments = endpts;
                        }
                    }

                    valNode = entryNav.SelectSingleNode("FragOpMode");
                    if (null != valNode)
                    {
                        fm.FragOpMode = (FragmentationOpMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("FrameDtPeriod");
                    if (null != valNode)
                    {
                        fm.FrameDtPeriod = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("FrameMsXPeriod");
                    if (null != valNode)
                    {
                        fm.FrameMsXPeriod = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("FrameSpecAbundLimit");
                    if (null != valNode)
                    {
                        fm.FrameSpecAbundLimit = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("FrameSpecFmtId");
                    if (null != valNode)
                    {
                        fm.FrameSpecFmtId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("FrameType");
                    if (null != valNode)
                    {
                        fm.FrameType = (ImsFrameType)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("ImsField");
                    if (null != valNode)
                    {
                        fm.ImsField = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("ImsGas");
                    if (null != valNode)
                    {
                        // Value returns the element's text as written, including any surrounding
                        // whitespace.
                        fm.ImsGas = valNode.Value;
                    }

                    valNode = entryNav.SelectSingleNode("ImsGateMode");
                    if (null != valNode)
                    {
                        fm.ImsGateMode = (ImsGateMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("ImsGateOpenTime");
                    if (null != valNode)
                    {
                        fm.ImsGateOpenTime = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("ImsMuxProcessing");
                    if (null != valNode)
                    {
                        fm.ImsMuxProcessing = (ImsMuxProcessing)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("ImsMuxSequence");
                    if (null != valNode)
                    {
                        fm.ImsMuxSequence = valNode.Value;
                    }

                    valNode = entryNav.SelectSingleNode("ImsTrapMode");
                    if (null != valNode)
                    {
                        fm.ImsTrapMode = (ImsTrapMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("ImsTrapTime");
                    if (null != valNode)
                    {
                        fm.ImsTrapTime = valNode.ValueAsDouble;
                    }

                    valNode = entryNav.SelectSingleNode("IonizationMode");
                    if (null != valNode)
                    {
                        fm.IonizationMode = (IonizationMode)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("IonPolarity");
                    if (null != valNode)
                    {
                        fm.FrameIonPolarity = (IonPolarity)valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("MaxMsBin");
                    if (null != valNode)
                    {
                        fm.MaxMsBin = valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("MaxMsPerFrame");
                    if (null != valNode)
                    {
                        fm.MaxMsPerFrame = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("MinMsBin");
                    if (null != valNode)
                    {
                        fm.MinMsBin = valNode.ValueAsInt;
                    }

                    valNode = entryNav.SelectSingleNode("NumActuals");
                    if (null != valNode)
                    {
                        fm.NumActuals = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("NumTransients");
                    if (null != valNode)
                    {
                        fm.NumTransients = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("Threshold");
                    if (null != valNode)
                    {
                        fm.Threshold = valNode.ValueAsDouble;
                    }

                    // old param name - for backward compatibility
                    valNode = entryNav.SelectSingleNode("TfsPeakSpecFormatId");
                    if (null != valNode)
                    {
                        fm.TfsPeakFmtId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    // old param name - for backward compatibility
                    valNode = entryNav.SelectSingleNode("TfsProfileSpecFormatId");
                    if (null != valNode)
                    {
                        fm.TfsProfileFmtId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    valNode = entryNav.SelectSingleNode("TfsStorageMode");
                    if (null != valNode)
                    {
                        fm.TfsStorageMode = (MSStorageMode)valNode.ValueAsInt;
                    }

                    // new param name for backward compatibility
                    valNode = entryNav.SelectSingleNode("TmsPeakSpecFormatId");
                    // These are read after the Tfs names, so a file that holds both forms ends up
                    // with the Tms values.
                    if (null != valNode)
                    {
                        fm.TfsPeakFmtId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    // new param name for backward compatibility
                    valNode = entryNav.SelectSingleNode("TmsProfileSpecFormatId");
                    if (null != valNode)
                    {
                        fm.TfsProfileFmtId = Convert.ToInt16(valNode.ValueAsInt);
                    }

                    // new param name for backward compatibility
                    valNode = entryNav.SelectSingleNode("TmsStorageMode");
                    if (null != valNode)
                    {
                        fm.TfsStorageMode = (MSStorageMode)valNode.ValueAsInt;
                    }

                    // Exact comparison is sound here because both accepted versions parse to the
                    // same doubles as these literals.
                    if (fileVersionDouble == 1.0)
                    {
                        // backward compatibility with 1.0 meth file version

                        if (fm.ImsGateMode != ImsGateMode.Invalid)
                        {
                            // This applies to every version 1.0 method that has a gate mode, and
                            // it replaces any ImsGateOpenTime read from the file.
                            fm.ImsGateOpenTime = 1.0; // default to 1.0 ms
                        }

                        // A 1.0 method that fragments, meaning a FragOpMode other than None or
                        // Invalid, but names no energy mode is given Fixed, so every such method
                        // leaves here with an energy mode.
                        if (fm.FragOpMode != FragmentationOpMode.None
                            && fm.FragOpMode != FragmentationOpMode.Invalid
                            && fm.FragEnergyMode == FragEnergyMode.Invalid)
                        {
                            fm.FragEnergyMode = FragEnergyMode.Fixed; // default to Fixed
                        }
                    }

                    // Runs for every file version. FragEnergy is overwritten with the largest end
                    // point energy, so energies 10, 25 and 18 give 25. The running maximum starts
                    // at 0, so if every energy is zero or below, FragEnergy ends up as 0.
                    if (fm.FragEnergyMode == FragEnergyMode.MultiSegment)
                    {
                        // for backward compatibilty; for timing summary's efficiency 
                        // calc., set FragEnergy to max of multisegment list entries
                        float maxFE = 0;
                        foreach (IFragEnergySegmentEndPoint ep in fm.FragEnergySegments)
                        {
                            float ff = ep.FragmentationEnergy;
                            if (ff > maxFE)
                            {
                                maxFE = ff;
                            }
                        }

                        fm.FragEnergy = maxFE;
                    }

                    string emsg = null;
                    // Validation comes before the duplicate check, so a method that is both
                    // invalid and a duplicate reports the validation message.
                    if (!fm.Validate(out emsg))
                    {
                        throw new Exception(string.Format("Invalid ImsFrameMethod: {0}", emsg));
                    }
                    else if (imd.ContainsKey(fm.FrameMethId))
                    {
                        // Two FrameMethod elements with the same id abort the read rather than one
                        // silently replacing the other.
                        throw new Exception(
                            string.Format("Duplicate FrameMethId: {0}", fm.FrameMethId));
                    }
                    else
                    {
                        imd.Add(fm.FrameMethId, fm);
                    }
                }

                // Methods are keyed by FrameMethId; the dictionary's order does not matter,
                // because WriteFile sorts the keys before writing.
                return imd;
            }
            catch (Exception e)
            {
                string emsg = e.Message; // Only for debugging
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
    }
}
