/*
 * Compiles user script text into an in-memory class and serves as the IHMI object that the script
 * calls back into. Code wraps the script members in a TestClass source that has one Control field
 * per external control name and an hmi field. Compile builds that source through ScriptComp,
 * creates the instance, hands it this object through set_HMI_Interface and then calls its Init
 * with the form. Exec later calls script methods by name on that instance. Script code reaches the
 * PLC through ReadVariable, WriteVariable and ReadDB, the screen's charts through the chart
 * methods, and screen changes through ShowHMI, which raises ScreenCallEvent. Code must run before
 * Compile, and Compile must succeed before Exec does anything.
 */
using System;
using System.Windows.Forms;
using System.CodeDom;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.Collections.Generic;
using InterCode;

namespace PelvaLin.HMI.Script
{
    internal class ScriptEng : IHMI
    {
        #region "Atributos"
        /// <summary>
        /// Holds the full generated source from the last Code call. It is empty until then, and
        /// Compile compiles whatever it holds.
        /// </summary>
        private string ScriptSource = string.Empty;
        /// <summary>
        /// Filled by Compile only when inform is true. errorList holds error lines counted from the
        /// first line of codigo, errorColList holds their columns and errorListDesc their messages,
        /// all at the same index, with one summary line appended to errorListDesc.
        /// </summary>
        public List<string> errorList;
        public List<string> errorColList;
        public List<string> errorListDesc;
        private int lines = 10;
        /// <summary>
        /// Set by every Compile call to whether it succeeded.
        /// </summary>
        public bool compiled = false;

        private Lorrerix.PLCEngine.CommUtils commUtilsHMI;
        /// <summary>
        /// Maps variable names to the index passed to the commUtilsHMI read and force calls. It
        /// stays empty without a project file, so ReadVariable then returns null and WriteVariable
        /// does nothing.
        /// </summary>
        private Dictionary<string, int> variablesRef;

        private MainScreen screen;
        private CompilerResults results;
        /// <summary>
        /// Set by a successful Compile. Exec invokes script methods on objTest through typTest.
        /// </summary>
        private object objTest;
        private Type typTest;
        #endregion

        #region "Eventos"
        public delegate void ScreenCallHandler(string name);
        public event ScreenCallHandler ScreenCallEvent;
        #endregion

        #region "Constructor"
        public ScriptEng(Lorrerix.PLCEngine.CommUtils comm, MainScreen frm)
        {
            commUtilsHMI = comm;
            variablesRef = new Dictionary<string, int>();
            if (ProjectState.projFile != null)
            {
                ProgramData pData = new ProgramDataLoader().LoadProgramData(ProjectState.projFile);
                variablesRef = pData.OnLineVars;
            }
            screen = frm;
        }

        #endregion

        #region "Metodos"

        /// <summary>
        /// With no subscribers the call does nothing.
        /// </summary>
        public void OnScreenCallEvent(string name)
        {
            if(ScreenCallEvent != null)
                ScreenCallEvent(name);
        }

        /// <summary>
        /// Builds the source only. Compile must be called afterwards for codigo to take effect.
        /// codigo holds the members of the class, Init(Form) among them.
        /// </summary>
        public void Code(string codigo, List<string> extCtrls)
        {
            // Each external control name becomes a null Control field of the generated class, all
            // on one line, for example "Control btn1 = null;Control btn2 = null;".
            string objs = string.Empty;
            foreach (string extCtrl in extCtrls)
            {
                objs += "Control " + extCtrl + " = null;";
            }
            ScriptSource = @"
                using System;
                using System.Collections;
                using System.Text;
                using System.Windows.Forms;
                using InterCode;

                public class TestClass
                {
                    public " + objs +
                     @" IHMI hmi = null; 
                    " + codigo + @"

                    public void set_HMI_Interface(IHMI _hmi)
                    {
                        hmi = _hmi;
                    }
                }
            ";
        }

        /// <summary>
        /// Compiles the source from the last Code call and passes extCtrls on to ScriptComp. It
        /// returns true on success. On compile errors it returns false, and it refills the error
        /// lists only when inform is true. Exceptions from creating the instance or from invoking
        /// set_HMI_Interface and Init are not caught here, so codigo must define a public Init that
        /// takes the form.
        /// </summary>
        public bool Compile(Form form, bool inform, List<string> extCtrls)
        {
            results = ScriptComp.CompileScript(ScriptSource, "", extCtrls);

            if (!results.Errors.HasErrors)
            {
                //
                // ..If compile-time errors did not occur, create
                // an instance of the TestClass, get its Type,
                // and invoke its Init and set_HMI_Interface methods.
                //
                objTest = results.CompiledAssembly.CreateInstance("TestClass");
                typTest = results.CompiledAssembly.GetType("TestClass");
                // set_HMI_Interface runs before Init, so script code inside Init can use hmi.
                MethodInfo method = typTest.GetMethod("set_HMI_Interface");
                object[] pars = new object[] { this };
                method.Invoke(objTest, pars);
                method = typTest.GetMethod("Init");
                pars = new object[] { form };
                method.Invoke(objTest, pars);

                // On success only errorListDesc is replaced; errorList and errorColList keep
                // whatever an earlier failed compile left in them.
                if (inform)
                {
                    errorListDesc = new List<string>();
                    errorListDesc.Add("Compilation done.");
                }
                this.compiled = true;
                return true;
            }
            else
            {
                //
                // ..If errors occurred, collect them for the user.
                //
                if (inform)
                {
                    // New lists are made each time, so the three lists describe only this compile.
                    errorList = new List<string>();
                    errorListDesc = new List<string>();
                    errorColList = new List<string>();
                    foreach (CompilerError CompErr in results.Errors)
                    {
                        // Warnings add no rows here. The summary line below still counts them,
                        // because Errors.Count includes warnings.
                        if (!CompErr.IsWarning)
                        {
                            int lin = CompErr.Line - lines;
                            errorList.Add(lin.ToString());
                            errorListDesc.Add(CompErr.ErrorText);
                            errorColList.Add(CompErr.Column.ToString());
                        }
                    }
                    errorListDesc.Add("Compilation Has " + results.Errors.Count.ToString() + " Errors.");
                }
                this.compiled = false;
                return false;
            }
        }

        public void Exec(string method, object[] pars)
        {
            try
            {
                // Every failure is swallowed: an unknown method name, an exception thrown by the
                // script, or a call before a successful Compile. The caller gets no sign that
                // nothing ran. The handlers pass at most the event arguments: they go to the last
                // parameters and the sender is null.
                MethodInfo meth = typTest.GetMethod(method);
                // Parameters that pars does not fill stay null. With three parameters and pars of
                // length one, pars[0] lands at index 2 and indexes 0 and 1 stay null. A pars
                // longer than the parameter list makes the start index negative, so Array.Copy
                // throws and the catch hides it.
                object[] args = new object[meth.GetParameters().Length];
                if (pars != null)
                    Array.Copy(pars, 0, args, args.Length - pars.Length, pars.Length);
                meth.Invoke(objTest, args);
            }
            catch
            {
            }
        }

        //InterCode interface
        public void ShowHMI(string name)
        {
            // Script code calls this through hmi. Which screen the name selects is up to whatever
            // subscribes to ScreenCallEvent.
            OnScreenCallEvent(name);
        }

        /// <summary>
        /// Returns the live value of a project variable. The read call is chosen by the type name
        /// in the second comma-separated field of the variable's ProjectState.variables entry. It
        /// returns null when the name is missing from either dictionary, when the type name is none
        /// of the six listed, when the entry has no second field, or when a read throws.
        /// </summary>
        public object ReadVariable(string name)
        {
            try
            {
                if (ProjectState.variables.ContainsKey(name) && variablesRef.ContainsKey(name))
                {
                    string[] values = ProjectState.variables[name].Split(new char[] { ',' });
                    switch (values[1])
                    {
                        case "BOOL":
                            return commUtilsHMI.varBool(variablesRef[name]);
                        case "INT":
                            return commUtilsHMI.varInt(variablesRef[name]);
                        case "LINT":
                            return commUtilsHMI.varLong(variablesRef[name]);
                        case "REAL":
                            return commUtilsHMI.varFloat(variablesRef[name]);
                        case "LREAL":
                            return commUtilsHMI.varDouble(variablesRef[name]);
                        case "STRING":
                            return commUtilsHMI.varString(variablesRef[name]);
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike ReadVariable there is no try here, so a missing second field or a value of the
        /// wrong boxed type throws to the caller. Unboxing needs the exact type, so an int passed
        /// for a LINT variable raises InvalidCastException. Unknown names and unknown type names
        /// are ignored.
        /// </summary>
        public void WriteVariable(string name, object value)
        {
            if (ProjectState.variables.ContainsKey(name) && variablesRef.ContainsKey(name))
            {
                string[] values = ProjectState.variables[name].Split(new char[] { ',' });
                switch (values[1])
                {
                    case "BOOL":
                        commUtilsHMI.ForceBoolVar(variablesRef[name], (bool)value, true);
                        commUtilsHMI.ForceBoolVar(variablesRef[name], (bool)value, false);
                        break;
                    case "INT":
                        commUtilsHMI.ForceIntVar(variablesRef[name], (int)value);
                        break;
                    case "LINT":
                        commUtilsHMI.ForceLongVar(variablesRef[name], (long)value);
                        break;
                    case "REAL":
                        commUtilsHMI.ForceFloatVar(variablesRef[name], (float)value);
                        break;
                    case "LREAL":
                        commUtilsHMI.ForceDoubleVar(variablesRef[name], (double)value);
                        break;
                    case "STRING":
                        commUtilsHMI.ForceStringVar(variablesRef[name], (string)value);
                        break;
                }
            }
        }

        public void ChartPoint(string varName, string chartName, bool legend, int chartType)
        {
            // Uses the variable name as the series name and takes its current value from the
            // screen.
            ChartPoint(varName, screen.ReadVariableDouble(varName), chartName, legend, chartType);
        }

        public void ChartPoint(string serieName, double value, string chartName, bool legend, int chartType)
        {
            // If no direct child of screen is a Chart with this name, the point goes into this new
            // chart, which is not on the screen. Only the top-level controls of screen are
            // searched, and since the loop has no break, the last match wins.
            System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            foreach (Control c in screen.Controls)
            {
                if (c is System.Windows.Forms.DataVisualization.Charting.Chart && chartName == c.Name)
                {
                    chart = ((System.Windows.Forms.DataVisualization.Charting.Chart)c);
                }
            }

            // A series is added once per name, and later calls append to it.
            bool isIn = false;
            foreach (System.Windows.Forms.DataVisualization.Charting.Series s in chart.Series)
            {
                if (serieName == s.Name)
                {
                    isIn = true;
                    break;
                }
            }
            if (!isIn)
            {
                chart.Series.Add(serieName);
            }
            chart.Series[serieName].Points.AddY(value);
            // A chartType outside 0 to 9 leaves the series' chart type as it was.
            switch (chartType)
            {
                case 0: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line; break;
                case 1: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar; break;
                case 2: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area; break;
                case 3: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column; break;
                case 4: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine; break;
                case 5: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie; break;
                case 6: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar; break;
                case 7: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot; break;
                case 8: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble; break;
                case 9: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi; break;
            }
            chart.Series[serieName].IsVisibleInLegend = legend;
        }

        public void ChartFIFO(string varName, int numElems, string chartName, bool legend, int chartType)
        {
            System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            foreach (Control c in screen.Controls)
            {
                if (c is System.Windows.Forms.DataVisualization.Charting.Chart && chartName == c.Name)
                {
                    chart = ((System.Windows.Forms.DataVisualization.Charting.Chart)c);
                }
            }

            bool isIn = false;
            foreach (System.Windows.Forms.DataVisualization.Charting.Series s in chart.Series)
            {
                if (varName == s.Name)
                {
                    isIn = true;
                    break;
                }
            }
            if (!isIn)
            {
                chart.Series.Add(varName);
            }
            // FIFO window of numElems points. With numElems = 3 and points [a, b, c], a new value
            // v drops a and gives [b, c, v]. A series holding more points keeps only its last ones.
            double value = screen.ReadVariableDouble(varName);
            // numElems must be at least 1. With 0, the check Count < 0 is false, so vs[numElems -
            // 1] indexes -1 and throws, and nothing here catches it.
            if (chart.Series[varName].Points.Count < numElems)
            {
                chart.Series[varName].Points.AddY(value);
            }
            else
            {
                double[] vs = new double[numElems];
                // Worked example: with 5 points and numElems 3, first is 3, so points 3 and 4 are
                // copied and the new value follows, leaving 3 points.
                int first = chart.Series[varName].Points.Count - numElems + 1;
                for (int i = 0; i < numElems - 1; i++)
                {
                    System.Windows.Forms.DataVisualization.Charting.DataPoint p = chart.Series[varName].Points[first + i];
                    vs[i] = p.YValues[0];
                }
                vs[numElems - 1] = value;
                // Rebuilding after Clear leaves the series with exactly numElems points.
                chart.Series[varName].Points.Clear();
                for (int i = 0; i < numElems; i++)
                {
                    chart.Series[varName].Points.AddY(vs[i]);
                }
            }
            switch (chartType)
            {
                case 0: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line; break;
                case 1: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar; break;
                case 2: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area; break;
                case 3: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column; break;
                case 4: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine; break;
                case 5: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie; break;
                case 6: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar; break;
                case 7: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot; break;
                case 8: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble; break;
                case 9: chart.Series[varName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi; break;
            }
            chart.Series[varName].IsVisibleInLegend = legend;
        }

        public void ChartPoints(string serieName, double[] values, string chartName, bool legend, int chartType)
        {
            System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            foreach (Control c in screen.Controls)
            {
                if (c is System.Windows.Forms.DataVisualization.Charting.Chart && chartName == c.Name)
                {
                    chart = ((System.Windows.Forms.DataVisualization.Charting.Chart)c);
                }
            }

            bool isIn = false;
            foreach (System.Windows.Forms.DataVisualization.Charting.Series s in chart.Series)
            {
                if (serieName == s.Name)
                {
                    isIn = true;
                    break;
                }
            }
            if (!isIn)
            {
                chart.Series.Add(serieName);
            }
            // Replaces every point rather than appending. A null values array throws at
            // values.Length, after the series has already been added and cleared.
            chart.Series[serieName].Points.Clear();
            for (int i = 0; i < values.Length; i++)
            {
                chart.Series[serieName].Points.AddY(values[i]);
            }
            switch (chartType)
            {
                case 0: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line; break;
                case 1: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bar; break;
                case 2: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Area; break;
                case 3: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Column; break;
                case 4: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.FastLine; break;
                case 5: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Pie; break;
                case 6: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Polar; break;
                case 7: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.BoxPlot; break;
                case 8: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Bubble; break;
                case 9: chart.Series[serieName].ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Kagi; break;
            }
            chart.Series[serieName].IsVisibleInLegend = legend;
        }

        /// <summary>
        /// Removes the series themselves, not only their points, so the next chart call adds them
        /// afresh. A name that matches no chart does nothing.
        /// </summary>
        public void ClearChart(string chartName)
        {
            System.Windows.Forms.DataVisualization.Charting.Chart chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            foreach (Control c in screen.Controls)
            {
                if (c is System.Windows.Forms.DataVisualization.Charting.Chart && chartName == c.Name)
                {
                    chart = ((System.Windows.Forms.DataVisualization.Charting.Chart)c);
                    chart.Series.Clear();
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the keypad modally. A cancelled dialog returns 0.0, which the caller cannot tell
        /// apart from an entered zero.
        /// </summary>
        public double KeyPad()
        {
            using (KeypadDialog calc = new KeypadDialog())
            {
                if (calc.ShowDialog() == DialogResult.OK)
                {
                    return calc.NumPad;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Cancelling returns an empty string, the same result as confirming empty input.
        /// </summary>
        public string Keyboard()
        {
            using (KeyboardDialog text = new KeyboardDialog())
            {
                if (text.ShowDialog() == DialogResult.OK)
                {
                    return text.InputText;
                }
                return "";
            }
        }

        /// <summary>
        /// Any exception from the read is returned as null.
        /// </summary>
        public object ReadDB(int num, int element)
        {
            try
            {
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
