/*
 * Wraps a native USB library called through P/Invoke, keeping one write handle and one read handle
 * on the same endpoint of a device matched by a fixed vendor/product string. OpenUsb must run
 * first. With one matching device it opens instance 0 directly; with several it asks each for a
 * serial and keeps the one whose serial equals the given code. Send writes without reading,
 * SendReceivePacket writes and then reads, and both record failures in the public message and
 * clear ready. CloseUsb releases both handles and resets them to -1, the value every open check
 * tests.
 */
using System;
using System.Runtime.InteropServices;

namespace LCD_USB_Lorrerix_16x2
{
    class LorrerixUSB
    {
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBGetDLLVersion")]
        private static extern int _MPUSBGetDLLVersion();
        [DllImport("mpusbapi.dll", CharSet = CharSet.Ansi, EntryPoint = "_MPUSBGetDeviceCount")]
        private static extern UInt32 _MPUSBGetDeviceCount(string pVID_PID);
        [DllImport("mpusbapi.dll", CharSet = CharSet.Ansi, EntryPoint = "_MPUSBOpen")]
        private static extern int _MPUSBOpen(UInt32 instance, string pVID_PID, string pEP, UInt32 dwDir, UInt32 dwReserved);
        [DllImport("mpusbapi.dll", CharSet = CharSet.Ansi, EntryPoint = "_MPUSBRead", SetLastError = true)]
        private static extern int _MPUSBRead(int handle, Byte[] pData, UInt32 dwLen, out UInt32 pLength, UInt32 dwMilliseconds);
        [DllImport("mpusbapi.dll", CharSet = CharSet.Ansi, EntryPoint = "_MPUSBWrite", SetLastError = true)]
        private static extern int _MPUSBWrite(int handle, Byte[] pData, uint dwLen, out UInt32 pLength, uint dwMilliseconds);
        [DllImport("mpusbapi.dll", CharSet = CharSet.Ansi, EntryPoint = "_MPUSBReadInt")]
        private static extern int _MPUSBReadInt(int handle, string pData, UInt32 dwLen, string pLength, UInt32 dwMilliseconds);
        [DllImport("mpusbapi.dll", EntryPoint = "_MPUSBClose")]
        private static extern bool _MPUSBClose(int handle);

        // Booleans
        private const byte MPUSB_FAIL = 0;
        private const byte MPUSB_SUCCESS = 1;

        // Reading/Writing ports
        private const byte MP_WRITE = 0;
        private const byte MP_READ = 1;

        // Action of the card
        private const byte SEND_DIGITAL_byte = 0x10;
        private const byte SEND_DIGITAL_BIT = 0x11;
        private const byte RECEIVE_DIGITAL_byte = 0x12;
        private const byte RECEIVE_DIGITAL_BIT = 0x13;
        private const byte SEND_ANALOGICA = 0x14;
        private const byte RECEIVE_ANALOGICA = 0x15;

        // Constants
        private const int MAX_NUM_MPUSB_DEV = 127;
        private const int INVALID_HANDLE_VALUE = -1;
        private const int ERROR_INVALID_HANDLE = 6;

        // OUT end points of the device
        private const string vid_pid = "vid_04d8&pid_01ff";
        private const string out_pipe = "\\MCHP_EP1";
        private const string in_pipe = "\\MCHP_EP1";

        private byte[] send_buf = new byte[64];
        private byte[] receive_buf = new byte[64];

        /// <summary>
        /// Both handles are -1 when closed; Send and SendReceivePacket act only when neither is -1.
        /// </summary>
        private int myOutPipe = -1;
        private int myInPipe = -1;
        public string message = "";
        /// <summary>
        /// True only after OpenUsb finds and opens a device. CloseUsb and every failed transfer set
        /// it to false, and the display class sends nothing while it is false.
        /// </summary>
        public bool ready = false;

        public LorrerixUSB()
        {

        }

        /// <summary>
        /// Returns 1 when the read returns exactly the requested length and 2 when it returns fewer
        /// bytes. It returns 0 in every other case, including a handle of -1 or more bytes arriving
        /// than asked. ReceiveLength carries the wanted count in and the count actually read out;
        /// with 8 wanted and 5 read, the result is 2 and ReceiveLength becomes 5.
        /// </summary>
        public int SendReceivePacket(Byte[] SendData, UInt32 SendLength, Byte[] ReceiveData, ref UInt32 ReceiveLength, UInt32 SendDelay, UInt32 ReceiveDelay)
        {
            UInt32 SentDataLength = 0;
            UInt32 WantedReceiveLength = ReceiveLength;

            if ((myOutPipe != INVALID_HANDLE_VALUE) && (myInPipe != INVALID_HANDLE_VALUE))
            {
                if (_MPUSBWrite(myOutPipe, SendData, SendLength, out SentDataLength, SendDelay) > 0)
                {
                    if (_MPUSBRead(myInPipe, ReceiveData, WantedReceiveLength, out ReceiveLength, ReceiveDelay) > 0)
                    {
                        if (ReceiveLength == WantedReceiveLength)
                        {
                            return (MPUSB_SUCCESS);
                        }
                        else if (ReceiveLength < WantedReceiveLength)
                        {
                            message = "ERROR: Partially failed, incorrect receive length";
                            ready = false;
                            return (2);
                        }
                    }
                    else
                        CheckInvalidHandle();
                }
                else
                    CheckInvalidHandle();
            }

            // After CheckInvalidHandle the code falls through to here, so its message is replaced
            // by this generic one, while any handle reset it made stays in place.
            ready = false;
            message = "ERROR: Operation Failed, Function SendReceivePacket";
            return (MPUSB_FAIL);
        }

        /// <summary>
        /// Reads the Win32 error saved by the last read or write, both of which declare
        /// SetLastError. On an invalid-handle error both handles are closed and set to -1 so later
        /// calls stop at the open check; otherwise only the error code is recorded.
        /// </summary>
        private void CheckInvalidHandle()
        {
            if (Marshal.GetLastWin32Error() == ERROR_INVALID_HANDLE)
            {
                _MPUSBClose(myOutPipe);
                _MPUSBClose(myInPipe);
                myInPipe = myOutPipe = INVALID_HANDLE_VALUE;
                message = "Error invalid handle, Function CheckInvalidHandle";
                ready = false;
            }
            else
            {
                message = "Error Code: " + Marshal.GetLastWin32Error();
                ready = false;
            }
        }

        public int GetDllVersion()
        {
            return(_MPUSBGetDLLVersion());
        }

        public UInt32 GetDeviceCount()
        {
            return (_MPUSBGetDeviceCount(vid_pid));
        }

        public void OpenUsb(string code)
        {
            // Handles of an earlier open are closed and reset first so that their values never pass
            // the open check in Send or SendReceivePacket.
            CloseUsb();
            myInPipe = myOutPipe = INVALID_HANDLE_VALUE;
            UInt32 DevCount = _MPUSBGetDeviceCount(vid_pid);

            if (DevCount == 0)
            {
                message = "ERROR: LCD USB Lorrerix 16x2 Not connected!";
                ready = false;
            }
            else if (DevCount == 1)
            {
                // With a single device the code argument is never checked, and instance 0 is
                // opened.
                myOutPipe = _MPUSBOpen(0, vid_pid, out_pipe, MP_WRITE, 0);
                myInPipe = _MPUSBOpen(0, vid_pid, in_pipe, MP_READ, 0);

                if ((myOutPipe == INVALID_HANDLE_VALUE) || (myInPipe == INVALID_HANDLE_VALUE))
                {
                    // CloseUsb releases whichever of the two opens did succeed before the error is
                    // recorded.
                    CloseUsb();
                    message = "Error conecting with LCD 16x2: Failed to open data pipes, Function OpenUsb";
                    ready = false;
                }
                else
                {
                    ready = true;
                    message = "Connected with Lorrerix USB 15I16O card";
                }
            }
            else
            {
                // With several devices, each instance is opened in turn and sent a 40-byte request
                // whose first byte is 0x79, with 8 bytes expected back.
                byte[] sendbuf = new byte[40];
                byte[] rcvbuf = new byte[8];
                this.ready = false;
                for (UInt32 i = 0; i < DevCount; i++)
                {
                    myInPipe = myOutPipe = INVALID_HANDLE_VALUE;
                    myOutPipe = _MPUSBOpen(i, vid_pid, out_pipe, MP_WRITE, 0);
                    myInPipe = _MPUSBOpen(i, vid_pid, in_pipe, MP_READ, 0);

                    if ((myOutPipe == INVALID_HANDLE_VALUE) || (myInPipe == INVALID_HANDLE_VALUE))
                    {
                        CloseUsb();
                        myInPipe = myOutPipe = INVALID_HANDLE_VALUE;
                    }
                    else
                    {
                        sendbuf[0] = 0x79;
                        UInt32 ReceiveLength = 8;
                        if (SendReceivePacket(sendbuf, 40, rcvbuf, ref ReceiveLength, 1000, 1000) == MPUSB_SUCCESS)
                        {
                            String serial = "";
                            // The serial is the first 7 received bytes read as characters, so a
                            // code of any other length never matches. On a match both handles stay
                            // open and the method returns at once.
                            for (int j = 0; j < 7; j++)
                            {
                                serial = serial + Convert.ToChar(rcvbuf[j]);
                            }
                            if (code == serial)
                            {
                                this.ready = true;
                                this.message = "Connected with Lorrerix LCD USB 16x2, serial : " + code;
                                return;
                            }
                            else
                            {
                                // When the serial does not match, this device's handles are
                                // released and the loop moves on. If no device matches, ready
                                // stays false and message keeps whatever was last written.
                                _MPUSBClose(myOutPipe);
                                _MPUSBClose(myInPipe);
                                myInPipe = myOutPipe = INVALID_HANDLE_VALUE;
                            }
                        }
                        else
                        {
                            // A failed exchange only records the device index. The loop still
                            // tries the remaining devices, and a later match overwrites this
                            // message.
                            CloseUsb();
                            this.ready = false;
                            this.message = "Error receiving serial number of device " + i;
                        }
                    }
                }
            }
        }

        public void CloseUsb()
        {
            _MPUSBClose(myOutPipe);
            _MPUSBClose(myInPipe);

            myOutPipe = myInPipe = INVALID_HANDLE_VALUE;
            this.ready = false;
        }

        /// <summary>
        /// Writes lenght bytes and returns 1 if the native write reports success. Any other
        /// outcome, including a closed handle, clears ready and returns 2, so callers compare the
        /// result against 1.
        /// </summary>
        public int Send (byte[] value, uint lenght, uint delay) {
            UInt32 TransmittedLength = 0;

            if ((myOutPipe != INVALID_HANDLE_VALUE) && (myInPipe != INVALID_HANDLE_VALUE))
            {
                if (_MPUSBWrite(myOutPipe, value, lenght, out TransmittedLength, delay) > 0)
                {
                    return (MPUSB_SUCCESS);
                }
            }
            this.ready = false;
            return (2);
        }
    }
}
