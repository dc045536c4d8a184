/*
 * Checks the two plug-in controls on their own and then inside a runtime screen. Each control's
 * property list is copied onto a fresh instance and must compare equal. Then what it draws is
 * checked against that list. The runtime test builds a screen list from those same property lists,
 * and the loaded controls must give the values back at fixed indices.
 */
extern alias HMITestAsm;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using HMITestAsm::HMI_System;
using InterCode;
using Lorrerix.IHMIControl;
using Xunit;

/// <summary>
/// The plug-in controls HMIDDisplay.dll and TankHMI.dll: their property lists, what they show,
/// and a runtime screen that loads them by name.
/// </summary>
public class PluginControlTests
{
    /// <summary>
    /// Renders the control into a bitmap of its own size, so pixels can be counted without showing
    /// a form.
    /// </summary>
    private static Bitmap Draw(Control c)
    {
        Bitmap bmp = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
        return bmp;
    }

    /// <summary>
    /// Compares by ARGB value rather than by Color, so a named colour and a drawn pixel of the same
    /// shade count as equal.
    /// </summary>
    private static int LitPixels(Bitmap bmp, Color color)
    {
        int n = 0;
        for (int x = 0; x < bmp.Width; x++)
            for (int y = 0; y < bmp.Height; y++)
                if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                    n++;
        return n;
    }

    [Fact]
    public void DigitalDisplayPropertiesRoundTripAndDrawTheDigits()
    {
        using (HMIDDisplay.HMIDDisplay source = new HMIDDisplay.HMIDDisplay())
        using (HMIDDisplay.HMIDDisplay copy = new HMIDDisplay.HMIDDisplay())
        {
            source.DigitColor = Color.Red;
            source.DigitText = "1";
            source.Location = new Point(5, 6);
            source.Size = new Size(60, 80);
            // Round trip: the property list read from one instance, applied to another, must
            // produce an identical list.
            copy.SetControlProperties(source.GetControlProperties());
            Assert.Equal(source.GetControlProperties(), copy.GetControlProperties());

            int one = LitPixels(Draw(copy), Color.Red);
            copy.DigitText = "8";
            int eight = LitPixels(Draw(copy), Color.Red);
            Assert.True(one > 0);
            // A drawn "8" must light more than twice as many red pixels as a "1"; with 10 red
            // pixels for "1", "8" needs at least 21.
            Assert.True(eight > 2 * one);
        }
    }

    [Fact]
    public void TankPropertiesRoundTripAndShowShapeColourAndCaption()
    {
        using (TankHMI.TankHMI source = new TankHMI.TankHMI())
        using (TankHMI.TankHMI copy = new TankHMI.TankHMI())
        {
            source.TankTyp = TankHMI.TankHMI.TankType.Tank1;
            // Choosing the Tank1 shape resizes the control to 85 by 214.
            Assert.Equal(new Size(85, 214), source.Size);
            source.TankCol = TankHMI.TankHMI.TankColor.Red;
            source.Text = "Tank A";
            source.TextSize = 12f;
            source.Value = true;
            copy.SetControlProperties(source.GetControlProperties());
            Assert.Equal(source.GetControlProperties(), copy.GetControlProperties());

            // Pixel (1,1) of the background image carries the tank colour, and it changes when
            // TankCol changes, so the image is redrawn on a colour change.
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)copy.BackgroundImage).GetPixel(1, 1).ToArgb());
            copy.TankCol = TankHMI.TankHMI.TankColor.Yellow;
            Assert.Equal(Color.Yellow.ToArgb(), ((Bitmap)copy.BackgroundImage).GetPixel(1, 1).ToArgb());
            // The caption is shown by the child control named label1.
            Assert.Equal("Tank A", copy.Controls["label1"].Text);
        }
    }

    [Fact]
    public void RuntimeScreenLoadsBothControlsByName()
    {
        List<HMICtr> screen = new List<HMICtr>();
        // The first entry describes the screen itself (type HMIScrStruct) and supplies the font
        // and opacity the page uses.
        HMICtr form = new HMICtr("Plant");
        form.type = "HMIScrStruct";
        form.fontName = "Arial";
        form.fontSize = 8;
        form.opacity = 1;
        screen.Add(form);
        HMIDDisplay.HMIDDisplay display = new HMIDDisplay.HMIDDisplay();
        display.DigitText = "42";
        TankHMI.TankHMI tank = new TankHMI.TankHMI();
        tank.Text = "Tank B";
        screen.Add(External("display1", "HMIDDisplay", display.GetControlProperties()));
        screen.Add(External("tank1", "TankHMI", tank.GetControlProperties()));

        using (HMI_Test test = new HMI_Test())
        {
            Assert.True(test.InitMHIPage(screen, null, null));
            // Index 1 of the display's property list holds the digit text, and index 3 of the
            // tank's holds its caption.
            Assert.Equal("42", ((IHMIControl)test.Controls["display1"]).GetControlProperties()[1]);
            Assert.Equal("Tank B", ((IHMIControl)test.Controls["tank1"]).GetControlProperties()[3]);
        }
    }

    /// <summary>
    /// Describes a plug-in control for the runtime screen: type and fontName both "ScriptVariable",
    /// variable naming the assembly, and listaProp carrying the property list to apply.
    /// </summary>
    private static HMICtr External(string name, string assembly, ArrayList props)
    {
        HMICtr c = new HMICtr(name);
        c.type = "ScriptVariable";
        c.fontName = "ScriptVariable";
        c.variable = assembly;
        c.listaProp = props;
        return c;
    }
}
