using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using System.Drawing.Design;

#region Converters
/// <summary>
/// Class to convert/transform event code values
/// </summary>
public sealed class VariableConverter : StringConverter
{
    /// <summary>
    /// Constructor
    /// </summary>
    public VariableConverter()
    {

    }

    /// <summary>
    /// Gets a collection of standard values supported by the data type.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext that provides context</param>
    /// <returns></returns>
    public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
    {
        // Returning true makes the property grid offer a drop-down list of values.
        return true;
    }

 

    /// <summary>
    /// Gets a collection of standard values supported by the data type.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext that provides context</param>
    /// <returns></returns>
    public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
        // Exclusive means the grid accepts only listed values and rejects free text.
        return true;
    }

    /// <summary>
    /// Gets a collection of standard values supported by the data type.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext that provides context</param>
    /// <returns></returns>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
        // The array is sized from Count so CopyTo fits exactly; an empty dictionary gives an empty
        // list. Keys come in dictionary order, not sorted.
        string[] strResult = new string[EventCodes.Variables.Count];
        EventCodes.Variables.Keys.CopyTo(strResult, 0);
        return new System.ComponentModel.TypeConverter.StandardValuesCollection(strResult);
    }
}
#endregion
public static class EventCodes
{
    #region Params
    public static string ProjectFile;
    public static string CurrentValue;
    public static bool IsEnabled = false;
    /// <summary>
    /// Keys feed the VariableConverter drop-down. These static fields are shared across all
    /// editors in the process.
    /// </summary>
    public static Dictionary<string, string> Variables = new Dictionary<string, string>();
    public static bool IsConnected = false;
    #endregion

}
