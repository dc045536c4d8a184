/*
 * Runs user-written HMI scripts and acts as the IHMI object those scripts call back into. Code
 * wraps the user's text in a generated AllCtrl class; Compile builds it through ScriptComp,
 * creates an AllCtrl, gives it the form through Load and this engine through Exec, and keeps the
 * instance for later calls by method name. Compile must follow Code, since it compiles whatever
 * ScriptSource holds. Scripts reach the PLC through CommUtils: ReadVariable and WriteVariable take
 * a variable's type from EventCodes.Variables and its index from variablesRef, loaded from the
 * project file in the constructor. The other members work on the HMI_Test form's Chart controls,
 * open keypad and keyboard dialogs, read data blocks and raise ScreenCallEvent.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using Lorrerix.PLCEngine;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;

using InterCode;

namespace HMI_System
{
    class ScriptEng : IHMI 
    {
        public delegate void ScreenCallHandler(string name);
        /// <summary>
        /// Raised by ShowHMI with the screen name a script asks for; without a subscriber nothing
        /// happens.
        /// </summary>
        public event ScreenCallHandler ScreenCallEvent;

        /// <summary>
        /// Written by Code and compiled by Compile.
        /// </summary>
        private string ScriptSource = string.Empty;

        /// <summary>
        /// Filled by Compile only when inform is true: errorList holds the adjusted line of each
        /// error and errorListDesc the message at the same index, followed by a total line.
        /// </summary>
        public List<string> errorList;
        public List<string> errorListDesc;

        /// <summary>
        /// True after a Compile that succeeded and ran Load and Exec, false after a failed one.
        /// </summary>
        public bool compiled;

        /// <summary>
        /// Number of wrapper lines subtracted from compiler line numbers so that errors point into
        /// the user's code. Changing the header built in Code moves the user's code against this
        /// offset. Each extCtrls import adds one more line, subtracted in Compile.
        /// </summary>
        int lines = 23;

        CommUtils commUtilsHMI;
        
        /// <summary>
        /// Maps a variable name to the index handed to the CommUtils read and force methods.
        /// </summary>
        Dictionary<string, int> variablesRef;

        HMI_Test hmi_Test;

        public ScriptEng(CommUtils comm, HMI_Test frm)
        {
          commUtilsHMI = comm;
          variablesRef = new Dictionary<string, int>();
          hmi_Test = frm;
          // Without a project file, variablesRef stays empty, so every ReadVariable returns null
          // and every WriteVariable does nothing.
          if (EventCodes.ProjectFile != null)
          {

            ProgramDataLoader sPLC = new ProgramDataLoader();
            ProgramData prog = sPLC.LoadProgramData(EventCodes.ProjectFile);

            // Replaces the empty dictionary with the program's OnLineVars, so lookups see only the
            // variables that project defines.
            variablesRef = prog.OnLineVars;
          }
        }

        public void OnScreenCallEvent(string name)
        {
            if (ScreenCallEvent != null)
                ScreenCallEvent(name);
        }

        /// <summary>
        /// Builds the wrapper source only; nothing is compiled until Compile runs.
        /// </summary>
        public void Code(string codigo, List<string> extCtrls)
        {
            string import = string.Empty;
            // Each entry adds one line break and one using line to the header, which is why
            // Compile subtracts extCtrls.Count from error lines.
            foreach (string ext in extCtrls) {
              import += "\r\n using " + ext + ";";
            }
            // The user's text goes verbatim into the body of AllCtrl.Exec after hmi is assigned,
            // so it runs each time Exec is invoked and can use hmi and form.
            ScriptSource = @"
            using System;
            using System.Windows.Forms;
            using System.CodeDom.Compiler;
            using InterCode;
            using System.Collections;"
             + import +
            @"
            
            class AllCtrl
            {

                IHMI hmi;
                Form form;

				public void Load(Form frm)
				{
				  this.form = frm;
				}

				public void Exec(IHMI hmi)
				{
                  this.hmi = hmi;

                  //codigo
                  " + codigo + @"
                }

            }

            ";
        }

        public Boolean Compile(Form form, Boolean inform, List<string> extCtrls)
        {
            string path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (!path.EndsWith("\\"))
            {
                path += "\\";
            }
            path += "HMI_Test.exe";

            // The reference string is passed empty; every reference comes from ScriptComp itself.
            results = ScriptComp.CompileScript(ScriptSource, string.Empty, extCtrls);

            // Errors also holds warnings; only errors send compilation down the failure path.
            if (!results.Errors.HasErrors)
            {
                // Found by plain name because the generated AllCtrl is declared outside any
                // namespace.
                objTest = results.CompiledAssembly.CreateInstance("AllCtrl");
                typTest = results.CompiledAssembly.GetType("AllCtrl");

                // Load runs first so form is already set when the user's code inside Exec uses it.
                MethodInfo miTeste = typTest.GetMethod("Load");
                miTeste.Invoke(objTest, new object[] { form });

                miTeste = typTest.GetMethod("Exec");
                // Passing this makes the engine the script's IHMI; the user's code runs now,
                // during Compile, and an exception it throws leaves Compile wrapped in
                // TargetInvocationException.
                miTeste.Invoke(objTest, new object[] { this });

                if (inform)
                {
                    // On success only errorListDesc is replaced, so errorList keeps whatever an
                    // earlier failed compile left.
                    this.errorListDesc = new List<string>();
                    errorListDesc.Add("Successful Code Generation");
                }

                compiled = true;
                return true;
            }
            
            if (inform) 
            {

                this.errorList = new List<string>();
                this.errorListDesc = new List<string>();
                foreach (CompilerError CompErr in results.Errors)
                {

                    if (!CompErr.IsWarning)
                    {
                        int line2 = (CompErr.Line - lines - extCtrls.Count);
                        this.errorList.Add(line2.ToString());
                        this.errorListDesc.Add(CompErr.ErrorText);
                    }
                }

                // The total counts every entry in Errors, warnings included, while the lists above
                // hold errors only.
                this.errorListDesc.Add("Total Errors Founded: " + results.Errors.Count.ToString() + "    ");
            }
            // objTest and typTest are not cleared here, so later Exec calls still reach the
            // instance from the last successful compile.
            compiled = false;
            
            return false;
        }

        /// <summary>
        /// State of the last compile; objTest and typTest stay null until a compile succeeds.
        /// </summary>
        CompilerResults results;
        object objTest;
        Type typTest;

        #region "HMI Engine Interface"

        /// <summary>
        /// Calls a method of the compiled AllCtrl by name. The generated event handlers take
        /// (sender, e): they get the screen and the event's arguments (EventArgs.Empty when none
        /// are passed). Every failure is swallowed: a call before a successful Compile, an unknown
        /// method name, or an exception thrown by the script.
        /// </summary>
        public void Exec(string method, object [] pars)
        {
            try 
            {
                MethodInfo miTeste = typTest.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // With two parameters only the first element of pars is used; any other parameter
                // count passes pars through unchanged, so it must match the method's signature.
                if (miTeste.GetParameters().Length == 2)
                    pars = new object[] { hmi_Test, pars == null ? EventArgs.Empty : pars[0] };
                miTeste.Invoke(objTest, pars);
            }
            catch 
            {}
        }

        public void ShowHMI(string name)
        {
            OnScreenCallEvent(name);
        }

        public object ReadVariable(string name)
        {
            try
            {
                // The name must be known to both EventCodes.Variables and variablesRef. Its Variables
                // entry is comma-separated, and its second field is the type name as HMI_Test
                // reads it; a type not listed below returns null.
                if (EventCodes.Variables.ContainsKey(name) && variablesRef.ContainsKey(name))
                {
                    // For an entry whose second field is "INT", the value comes from varInt at the
                    // index variablesRef holds for the name; an entry without a comma makes
                    // line[1] throw, and the catch turns that into null.
                    string refName = EventCodes.Variables[name];
                    string[] line = refName.Split(',');

                    switch (line[1])
                    {
                        case "BOOL":
                            return commUtilsHMI.varBool(variablesRef[name]);
                        case "INT":
                            return (commUtilsHMI.varInt(variablesRef[name]));
                        case "LONG":
                            return (commUtilsHMI.varLong(variablesRef[name]));
                        case "FLOAT":
                            return (commUtilsHMI.varFloat(variablesRef[name]));
                        case "DOUBLE":
                            return (commUtilsHMI.varDouble(variablesRef[name]));
                        case "STRING":
                            return (commUtilsHMI.varString(variablesRef[name]));

                    }
                }
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Unlike ReadVariable, this lets exceptions propagate. The value must be boxed as exactly
        /// the type cast below: "INT" expects an Int32 and "LONG" expects an Int64. A boxed int
        /// passed for a "LONG" variable throws InvalidCastException.
        /// </summary>
        public void WriteVariable(string name, object value)
        {
            if (EventCodes.Variables.ContainsKey(name) && variablesRef.ContainsKey(name))
            {
                string refName = EventCodes.Variables[name];
                string[] line = refName.Split(',');

                // A type name not matched below writes nothing, and an entry without a comma
                // throws IndexOutOfRangeException to the caller.
                switch (line[1])
                {
                    case "BOOL":
                        // ForceBoolVar is called twice with the same index and value, its third
                        // argument first true and then false.
                        commUtilsHMI.ForceBoolVar(variablesRef[name], (Boolean)value, true);
                        commUtilsHMI.ForceBoolVar(variablesRef[name], (Boolean)value, false);
                        break;
                    case "INT":
                        commUtilsHMI.ForceIntVar(variablesRef[name], (Int32)value);
                        break;
                    case "LONG":
                        commUtilsHMI.ForceLongVar(variablesRef[name], (Int64)value);
                        break;
                    case "FLOAT":
                        commUtilsHMI.ForceFloatVar(variablesRef[name], (Single)value);
                        break;
                    case "DOUBLE":
                        commUtilsHMI.ForceDoubleVar(variablesRef[name], (Double)value);
                        break;
                    case "STRING":
                        commUtilsHMI.ForceStringVar(variablesRef[name], (String)value);
                        break;

                }
            }
        }

        public void ChartPoint(string varName, string chartName, Boolean legend, int chartType)
        {
            // The variable name doubles as the series name, and its current value is fetched from
            // the form as a double.
            this.ChartPoint(varName, hmi_Test.GetVariableDbl(varName), chartName, legend, chartType);
        }

        public void ChartPoint(string serieName, double value, string chartName, Boolean legend, int chartType)
        {
          // Used when no matching chart is found: this Chart is never added to the form, so the
          // point is kept but not shown. Only top-level controls of the form are scanned, and when
          // several match, the last one wins.
          Chart chart = new Chart();

          foreach (Control myControl in hmi_Test.Controls)
          {
            if ((myControl is Chart) && (chartName == myControl.Name))
            {
              chart = (Chart)myControl;
            }
          }

          bool found = false;
          foreach (Series ser in chart.Series)
          {
            if (serieName == ser.Name)
            {
              found = true;
              break;
            }
          }
          
          // Series are keyed by name: a new name creates a series, an existing one receives
          // another point.
          if (!found)
          {
            chart.Series.Add(serieName);
            
          }

          chart.Series[serieName].Points.AddY(value);

          // Codes 0 to 9 pick a chart type; any other value leaves the series' current ChartType
          // as it is.
          switch (chartType)
          {
              case 0:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                  break;
              case 1:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar;
                  break;
              case 2:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area;
                  break;
              case 3:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
                  break;
              case 4:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                  break;
              case 5:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
                  break;
              case 6:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar;
                  break;
              case 7:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot;
                  break;
              case 8:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble;
                  break;
              case 9:
                  chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi;
                  break;

          }
          chart.Series[serieName].IsVisibleInLegend = legend;


        }

        public void ChartFIFO(string varName, int numElems, string chartName, Boolean legend, int chartType)
        {
            Chart chart = new Chart();

            foreach (Control myControl in hmi_Test.Controls)
            {
                if ((myControl is Chart) && (chartName == myControl.Name))
                {
                    chart = (Chart)myControl;
                }
            }

            bool found = false;
            foreach (Series ser in chart.Series)
            {
                if (varName == ser.Name)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                chart.Series.Add(varName);

            }

            // Read on every call; it is appended while the series holds fewer than numElems
            // points, and otherwise the window shifts.
            double value = hmi_Test.GetVariableDbl(varName);

            if (chart.Series[varName].Points.Count < numElems) {
              chart.Series[varName].Points.AddY(value);
            }
            else {
              // Assumes numElems is at least 1. The latest numElems - 1 points are kept, so the
              // oldest ones are dropped however many the series holds.
              double [] values = new double[numElems];
              // Example with numElems 3 and points [a, b, c, d, e]: indexes 5 - 3 + 1 + 0 = 3 and
              // 4 give d and e, values becomes [d, e, new], and the series is rebuilt with exactly
              // 3 points.
              for (int i = 0; i < numElems-1; i++) {
                DataPoint p = chart.Series[varName].Points[chart.Series[varName].Points.Count - numElems + 1 + i];
                values[i] = p.YValues[0];
              }
              values[numElems-1] = value;

              chart.Series[varName].Points.Clear();
              for (int i = 0; i < numElems; i++) {
                chart.Series[varName].Points.AddY(values[i]);
              }
            }

            // Same 0 to 9 mapping as ChartPoint; other codes keep the current type.
            switch (chartType)
            {
                case 0:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    break;
                case 1:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar;
                    break;
                case 2:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area;
                    break;
                case 3:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
                    break;
                case 4:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                    break;
                case 5:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
                    break;
                case 6:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar;
                    break;
                case 7:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot;
                    break;
                case 8:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble;
                    break;
                case 9:
                    chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi;
                    break;

            }
            chart.Series[varName].IsVisibleInLegend = legend;


        }

        public void ChartPoints(string serieName, double[] values, string chartName, Boolean legend, int chartType)
        {
            Chart chart = new Chart();

            foreach (Control myControl in hmi_Test.Controls)
            {
                if ((myControl is Chart) && (chartName == myControl.Name))
                {
                    chart = (Chart)myControl;
                }
            }

            bool found = false;
            foreach (Series ser in chart.Series)
            {
                if (serieName == ser.Name)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                chart.Series.Add(serieName);
            }

            // Replaces rather than appends: the series ends with exactly values.Length points, and
            // an empty array leaves it empty.
            chart.Series[serieName].Points.Clear();

            for (int i = 0; i < values.Length; i++)
                chart.Series[serieName].Points.AddY(values[i]);

            switch (chartType)
            {
                case 0:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
                    break;
                case 1:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar;
                    break;
                case 2:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area;
                    break;
                case 3:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column;
                    break;
                case 4:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine;
                    break;
                case 5:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie;
                    break;
                case 6:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar;
                    break;
                case 7:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot;
                    break;
                case 8:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble;
                    break;
                case 9:
                    chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi;
                    break;

            }

            chart.Series[serieName].IsVisibleInLegend = legend;

        }

        public void ClearChart(string chartName)
        {
            // Only the first matching top-level chart loses its series; without a match nothing on
            // the form changes.
            Chart chart = new Chart();

            foreach (Control myControl in hmi_Test.Controls)
            {
                if ((myControl is Chart) && (chartName == myControl.Name))
                {
                    chart = (Chart)myControl;
                    chart.Series.Clear();
                    break;
                }
            }

        }


        public double KeyPad()
        {
          using (KeypadDialog frm = new KeypadDialog())
          {
            // Any result other than OK returns 0, which the caller cannot tell apart from an
            // entered zero; the using block disposes the dialog after its value is read.
            if (frm.ShowDialog() != DialogResult.OK)
              return 0;

            return frm.NumPad;
          }
        }

        public string Keyboard()
        {
          using (KeyboardDialog frm = new KeyboardDialog())
          {
            // A cancelled or closed dialog yields an empty string.
            if (frm.ShowDialog() != DialogResult.OK)
              return string.Empty;

            return frm.InputText;
          }
        }

        public object ReadDB(int num, int element)
        {
            try
            {
                // Any exception from ReadDB becomes null, so scripts have to check for null before
                // using the value.
                return commUtilsHMI.ReadDB(num, element);
            }
            catch
            {
                return null;
            }
        }

        #endregion


    }
}
