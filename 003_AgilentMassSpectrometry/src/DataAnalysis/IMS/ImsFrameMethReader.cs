/*
 * Loads an IMS acquisition's frame method definitions from AcqData/IMSFrameMeth.xml under a data
 * folder into a collection keyed by frame method ID. ReadFile discards any earlier result, checks
 * the path, opens an XmlReader and hands it to ReadFrameMethFile. ReadFrameMethFile checks the
 * file version and builds one ImsFrameMethod per FrameMethod element; it then applies the version
 * 1.0 adjustments, validates the method and adds it. Count, FrameMethIdList and MethodById then
 * query the loaded collection, returning zero, an empty list or null when nothing is loaded. Close
 * drops the collection.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace Agilent.MassSpectrometry.DataAnalysis.IMS
{
    internal class ImsFrameMethReader
    {
        /// <summary>
        /// Null until ReadFile runs, and null again after Close. ReadFrameMethFile assigns it
        /// before parsing, so a read that throws midway leaves the methods added so far in place.
        /// </summary>
        private ImsFrameMethodCollection m_frameMethods;

        public ImsFrameMethReader()
            : base()
        {
            m_frameMethods = null;
        }

        public void Close()
        {
            if (m_frameMethods != null)
            {
                m_frameMethods = null;
            }
        }

        public ImsFrameMethodCollection FrameMethods
        {
            get { return m_frameMethods; }
        }

        /// <summary>
        /// Zero both before any read and when the file held no FrameMethod elements.
        /// </summary>
        public int Count
        {
            get 
            {
                if (m_frameMethods == null)
                {
                    return 0;
                }
                else
                {
                    return m_frameMethods.Count;
                }
            }
        }

        /// <summary>
        /// Builds a new list of IDs sorted in ascending order, so methods 3, 1 and 2 give [1, 2,
        /// 3]; the list is empty when nothing is loaded.
        /// </summary>
        public System.Collections.Generic.List<short> FrameMethIdList
        {
            get 
            {
                System.Collections.Generic.List<short> idList = new System.Collections.Generic.List<short>();
                if (Count > 0)
                {
                    foreach(System.Collections.Generic.KeyValuePair<short, IImsFrameMethod> pair in m_frameMethods)
                    {
                        idList.Add(pair.Key);
                    }
                    idList.Sort();
                }
                return idList;
            }
        }

        /// <summary>
        /// Returns null both when nothing is loaded and when the ID is absent.
        /// </summary>
        public IImsFrameMethod MethodById(short id)
        {
            if (m_frameMethods != null && m_frameMethods.ContainsKey(id))
            {
                return m_frameMethods[id];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// dataFilePath is the data folder itself, and the file is looked up as
        /// AcqData/IMSFrameMeth.xml beneath it. All errors reach the caller unchanged, and the
        /// finally block closes the XmlReader whether or not parsing succeeded.
        /// </summary>
        public void ReadFile(string dataFilePath)
        {
            System.Xml.XmlReader xr = null;

            try
            {
                // Clearing first means a read that fails never leaves the previous file's methods
                // in place.
                Close();

                if (dataFilePath == null)
                {
                    throw new ArgumentNullException("dataFilePath");
                }

                string frameMethFilePath = System.IO.Path.Combine(dataFilePath, "AcqData","IMSFrameMeth.xml");
                // A missing file throws a general Exception naming the full path before
                // XmlReader.Create is reached.
                if (!File.Exists(frameMethFilePath))
                {
                    throw new Exception(string.Format("File {0} does not exist.", frameMethFilePath));
                }

                xr = System.Xml.XmlReader.Create(frameMethFilePath);
                ReadFrameMethFile(xr, dataFilePath);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (null != xr)
                {
                    xr.Close();
                }
                xr = null;
            }
        }

        private void ReadFrameMethFile(System.Xml.XmlReader methReader, string dataFilePath)
        {
            try
            {
                // The collection is created with the data folder path before any parsing, and it
                // replaces the one that Close cleared.
                m_frameMethods = new ImsFrameMethodCollection(dataFilePath);

                System.Xml.XPath.XPathDocument XPDoc = new System.Xml.XPath.XPathDocument(methReader);
                System.Xml.XPath.XPathNavigator navigator = XPDoc.CreateNavigator();

                // Get the version of the IMSFrameMeth.xml file from which we're reading
                XPathNavigator verNavigator = navigator.SelectSingleNode("//FileVersion");
                // ValueAsDouble parses the text with XML number rules, so the result does not
                // depend on the current culture. If the document has no FileVersion element,
                // verNavigator is null and this line throws.
                double dblFileVer = verNavigator.ValueAsDouble;

                // Only versions 1.0 and 1.1 are accepted. Text such as "1.10" also parses to 1.1
                // and passes the check.
                if (dblFileVer != 1.0d && dblFileVer != 1.1d)
                {
                    throw new Exception(string.Format("Unsupported version ({0}) for IMSFrameMeth.xml file",dblFileVer));
                }

                // The version search used "//" across the whole document, so the navigator returns
                // to the root before the child steps below start from the top.
                navigator.MoveToRoot();  // Get back to root position after we are done with whole-file search

                // Only FrameMethod elements directly under the FrameMethods root are visited; any
                // placed elsewhere are not read.
                navigator.MoveToChild("FrameMethods", ""); // 1st level element - all frame method elements are under this
                System.Xml.XPath.XPathNodeIterator iterator = navigator.SelectChildren("FrameMethod", "");
                while (iterator.MoveNext())
                {
                    //Added this check since I had some trouble with XmlReader not always returning FrameMethods as the 1st node
                    //even though it was
                    if (iterator.Current.Name != "FrameMethod")
                    {
                        continue;
                    }
                    IImsFrameMethod fm = new ImsFrameMethod();

                    // FrameMethId is the one required value. A missing attribute gives an empty
                    // string, which Convert.ToInt16 rejects with a FormatException, and a value
                    // outside the short range throws an OverflowException.
                    fm.FrameMethId = Convert.ToInt16(iterator.Current.GetAttribute("FrameMethId", String.Empty), System.Globalization.CultureInfo.InvariantCulture);

                    System.Xml.XPath.XPathNavigator n = iterator.Current;

                    // Every element read below is optional: when one is absent, the matching
                    // property keeps the value the new ImsFrameMethod started with. Fields stored
                    // as short go through Convert.ToInt16, which throws on values that don't fit,
                    // such as 40000.
                    XPathNavigator sNav;
                    sNav = n.SelectSingleNode("DefMassCalId");
                    if (sNav != null)
                    {
                        fm.DefMassCalId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("DetectorGainDeltaTo");
                    if (sNav != null)
                    {
                        fm.DetectorGainDeltaTo = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("DetectorGainMode");
                    if (sNav != null)
                    {
                        // Enum fields are read as plain integers and cast, so the cast also
                        // accepts a number that matches no named member.
                        fm.DetectorGainMode = (TofMsProcessingMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("DetectorGainRatio");
                    if (sNav != null)
                    {
                        fm.DetectorGainRatio = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("FragEnergy");
                    if (sNav != null)
                    {
                        fm.FragEnergy = Convert.ToSingle(sNav.ValueAsDouble);
                    }

                    sNav = n.SelectSingleNode("FragEnergyMode");
                    if (sNav != null)
                    {
                        fm.FragEnergyMode = (FragEnergyMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("FragEnergySegments");
                    if (sNav != null)
                    {
                        // Each EndPoint needs a db attribute that parses as a non-negative integer
                        // and an e attribute that parses as a number; any other EndPoint is
                        // skipped without an error. For example, db="4" e="12.5" is kept, while
                        // db="-1" or e="abc" is dropped.
                        List<IFragEnergySegmentEndPoint> segments = new List<IFragEnergySegmentEndPoint>();
                        XPathNodeIterator segItor = sNav.SelectChildren("EndPoint", "");
                        while (segItor.MoveNext())
                        {
                            int driftBin = -1;
                            float fragEnergy = float.NaN;
                            string driftBinStr = segItor.Current.GetAttribute("db", "");
                            string fragEnergyStr = segItor.Current.GetAttribute("e", "");
                            // NumberStyles.Number accepts signs, decimal points and thousands
                            // separators but no exponent, so e="1e3" fails and that end point is
                            // dropped.
                            if (int.TryParse(driftBinStr, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out driftBin) &&
                                float.TryParse(fragEnergyStr, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out fragEnergy) &&
                                driftBin>=0 && !float.IsNaN(fragEnergy)) 
                            {
                                IFragEnergySegmentEndPoint endPoint = new FragEnergySegmentEndPoint();
                                endPoint.DriftBin = driftBin;
                                endPoint.FragmentationEnergy = fragEnergy;
                                segments.Add(endPoint);
                            }
                        }
                        // If no end point survives, FragEnergySegments keeps its starting value
                        // and is not given an empty list.
                        if (segments.Count > 0)
                        {
                            fm.FragEnergySegments = segments;
                        }
                    }

                    sNav = n.SelectSingleNode("FragOpMode");
                    if (sNav != null)
                    {
                        fm.FragOpMode = (Agilent.MassSpectrometry.MIDAC.FragmentationOpMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("FrameDtPeriod");
                    if (sNav != null)
                    {
                        fm.FrameDtPeriod = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("FrameMsXPeriod");
                    if (sNav != null)
                    {
                        fm.FrameMsXPeriod = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("FrameSpecAbundLimit");
                    if (sNav != null)
                    {
                        fm.FrameSpecAbundLimit = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("FrameSpecFmtId");
                    if (sNav != null)
                    {
                        fm.FrameSpecFmtId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("FrameType");
                    if (sNav != null)
                    {
                        fm.FrameType = (ImsFrameType)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("ImsField");
                    if (sNav != null)
                    {
                        fm.ImsField = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("ImsGas");
                    if (sNav != null)
                    {
                        // ImsGas and ImsMuxSequence are stored as the element's raw text, without
                        // parsing.
                        fm.ImsGas = sNav.Value;
                    }

                    sNav = n.SelectSingleNode("ImsGateMode");
                    if (sNav != null)
                    {
                        fm.ImsGateMode = (ImsGateMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("ImsGateOpenTime");
                    if (sNav != null)
                    {
                        fm.ImsGateOpenTime = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("ImsMuxProcessing");
                    if (sNav != null)
                    {
                        fm.ImsMuxProcessing = (ImsMuxProcessing)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("ImsMuxSequence");
                    if (sNav != null)
                    {
                        fm.ImsMuxSequence = sNav.Value;
                    }

                    sNav = n.SelectSingleNode("ImsMuxSequence");
                    if (sNav != null)
                    {
                        fm.ImsMuxSequence = sNav.Value;
                    }

                    sNav = n.SelectSingleNode("ImsTrapMode");
                    if (sNav != null)
                    {
                        fm.ImsTrapMode = (ImsTrapMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("ImsTrapTime");
                    if (sNav != null)
                    {
                        fm.ImsTrapTime = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("IonizationMode");
                    if (sNav != null)
                    {
                        fm.IonizationMode = (IonizationMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("IonPolarity");
                    if (sNav != null)
                    {
                        fm.FrameIonPolarity = (IonPolarity)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("MaxMsBin");
                    if (sNav != null)
                    {
                        fm.MaxMsBin = sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("MaxMsPerFrame");
                    if (sNav != null)
                    {
                        fm.MaxMsPerFrame = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("MinMsBin");
                    if (sNav != null)
                    {
                        fm.MinMsBin = sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("NumActuals");
                    if (sNav != null)
                    {
                        fm.NumActuals = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("NumTransients");
                    if (sNav != null)
                    {
                        fm.NumTransients = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("Threshold");
                    if (sNav != null)
                    {
                        fm.Threshold = sNav.ValueAsDouble;
                    }

                    sNav = n.SelectSingleNode("TfsPeakSpecFormatId");
                    if (sNav != null)
                    {
                        fm.TfsPeakFmtId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("TfsProfileSpecFormatId");
                    if (sNav != null)
                    {
                        fm.TfsProfileFmtId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("TfsStorageMode");
                    if (sNav != null)
                    {
                        fm.TfsStorageMode = (MSStorageMode)sNav.ValueAsInt;
                    }

                    sNav = n.SelectSingleNode("TmsPeakSpecFormatId");
                    if (sNav != null)
                    {
                        fm.TfsPeakFmtId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("TmsProfileSpecFormatId");
                    if (sNav != null)
                    {
                        fm.TfsProfileFmtId = Convert.ToInt16(sNav.ValueAsInt);
                    }

                    sNav = n.SelectSingleNode("TmsStorageMode");
                    if (sNav != null)
                    {
                        fm.TfsStorageMode = (MSStorageMode)sNav.ValueAsInt;
                    }
                    
                    // Version 1.0 files get two adjustments once all elements are read. Any gate
                    // mode other than OFF gets an open time of 1.0, even when the file gave
                    // another value. A fragmentation op mode other than BIAS_CID or OFF, with no
                    // energy mode set, is given the Fixed energy mode. Version 1.1 files are taken
                    // as written.
                    if (1.0d == dblFileVer)
                    {
                        if (fm.ImsGateMode != ImsGateMode.OFF)
                        {
                            fm.ImsGateOpenTime = 1.0d;
                        }
                        if (fm.FragOpMode != Agilent.MassSpectrometry.MIDAC.FragmentationOpMode.BIAS_CID && fm.FragOpMode != Agilent.MassSpectrometry.MIDAC.FragmentationOpMode.OFF && fm.FragEnergyMode == FragEnergyMode.Uninitialized)
                        {
                            fm.FragEnergyMode = FragEnergyMode.Fixed;
                        }
                    }
                    
                    string message;
                    // A method that fails Validate stops the whole read and reports its message;
                    // methods already added stay in the collection.
                    if (!fm.Validate(out message))
                    {
                        throw new Exception(string.Format("Invalid ImsFrameMethod: {0}",message));
                    }
                    
                    // A repeated ID throws instead of overwriting, so the first method read for an
                    // ID is never replaced.
                    if (m_frameMethods.ContainsKey(fm.FrameMethId))
                    {
                        throw new Exception(string.Format("Duplicate FrameMethId: {0}",fm.FrameMethId));
                    }

                    m_frameMethods.Add(fm.FrameMethId, fm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
