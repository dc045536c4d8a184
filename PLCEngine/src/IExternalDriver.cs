using System;
using System.Collections;
using System.Drawing;

namespace Lorrerix.ExternalDriver
{
	/// <summary>
	/// An IO driver plug-in: the PLC engine opens it with its stored settings, initialises it and
	/// then scans it, reading its inputs and handing it the outputs.
	/// </summary>
	public interface IExternalDriver
	{
		string Name { get; }
		string Category { get; }
		string Description { get; }
		string IdValue { get; }
		string MessageStatus { get; }
		bool Ready { get; }
		Icon ImageCategory { get; }
		Icon ImageDriver { get; }
		bool AnalogicDevice { get; }
		bool DigitalDevice { get; }
		int TotalDigitalInputsNumber { get; }
		int TotalDigitalOutputsNumber { get; }
		int TotalAnalogicInputsNumber { get; }
		int TotalAnalogicsOutputNumber { get; }
		event EventHandler ConfigChanged;
		void OpenDriver(int driverNumber, ArrayList args);
		void Init();
		void Configure();
		void Finish();
		void PLCStatus(bool status);
		bool[] DigitalInputs();
		bool[] DigitalOutputs();
		void DigitalOutputs(bool[] value);
		float[] AnalogicInputs();
		float[] AnalogicOutputs();
		void AnalogicOutputs(float[] value);
		void ReadAllDigitalInputs();
		void ReadAllAnalogicInputs();
		void WriteAllDigitalOutputs();
		void WriteAllAnalogicOutputs();
		void ResetDigitalOutputs();
		void ResetAnalogicOutputs();
	}
}
