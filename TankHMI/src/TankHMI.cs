/*
 * A WinForms user control that shows a tank picture as its stretched background and a centred text
 * label on top. The picture comes from one of five image lists, picked by TankTyp, and from the
 * slot in that list picked by TankCol. Setting Value, TankTyp or TankCol calls SetTankImage, and
 * so does the Load event. The TankTyp setter also resizes the control before the image is chosen.
 * GetControlProperties and SetControlProperties pass settings as an untyped ArrayList, and the two
 * methods must agree on its index order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lorrerix.IHMIControl;

namespace TankHMI
{
    public partial class TankHMI : UserControl, IHMIControl
    {
        /// <summary>
        /// Only NameId reads or writes this field, and it starts as an empty string.
        /// </summary>
        string nameId = "";
       
        public TankHMI()
        {
            // The fields tankTyp and tankCol get their defaults, Tank2 and Gray, without going
            // through their setters. A new control therefore keeps the designer size of 131 by 88
            // until TankTyp is assigned, and it shows no image until Load or a setter runs.
            InitializeComponent();

        }

        #region IHMIControl Members

        public System.Drawing.Icon ControlIcon
        {
            get { return Properties.Resources.Generic_HMI_Control; }
        }

        public System.Collections.ArrayList GetControlProperties()
        {
            // The fixed index order is 0 Value, 1 Location, 2 Size, 3 Text, 4 TextColor, 5
            // TankTyp, 6 TextSize and 7 TankCol. Value types are boxed when they are added.
            System.Collections.ArrayList lista = new System.Collections.ArrayList();
            lista.Add(Value);
            lista.Add(Location);
            lista.Add(Size);
            lista.Add(Text);
            lista.Add(TextColor);
            lista.Add(TankTyp);
            lista.Add(TextSize);
            lista.Add(TankCol);

            return lista;
        }
        [Description("The variable name used to refer this component in HMI source code")]
        [Bindable(true)]
        public string NameId
        {
            get { return nameId; }
            set { nameId = value; }
        }
        
        public void SetControlProperties(System.Collections.ArrayList lista)
        {
            // TankTyp is applied first because its setter overwrites Size, so the Size stored at
            // index 2 is the one that lasts. For example, a list with Tank1 and a size of 300 by
            // 100 ends at 300 by 100, not at 85 by 214. A list shorter than eight items throws
            // ArgumentOutOfRangeException.
            TankTyp = (TankType)lista[5];
            Value = (bool)lista[0];
            Location = (System.Drawing.Point)lista[1];
            Size = (System.Drawing.Size)lista[2];
            Text = (string)lista[3];
            TextColor = (Color)lista[4];
            // Unboxing needs the exact type, so index 6 must hold a boxed float. A boxed double
            // throws InvalidCastException and leaves TextSize and TankCol unset.
            TextSize = (float)lista[6];
            TankCol = (TankColor)lista[7];
        }
        #endregion

        bool val = false;

        [Category("PelvaLin")]
        public bool Value
        {
            get
            {
                return val;
            }
            set
            {
                // SetTankImage reads only TankTyp and TankCol, so changing Value reselects the
                // same picture and does not change what is shown.
                val = value;
                SetTankImage();
            }
        }

        public enum TankType
        {
            Tank1,
            Tank2,
            Tank3,
            Tank4,
            Tank5
        }

        TankType tankTyp = TankType.Tank2;

        [Description("TankType")]
        [Category("PelvaLin")]
        public TankType TankTyp
        {
            get
            {
                return tankTyp;
            }
            set
            {
                tankTyp = value;
                // Each tank type sets a fixed control size. A TankType value outside the five
                // members matches no branch, so the size stays as it was and SetTankImage leaves
                // the image as it was.
                if (value == TankType.Tank1)
                    this.Size = new System.Drawing.Size(85, 214);
                else if (value == TankType.Tank2)
                    this.Size = new System.Drawing.Size(214, 121);
                else if (value == TankType.Tank3)
                    this.Size = new System.Drawing.Size(206, 214);
                else if (value == TankType.Tank4)
                    this.Size = new System.Drawing.Size(103, 214);
                else if (value == TankType.Tank5)
                    this.Size = new System.Drawing.Size(182, 214);
                SetTankImage();
            }
        }

        public enum TankColor
        {
            Blue,
            Gray,
            Green,
            Red,
            Yellow
        }

        TankColor tankCol = TankColor.Gray;
        [Category("PelvaLin")]
        [Description("TankColor")]
        public TankHMI.TankColor TankCol
        {
            get { return tankCol; }
            set
            {
                tankCol = value;
                SetTankImage();
            }
        }

        /// <summary>
        /// Location and Size are redeclared only to list them under the PelvaLin category, and they
        /// pass straight through to the base control.
        /// </summary>
        [Category("PelvaLin")]
        public Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }
        [Category("PelvaLin")]
        public Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;

            }
        }
        [Category("PelvaLin")]
        public string Text
        {
            get
            {
                return label1.Text;
            }
            set
            {
                // label1 fills the whole control and centres its text, so this text always sits
                // over the middle of the tank picture.
                label1.Text = value;
            }
        }
        [Category("PelvaLin")]
        public Color TextColor
        {
            get
            {
                return label1.ForeColor;
            }
            set
            {
                label1.ForeColor = value;
            }
        }

        [Category("PelvaLin")]
        public float TextSize
        {
            get
            {
                return label1.Font.Size;
            }
            set
            {
                try
                {
                    // The new Font keeps only the family name and uses regular style in points. A
                    // size of zero, a negative size or NaN makes the Font constructor throw
                    // ArgumentException, and the empty catch keeps the previous font. For example,
                    // setting TextSize to 0 leaves the old size in place.
                    label1.Font = new Font(label1.Font.FontFamily.Name, value);
                }
                catch { }
            }
        }

        private void TankHMI_Load(object sender, EventArgs e)
        {
            // This call shows the default picture even if no setter has run. For the defaults
            // Tank2 and Gray, that is imageList2 slot 1.
            SetTankImage();
        }

        private void SetTankImage()
        {
            // Each image taken from a list is a new copy, so the one it replaces is disposed.
            Image oldImage = this.BackgroundImage;

            // In every list, slots 0 to 4 follow the TankColor order Blue, Gray, Green, Red,
            // Yellow. The designer key names hold that same order, so the index and the enum must
            // change together.
            if (TankTyp == TankType.Tank1)
            {
                switch (TankCol)
                {
                    case TankColor.Blue:
                        this.BackgroundImage = this.imageList1.Images[0];
                        break;
                    case TankColor.Gray:
                        this.BackgroundImage = this.imageList1.Images[1];
                        break;
                    case TankColor.Green:
                        this.BackgroundImage = this.imageList1.Images[2];
                        break;
                    case TankColor.Red:
                        this.BackgroundImage = this.imageList1.Images[3];
                        break;
                    case TankColor.Yellow:
                        this.BackgroundImage = this.imageList1.Images[4];
                        break;
                    // A TankColor value outside the five members leaves BackgroundImage as it was.
                    default:
                        break;
                }
            }
            else if (TankTyp == TankType.Tank2)
            {
                switch (TankCol)
                {
                    case TankColor.Blue:

                        this.BackgroundImage = this.imageList2.Images[0];
                        break;
                    case TankColor.Gray:
                        this.BackgroundImage = this.imageList2.Images[1];
                        break;
                    case TankColor.Green:
                        this.BackgroundImage = this.imageList2.Images[2];
                        break;
                    case TankColor.Red:

                        this.BackgroundImage = this.imageList2.Images[3];
                        break;
                    case TankColor.Yellow:
                        this.BackgroundImage = this.imageList2.Images[4];
                        break;
                    default:
                        break;
                }
            }
            else if (TankTyp == TankType.Tank3)
            {
                switch (TankCol)
                {
                    case TankColor.Blue:
                        this.BackgroundImage = this.imageList3.Images[0];
                        break;
                    case TankColor.Gray:
                        this.BackgroundImage = this.imageList3.Images[1];
                        break;
                    case TankColor.Green:
                        this.BackgroundImage = this.imageList3.Images[2];
                        break;
                    case TankColor.Red:
                        this.BackgroundImage = this.imageList3.Images[3];
                        break;
                    case TankColor.Yellow:
                        this.BackgroundImage = this.imageList3.Images[4];
                        break;
                    default:
                        break;
                }
            }
            else if (TankTyp == TankType.Tank4)
            {
                switch (TankCol)
                {
                    case TankColor.Blue:

                        this.BackgroundImage = this.imageList4.Images[0];
                        break;
                    case TankColor.Gray:
                        this.BackgroundImage = this.imageList4.Images[1];
                        break;
                    case TankColor.Green:
                        this.BackgroundImage = this.imageList4.Images[2];
                        break;
                    case TankColor.Red:

                        this.BackgroundImage = this.imageList4.Images[3];
                        break;
                    case TankColor.Yellow:
                        this.BackgroundImage = this.imageList4.Images[4];
                        break;
                    default:
                        break;
                }
            }
            else if (TankTyp == TankType.Tank5)
            {
                switch (TankCol)
                {
                    case TankColor.Blue:

                        this.BackgroundImage = this.imageList5.Images[0];
                        break;
                    case TankColor.Gray:
                        this.BackgroundImage = this.imageList5.Images[1];
                        break;
                    case TankColor.Green:
                        this.BackgroundImage = this.imageList5.Images[2];
                        break;
                    case TankColor.Red:

                        this.BackgroundImage = this.imageList5.Images[3];
                        break;
                    case TankColor.Yellow:
                        this.BackgroundImage = this.imageList5.Images[4];
                        break;
                    default:
                        break;
                }
            }
            // The comparison matters when no branch assigned a new image, as with an unknown type
            // or colour. In that case oldImage is still the displayed image and must not be
            // disposed.
            if (oldImage != null && oldImage != this.BackgroundImage)
                oldImage.Dispose();
        }
    }
}
