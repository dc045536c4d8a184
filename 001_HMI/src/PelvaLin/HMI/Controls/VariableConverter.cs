using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelvaLin.HMI.Controls
{
	/// <summary>
	/// Offers the project's variables as the drop-down list of a linked variable (the second
	/// runtime's EventNameConverter, reading the project's variables).
	/// </summary>
	public sealed class VariableConverter : StringConverter
	{
		public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] strResult = new string[ProjectState.variables.Count];
			ProjectState.variables.Keys.CopyTo(strResult, 0);
			return new StandardValuesCollection(strResult);
		}
	}
}
