/*
 * Compiles C# source into an in-memory library that references the framework, this program's own
 * assemblies and plug-in assemblies named by the caller. The program folder is found from the
 * assembly that holds MainForm, so script references do not depend on the current directory.
 * FindInterface then looks through a compiled assembly and creates an object of the first type
 * that implements a named interface.
 */
using System;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using System.Reflection;
using System.Collections.Generic;
using PelvaLin.HMI;

namespace PelvaLin.HMI.Script
{
    public class ScriptComp
    {

        /// <summary>
        /// Builds a new CSharpCodeProvider on each call and hands it to the overload below.
        /// </summary>
        public static CompilerResults CompileScript(string Source, string reference, List<string> extCtrls)
        {
            CodeDomProvider Compiler = new CSharpCodeProvider();
            return CompileScript(Source, reference, Compiler, extCtrls);
        }

        /// <summary>
        /// references is a single assembly path, added only when it is not null or empty.
        /// </summary>
        public static CompilerResults CompileScript(string Source, string references, CodeDomProvider Provider, List<string> extCtrls)
        {
            CompilerParameters Params = new CompilerParameters();
            Params.GenerateExecutable = false;
            // Nothing is written to disk, and the output is a library rather than an executable.
            Params.GenerateInMemory = true;
            Params.IncludeDebugInformation = false;

            // Bare file names are left for the compiler to resolve, unlike the program-folder
            // paths below.
            Params.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            Params.ReferencedAssemblies.Add("System.dll");
            Params.ReferencedAssemblies.Add("System.Drawing.dll");
            if (!string.IsNullOrEmpty(references))
                Params.ReferencedAssemblies.Add(references);

                // References come from the folder of this program, so the current directory does
                // not change which copies are found.
                string programFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(MainForm)).Location);
                Params.ReferencedAssemblies.Add(System.IO.Path.Combine(programFolder, "Lorrerix.Docking.dll"));
                Params.ReferencedAssemblies.Add(System.IO.Path.Combine(programFolder, "InterCode.dll"));

                    // Each entry is a file name without extension, e.g. "Gauge" becomes "<program
                    // folder>/Gauge.dll". A null list throws here.
                    foreach (string extctr in extCtrls)
                    {
                        Params.ReferencedAssemblies.Add(System.IO.Path.Combine(programFolder, extctr + ".dll"));
                    }

                // The assemblies of the screen controls (and plug-in controls) that scripts declare.
                Params.ReferencedAssemblies.Add("System.Windows.Forms.DataVisualization.dll");
                foreach (string control in new string[] { "BarGraph", "DigitalDisplay", "Gauges", "GraphLed", "ShapeControl", "ToggleButton", "IHMIControl" })
                    Params.ReferencedAssemblies.Add(System.IO.Path.Combine(programFolder, control + ".dll"));

            string mainAssembly = System.Reflection.Assembly.GetAssembly(typeof(MainForm)).Location;
            // Referencing the main program's assembly lets scripts use its types, such as
            // MainForm.
            Params.ReferencedAssemblies.Add(mainAssembly);
            // The whole script is one source string; compile errors come back in the result's
            // Errors collection rather than as exceptions.
            return Provider.CompileAssemblyFromSource(Params, new string[] { Source });
        }

        public static object FindInterface(Assembly DLL, string InterfaceName)
        {
            object returnVal = null;
            Type[] types = DLL.GetTypes();
            // Types are checked in the order GetTypes returns them, and the name match ignores
            // case.
            foreach (Type aType in types)
                if (aType.GetInterface(InterfaceName, true) != null)
                {
                    // Needs a public parameterless constructor. The result is null when no type
                    // implements the interface.
                    returnVal = DLL.CreateInstance(aType.FullName);
                    break;
                }
            return returnVal;
        }

    }
}
