/*
 * Drives a USB character display through a LorrerixUSB instance. InitializeLCD opens the device
 * and clears the screen. The text, cursor and clear methods each fill a 36-byte buffer with its
 * own leading byte and send it, and Finish clears and closes. Every send is skipped while the
 * transport's ready flag is false. Errors are stored as text instead of thrown, and LCDStatus
 * joins the transport's message with this class's own.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace LCD_USB_Lorrerix_16x2
{
    public class LCD_USB_Lorrerix_16x2
    {
        private LorrerixUSB lorrerixUSB;
        /// <summary>
        /// Holds this class's last error. It is set only on failure and reset to empty only by
        /// InitializeLCD.
        /// </summary>
        private string message = "";

        public LCD_USB_Lorrerix_16x2()
        {
            lorrerixUSB = new LorrerixUSB();
        }

        public System.Collections.Generic.Dictionary<string, string> Help()
        {
            System.Collections.Generic.Dictionary<string, string> methods = new System.Collections.Generic.Dictionary<string, string>();
            methods.Add("ClearLCD", "Clears the LCD Screen");
            methods.Add("InitializeLCD", "Initializes the LCD Screen");
            methods.Add("LCDStatus", "Returns the LCD Status");
            methods.Add("SetCursorPos", "Set the x and y position of the cursor on the screen");
            methods.Add("SetText", "Text to show on LCD screen");
            return methods;
        }

        /// <summary>
        /// Any exception from clearing or closing is swallowed, so this method never throws.
        /// </summary>
        public void Finish()
        {
            try
            {
                ClearLCD();
                Thread.Sleep(150);
                lorrerixUSB.CloseUsb();
            }
            catch { }
        }

        public void InitializeLCD(string code)
        {
            message = "";
            lorrerixUSB.OpenUsb(code);
            Thread.Sleep(150);
            ClearLCD();
        }

        /// <summary>
        /// x and y must each lie in 1..16; outside that range only the message is set and nothing
        /// is sent. In the packet, byte 1 holds x and byte 2 holds y.
        /// </summary>
        public void SetCursorPos(int x, int y)
        {
            byte[] sendbuf = new byte[36];
            if (x < 1 || x > 16 || y < 1 || y > 16)
            {
                this.message = "Cursor Coordinates Not OK!";
            }
            else
            {
                sendbuf[1] = Convert.ToByte(x);
                sendbuf[2] = Convert.ToByte(y);
                if (lorrerixUSB.ready)
                {
                    sendbuf[0] = 0x81;
                    sendbuf[1] = Convert.ToByte(x);
                    sendbuf[2] = Convert.ToByte(y);
                    if (lorrerixUSB.Send(sendbuf, 36, 1000) != 1) this.message = "USB Transmission Error!";
                }
            }
        }

        /// <summary>
        /// Only the first 16 characters are sent, one byte each from byte 2 onward, with the count
        /// in byte 1; "Hello" gives byte 1 = 5 and fills bytes 2 to 6. A character above 255 makes
        /// Convert.ToByte throw.
        /// </summary>
        public void SetText(string text)
        {
            byte[] sendbuf = new byte[36];
            int n = text.Length;
            if (n > 16) n = 16;
            for (int i = 0; i < n; i++)
            {
                sendbuf[i + 2] = (Convert.ToByte(text[i]));
            }
            if (lorrerixUSB.ready)
            {
                sendbuf[0] = 0x80;
                sendbuf[1] = Convert.ToByte(n);
                if (lorrerixUSB.Send(sendbuf, 36, 1000) != 1) this.message = "USB Transmission Error!";
            }
        }

        public void ClearLCD ()
        {
            byte[] sendbuf = new byte[36];
            if (lorrerixUSB.ready)
            {
                sendbuf[0] = 0x82;
                if (lorrerixUSB.Send(sendbuf, 36, 1000) != 1) this.message = "USB Transmission Error!";
            }
        }

        public string LCDStatus()
        {
            return lorrerixUSB.message + ". " + message;
        }
    }
}
