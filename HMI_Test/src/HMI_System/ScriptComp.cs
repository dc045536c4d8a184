/*
 * Compiles script source text into an in-memory assembly with the C# CodeDOM provider, and offers
 * a helper that instantiates the first type implementing a named interface. The three-argument
 * entry creates a CSharpCodeProvider and forwards to the overload that builds the
 * CompilerParameters. That overload references the PLC engine assembly, three framework libraries,
 * a fixed set of program and control libraries beside this assembly, each library named in
 * extCtrls, and the assembly holding HMI_Container_Test. The CompilerResults come back unchanged,
 * and callers inspect Errors and CompiledAssembly.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.Reflection;
using System.IO;

namespace HMI_System
{
    public class ScriptComp
    {
        public ScriptComp()
        {
        }

        public static CompilerResults CompileScript(string Source, 
            string reference, List<string> extCtrls)
        {
            CodeDomProvider Provider = new CSharpCodeProvider();
            return CompileScript(Source, reference, Provider, extCtrls);
        }

        public static CompilerResults CompileScript(string Source, 
            string references,
            CodeDomProvider Provider,
            List<string> extCtrls)
        {
            CompilerParameters compilerParams = new CompilerParameters();
            // A library kept in memory without debug symbols, so callers take the result from
            // CompiledAssembly rather than from a file path.
            compilerParams.GenerateExecutable = false;
            compilerParams.GenerateInMemory = true;
            compilerParams.IncludeDebugInformation = false;
            // Bare names are found through the compiler's own search rules. The full paths below
            // all point to the folder that holds the program (HMI_Test.exe and its libraries).
            compilerParams.ReferencedAssemblies.Add(typeof(Lorrerix.PLCEngine.CommUtils).Assembly.Location);
            compilerParams.ReferencedAssemblies.Add("System.dll");
            compilerParams.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            compilerParams.ReferencedAssemblies.Add("System.Drawing.dll");
            
                string dllPath;
                // Each path starts from the directory of the assembly containing ScriptComp, with
                // a "/" appended when the directory string lacks one; a directory "C:\App" gives
                // "C:\App/HMI_Test.exe".
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/")) {
                    dllPath += "/";
                }
                dllPath += "HMI_Test.exe";
                compilerParams.ReferencedAssemblies.Add(dllPath);

                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/")) {
                    dllPath += "/";
                }
                dllPath += "InterCode.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);

                /** HMI CONTROLS **/
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "GraphLed.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);
                
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "ToggleButton.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);

                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "BarGraph.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);
                
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "DigitalDisplay.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);
                
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "Gauges.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);
                
                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "ShapeControl.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);

                dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                if (!dllPath.EndsWith("/"))
                {
                    dllPath += "/";
                }
                dllPath += "IHMIControl.dll";
                compilerParams.ReferencedAssemblies.Add(dllPath);

                // Each entry is a file name without extension, and ".dll" is appended: "Gauges"
                // becomes "<exe folder>/Gauges.dll". ScriptEng.Code also emits the same names as
                // using directives, so each entry must also be a namespace.
                foreach (string ext in extCtrls) {
                  dllPath = Path.GetDirectoryName(typeof(ScriptComp).Assembly.Location);
                  if (!dllPath.EndsWith("/")) {
                      dllPath += "/";
                  }
                  dllPath = dllPath + ext + ".dll";
                  compilerParams.ReferencedAssemblies.Add(dllPath);
                }
                // This assembly is located through reflection on HMI_Container_Test rather than by
                // folder and file name.
                string dllName = Assembly.GetAssembly(typeof(HMI_Container_Test)).Location;
                
                compilerParams.ReferencedAssemblies.Add(dllName);

                // Compilation errors do not throw; they come back in the returned
                // CompilerResults.Errors.
                return Provider.CompileAssemblyFromSource(compilerParams, Source);
        }


        #region "Object Interface FInder"
        /// <summary>
        /// Walks the assembly's types in order and creates an instance of the first one whose
        /// interfaces include InterfaceName, matched ignoring case; returns null when none does.
        /// CreateInstance needs a public parameterless constructor on that type.
        /// </summary>
        public static object FindInterface(System.Reflection.Assembly DLL, string InterfaceName)
        {
            foreach (Type myType in DLL.GetTypes())
            {
                if (myType.GetInterface(InterfaceName, true) != null)
                {
                    return DLL.CreateInstance(myType.FullName);
                }
            }
            return null;
        }


        #endregion
    }
}
