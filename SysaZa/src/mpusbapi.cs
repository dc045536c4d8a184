using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper over mpusbapi.dll that keeps one open handle per direction. IsDeviceReady gates every
/// read and write.
/// </summary>
internal sealed class MpusbApi
{
    private byte[] writeData = new byte[0x40];

    public bool IsDeviceReady;
    public MpusbApi()
    {
    }

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBGetDLLVersion")]
    private static extern int _MPUSBGetDLLVersion();

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBGetDeviceCount", CharSet=CharSet.Ansi)]
    private static extern uint _MPUSBGetDeviceCount(string InVIDPID);

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBOpen", CharSet=CharSet.Ansi)]
    private static extern int _MPUSBOpen(uint InstanceNumber, string InVIDPID, string InEndpoint, uint dwDir, uint dwReserved);

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBRead", CharSet=CharSet.Ansi)]
    private static extern int _MPUSBRead(int MPUSBHandle, byte[] OutputBuffer, uint nBufferSize, out uint pBytesRead, uint dwMilliseconds);

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBWrite", CharSet=CharSet.Ansi)]
    private static extern int _MPUSBWrite(int MPUSBHandle, byte[] InputBuffer, uint nBufferSize, out uint pBytesWritten, uint dwMilliseconds);

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBReadInt", CharSet=CharSet.Ansi)]
    private static extern int _MPUSBReadInt(int MPUSBHandle, string InEndpoint, uint nBufferSize, string OutputBuffer, uint dwMilliseconds);

    [DllImport("mpusbapi.dll", EntryPoint="_MPUSBClose")]
    private static extern bool _MPUSBClose(int MPUSBHandle);

    public void Connect(string SerialNumber)
    {
        string InVIDPID;
        string InEndpoint;
        uint InPipe;

        // Handles of an earlier connect are closed first.
        Disconnect();

        // Without a serial number the bare VID/PID and pipe 0 are used. With one, the serial
        // number is appended to the device path and pipe 1 is used.
        if (SerialNumber == "") {
            InVIDPID = "vid_04d8&pid_fa4b";
            InPipe = 0;
        }else
        {
            InVIDPID = "vid_04d8&pid_fa4b\\" + SerialNumber;
            InPipe = 1;
        }

        // Exactly one matching device is required. Zero boards, or several boards without a serial
        // number, leave the device not ready.
        if (_MPUSBGetDeviceCount(InVIDPID) == 1)
        {
            // The pipe number selects the endpoint name. A handle serves one direction, so the
            // endpoint is opened once for writing (0) and once for reading (1).
            InEndpoint = "\\MCHP_EP" + InPipe.ToString();
            this.Handle = _MPUSBOpen(0, InVIDPID, InEndpoint, 0, 0);
            this.handleIn = _MPUSBOpen(0, InVIDPID, InEndpoint, 1, 0);
            // A handle of -1 means the open failed.
            this.IsDeviceReady = this.Handle != -1 && this.handleIn != -1;

            if (IsDeviceReady)
            {
                StatusMessage = "Connected!";
            }
            else
            {
                StatusMessage =  "Handle = -1";
            }
            
        }
        else
        {
            StatusMessage = "Not Connected";
            this.IsDeviceReady = false;
        }
       

    }

    public void Disconnect()
    {
        // Close is skipped for a handle that was not opened; both are left closed and not ready.
        if (this.Handle != -1) _MPUSBClose(this.Handle);
        if (this.handleIn != -1) _MPUSBClose(this.handleIn);
        this.Handle = this.handleIn = -1;
        this.IsDeviceReady = false;
    }


    public int Read(byte[] vOut, uint lengthOut, byte[] vIn, ref uint lengthIn, uint timeOut1, uint timeOut2) {
        if (IsDeviceReady) {
            // The request vOut is sent first; a failed write is returned without reading.
            // On entry lengthIn is the buffer size, and on return it holds the bytes read. Returns
            // -1 when the device is not ready, otherwise the DLL result.
            int result = _MPUSBWrite(Handle, vOut, lengthOut, out lengthOut, timeOut1);
            if (result != 1) return result;
            return _MPUSBRead(handleIn, vIn, lengthIn, out lengthIn, timeOut2);
        }
        return -1;
    }

    public int Write(byte[] outputBuffer, uint lengthWrite, uint timeOut)
    {
        int result = -1;

        if (this.IsDeviceReady)
        {
            // lengthWrite is passed by value, so the bytes-written count never reaches the caller.
            // Returns -1 when the device is not ready.
            result = _MPUSBWrite(this.Handle, outputBuffer, lengthWrite, out lengthWrite, timeOut);
        }

        return result;
    }

    private byte[] readData = new byte[64];
    private int Handle = -1;
    private int handleIn = -1;

    public string StatusMessage = string.Empty;

}
