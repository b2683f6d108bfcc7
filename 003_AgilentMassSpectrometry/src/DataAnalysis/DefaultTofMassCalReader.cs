/*
 * Reads an XML file of default time-of-flight mass calibrations into a dictionary keyed by
 * calibration ID. ReadFile checks the path, then ReadDefaultCalibXMLFile loads the whole document
 * and rejects it if any Version element is below the minimum. For each DefaultCalibration element
 * with a parsable Int16 ID, ReadCalibrationSteps builds a WtcCalibration from its Step children.
 * ValidateCalibrationData then requires one or two steps, with a traditional first step, before
 * the calibration is added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Agilent.MassSpectrometry.DataAnalysis
{
  /// <summary>
  /// Object to read the default mass cal file
  /// </summary>
  internal class DefaultTofMassCalReader
  {
    /// <summary>
    /// Every Version element in the file must be at least this value, or the whole read fails.
    /// </summary>
    private const Int32 MIN_SUPPORTED_FILE_VERSION = 1;

    /// <summary>
    /// Constructor
    /// </summary>
    public DefaultTofMassCalReader()
    {
    }

    /// <summary>
    /// Reads the default mass cal from the given file.
    /// </summary>
    /// <param name="fullFilePath"></param>
    /// <returns></returns>
    public Dictionary<Int16, ITofCal> ReadFile(string fullFilePath)
    {
      // Null and empty paths both raise ArgumentNullException.
      if (String.IsNullOrEmpty(fullFilePath))
        throw (new ArgumentNullException("fullFilePath"));

      // A missing file raises a plain Exception before any parsing starts.
      if (!File.Exists(fullFilePath))
        throw new Exception(String.Format("File {0} does not exist", fullFilePath));
      
      return ReadDefaultCalibXMLFile(fullFilePath);
    }

    #region Read Default Calibration Data from an XML file

    /// <summary>
    /// Do various validations against a read-in calibration
    /// </summary>
    /// <param name="tofCalParameterSet">calibration to validate</param>
    private void ValidateCalibrationData(ITofCal tofCalParameterSet)
    {
      // Only steps that ReadCalibrationSteps actually appended are counted, so a calibration whose
      // steps were all skipped fails the next check.
      Int32 StepCount = tofCalParameterSet.StepCount();
    
      // No steps?  Error.
      if (StepCount < 1)
        throw new InvalidOperationException(Resources.Err_CalibrationStep);

     
      // Together with the check above, a calibration must have exactly one or two steps.
      if (StepCount > 2)
        throw new NotSupportedException(Resources.Err_MultipleCalibStep);

      // First step must be a traditional step.
      if (!(tofCalParameterSet.GetStep(0) is ITofCalStepTrad))
        throw new Exception("Calibration doesn't have the (expected) traditional first step.");
    }

    private Dictionary<Int16, ITofCal> ReadDefaultCalibXMLFile(string xmlFilePath)
    {      
      XmlReader reader = null;
      XPathDocument doc = null;

      try
      {
        if (xmlFilePath == null)
          throw new ArgumentNullException(Resources.NullDefaultCalibFileName);

        Dictionary<Int16, ITofCal> defaultCalDefinition = new Dictionary<short, ITofCal>();
        
        reader = XmlReader.Create(xmlFilePath);
        // XPathDocument loads the whole file into memory, so the reader is no longer needed once
        // this returns and can be closed in the finally block.
        doc = new XPathDocument(reader);

        XPathNavigator nav = doc.CreateNavigator();
        // The path matches Version elements at any depth. A file with no Version element passes,
        // and a non-integer value makes ValueAsInt throw.
        XPathExpression expression = nav.Compile("//Version");
        XPathNodeIterator iterator = nav.Select(expression);
        while (iterator.MoveNext())
        {
          // throw exception if file does not have expected version
          Int32 version = iterator.Current.ValueAsInt;
          if(version < MIN_SUPPORTED_FILE_VERSION)
            throw new Exception(String.Format("File {0} does not have version of {1} or greater", xmlFilePath, MIN_SUPPORTED_FILE_VERSION));
        }
          

        expression = nav.Compile("//DefaultCalibration");
        iterator = nav.Select(expression);
        while (iterator.MoveNext())
        {
          // The current node is taken from a cloned iterator, so the navigator handed on does not
          // share the outer iterator's position.
          XPathNodeIterator iterator2 = iterator.Clone();
          XPathNavigator nav2 = iterator2.Current;

          Int16 nCalID;
          string sCalID = nav2.GetAttribute("DefaultCalibrationID", string.Empty);

          // An element with a missing or non-numeric ID is skipped silently. A repeated ID makes
          // Dictionary.Add throw ArgumentException.
          if (Int16.TryParse(sCalID, out nCalID))
          {
            ITofCal calDef = ReadCalibrationSteps(nav2);
            ValidateCalibrationData(calDef);
            defaultCalDefinition.Add(nCalID, calDef);
          }
        }
        return defaultCalDefinition;
      }
      finally
      {
        // This runs on both the success and the exception paths, so the file is released either
        // way.
        if (reader != null)
          reader.Close();
        if (doc != null)
          doc = null;
      }
    }

    private ITofCal ReadCalibrationSteps(XPathNavigator nav)
    {
      ITofCal tofCalDef = new WtcCalibration();

      XPathNavigator navTemp = nav.Clone();
      XPathNavigator stepNavigator = null;

      // The relative path selects only the Step elements that are direct children of this
      // DefaultCalibration, in document order.
      XPathExpression expression = navTemp.Compile("Step");
      XPathNodeIterator iterStep = navTemp.Select(expression);
      List<Int32> listCoeff = new List<Int32>();
      while (iterStep.MoveNext())
      {
        stepNavigator = iterStep.Current;

        string ctpStr = string.Empty;
        string tpFormulaStr = string.Empty;
        long nFlags = 0;
        int nCount = 0;
        // The value -1 means no Weighting element was seen, so the step keeps its default
        // weighting.
        int nWt = -1;

        Dictionary<int, double> keyVal = new Dictionary<int, double>();

        if (stepNavigator.MoveToFirstChild())
        {
          while (true)
          {
            // Unknown child names are ignored. If a name repeats, the later element overwrites the
            // earlier value.
            if (stepNavigator.Name == "CalibrationTechnique")
            {
              ctpStr = stepNavigator.Value;
            }
            else if (stepNavigator.Name == "CalibrationFormula")
            {
              tpFormulaStr = stepNavigator.Value;
            }
            else if (stepNavigator.Name == "NumberOfCoefficients")
            {
              nCount = stepNavigator.ValueAsInt;
            }
            else if (stepNavigator.Name == "ValueUseFlags")
            {
              nFlags = stepNavigator.ValueAsLong;
            }
            else if (stepNavigator.Name == "Weighting")
            {
              nWt = stepNavigator.ValueAsInt;
            }
            else if (stepNavigator.Name == "Values")
            {
              XPathNavigator valuesNavigator = stepNavigator.Clone();
              if (valuesNavigator.MoveToFirstChild())
              {
                while (true)
                {
                  if (valuesNavigator.Name == "Value")
                  {
                    // Number is a 1-based index, and a Value element without it is ignored. A
                    // repeated Number throws on Add.
                    string number = valuesNavigator.GetAttribute("Number", String.Empty);
                    if (number != String.Empty)
                    {
                      int intVal = Convert.ToInt32(number, CultureInfo.InvariantCulture);
                      keyVal.Add(intVal, valuesNavigator.ValueAsDouble);
                    }
                  }
                  if (!valuesNavigator.MoveToNext())
                  {
                    break;
                  }
                }
              }
            }
            if (!stepNavigator.MoveToNext())
            {
              break;
            }
          }
        }
        // The array is sized by NumberOfCoefficients. A Number outside 1..nCount (for example 0)
        // throws IndexOutOfRangeException at the assignment below.
        double[] calValues = new double[nCount];

        for (int count = 0; count < calValues.Length; count++)
        {
          calValues[count] = double.NaN;
        }

        foreach (KeyValuePair<int, double> pair in keyVal)
        {
          calValues[pair.Key - 1] = pair.Value;

        }

        // Any slot that no Value filled becomes 0.
        for (int j = 0; j < calValues.Length; j++)
        {
          if (double.IsNaN(calValues[j]))
          {
            calValues[j] = 0;
          }
        }

        // A step is built only when the count is positive and equals the number of Values. For
        // example, NumberOfCoefficients 4 with Values 1–4 is built, while 4 with only three Values
        // is skipped without error.
        if (nCount > 0 && nCount == keyVal.Count)
        {
          if (tpFormulaStr == "Traditional")
          {
            ITofCalStepTrad stepTrad = new WtcCalStepTraditional();
            // Value 1 becomes A and Value 2 becomes To, so fewer than two coefficients throws here
            // and any beyond the second are ignored.
            stepTrad.A = calValues[0];
            stepTrad.To = calValues[1];

            if (nWt >= 0)
            {
              // The integer is cast to the enum without a range check.
              stepTrad.Weighting = (TofCalWtEnum)nWt;
            }

            listCoeff.Add(nCount);
            tofCalDef.AppendStep(stepTrad);

          }
          else if (tpFormulaStr == "Polynomial")
          {
            ITofCalStepPoly stepPoly = new WtcCalStepPolynomial();

            // With nCount 5, Values 1 and 2 become TMin and TMax, and Values 3–5 become three
            // coefficients.
            stepPoly.TMin = calValues[0];
            stepPoly.TMax = calValues[1];

            int nCoeff = calValues.Length - 2;
            double[] dCoeff = new double[nCoeff];
            for (int i = 0; i < nCoeff; ++i)
            {
              dCoeff[i] = calValues[i + 2];
            }

            stepPoly.Coefficients = dCoeff;
            // ValueUseFlags is stored unchanged and is 0 when the element is absent.
            stepPoly.PowerFlags = nFlags;
            if (nWt >= 0)
            {
              stepPoly.Weighting = (TofCalWtEnum)nWt;
            }

            listCoeff.Add(nCount);
            tofCalDef.AppendStep(stepPoly);
          }
          else
          {
            // Remaining type is Reference, but reference calibration
            // steps aren't (currently) supported.  So throw exception.
            string errMsg = Resources.UnsupportedCalibFormula;
            // Any other formula name, including the empty string when CalibrationFormula is
            // absent, throws, but only once the counts have matched.
            throw new NotSupportedException(String.Format(CultureInfo.CurrentUICulture,
              errMsg, Convert.ToString(tpFormulaStr, CultureInfo.CurrentUICulture)));
          }
        }
      }
      // The result may have no steps, and ValidateCalibrationData rejects that case.
      return tofCalDef;
    }
    #endregion
  }
}
