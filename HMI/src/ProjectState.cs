using System;
using System.Collections.Generic;
using InterCode;

/// <summary>
/// State of the open project, shared by the runtime and the designer.
/// </summary>
public static class ProjectState
{
    /// <summary>
    /// The project file, under the three names its readers use.
    /// </summary>
    public static string TempFilePath;
    public static string ProjectFilePath;
    public static string projFile;

    /// <summary>
    /// Variables by name as "address,type": clrVariables in the CLR type names that MainScreen parses,
    /// variables in the PLC type names that ScriptEng parses.
    /// </summary>
    public static Dictionary<string, string> clrVariables = new Dictionary<string, string>();
    public static Dictionary<string, string> variables = new Dictionary<string, string>();

    /// <summary>
    /// Set while the HMI runs inside a host that has already registered the remoting channel.
    /// </summary>
    public static bool IsDebug;

    /// <summary>
    /// Set while the block editor is busy; wires then ignore clicks.
    /// </summary>
    public static bool IsBlockEditorBusy;

    public static string Database;

    /// <summary>
    /// The components selected on the design surface.
    /// </summary>
    public static object[] SelectedComponents;

    private static readonly string[] plcTypes = { "BOOL", "INT", "LINT", "REAL", "LREAL", "STRING" };
    private static readonly string[] clrTypes = { "System.Boolean", "System.Int16", "System.Int32", "System.Single", "System.Double", "System.String" };

    /// <summary>
    /// Opens a project: ProgramData.VariablesInfo holds each variable as "address,type" with a
    /// PLC type name (BOOL, INT, LINT, REAL, LREAL, STRING); the address is empty for a plain
    /// variable, or an IO address such as "inp.0.1".
    /// </summary>
    public static void Load(string projectFile)
    {
        TempFilePath = ProjectFilePath = projFile = projectFile;
        ProgramData data = new ProgramDataLoader().LoadProgramData(projectFile);
        clrVariables = new Dictionary<string, string>();
        variables = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> v in data.VariablesInfo)
        {
            string[] fields = v.Value.Split(',');
            int type = Array.IndexOf(plcTypes, fields[1]);
            variables[v.Key] = v.Value;
            clrVariables[v.Key] = fields[0] + "," + (type < 0 ? fields[1] : clrTypes[type]);
        }
        EventCodes.Variables = variables;
    }
}
