/*
 * A dockable window that works as a design surface: each control added to it is paired with a
 * wrapper object chosen by the control's runtime type. The wrapper is stored in the control's Tag
 * and announced through AddControlEvent. Change events from every wrapper funnel through
 * OnChangeControlEvent to ChangeControlEvent subscribers. Moving or resizing a tagged control
 * selects it, or its wrapper, in the PropertyGrid passed to LoadProp. Per-type counters supply
 * numbered default texts and are set back to 1 by Reset. While Loading is true, added controls get
 * only the move and resize hooks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using DigDisplay;
using Lorrerix.IHMIControl;
using Lorrerix.Libraries.Forms.Docking;
using AGaugeApp;
using Shapes;
using GraphComponents;
using PelvaLin.HMI.Controls;
namespace PelvaLin.HMI
{
    /// <summary>
    /// All wrapping starts from the ControlAdded subscription made in InitializeComponent, which
    /// the constructor calls before the counters are set.
    /// </summary>
    public class HMI : DockableWindow
    {
        public delegate void ChangeControlHandler(string p);
        public delegate void AddControlHandler(CommonCtr p);
        /// <summary>
        /// Property grid that Control_SizeChanged and Control_LocationChanged write to without a
        /// null check, so LoadProp must be called before any tagged child control moves or resizes.
        /// </summary>
        private PropertyGrid prop;
        public event ChangeControlHandler ChangeControlEvent;
        public event AddControlHandler AddControlEvent;
        /// <summary>
        /// Each counter starts at 1 and gives the number for the next default Text of its type; for
        /// example the first ListBox wrapper gets "ListBox1" and listBoxCounter becomes 2.
        /// </summary>
        public int dataGridCounter,hScrollBarCounter,vScrollBarCounter,listBoxCounter,pictureBoxCounter,progressBarCounter,tab,trackBarCounter,barGraphCounter;
        /// <summary>
        /// When true, WrapAddedControl returns after hooking LocationChanged and SizeChanged, so
        /// the control gets no wrapper, no Tag, no AddControlEvent and no counter increment.
        /// </summary>
        public bool Loading;
        private IContainer components;
        public HMI()
        {
            InitializeComponent();
            this.dataGridCounter = 1;
            this.hScrollBarCounter = 1;
            this.vScrollBarCounter = 1;
            this.listBoxCounter = 1;
            this.pictureBoxCounter = 1;
            this.progressBarCounter = 1;
            this.tab = 1;
            this.trackBarCounter = 1;
            this.barGraphCounter = 1;
        }
        public void LoadProp(PropertyGrid p)
        {
            prop =p;
        }
        /// <summary>
        /// The null check covers the case of no subscribers, where the event's delegate is null.
        /// </summary>
        public void OnChangeControlEvent(string ev)
        {
          if(ChangeControlEvent!=null)
          ChangeControlEvent(ev);
        }
        /// <summary>
        /// Raised once per wrapped control, after the wrapper has been stored in the control's Tag
        /// and subscribed to.
        /// </summary>
        public void OnAddControlEvent(CommonCtr ctr)
        {
          if(AddControlEvent!=null)
          AddControlEvent(ctr);
        }
        /// <summary>
        /// ControlAdded handler. It only forwards to WrapAddedControl.
        /// </summary>
        void HMI_ControlAdded(object sender, ControlEventArgs e)
        {
          WrapAddedControl(sender, e);
       }
       /// <summary>
       /// The branches are tested in order and the first match wins, so a control that implements
       /// IHMIControl always gets an ExterCtr even if it also derives from a built-in type below. A
       /// control that matches no branch gets no wrapper or Tag, but still gets the move and resize
       /// hooks at the end. Most branches follow the same steps: name the wrapper, copy the
       /// properties, set its Text, store it in Tag, subscribe to its change event, then announce
       /// it.
       /// </summary>
       private void WrapAddedControl(object sender, ControlEventArgs e)
        {
            // Skipping the wrapping here also keeps the control's Name and Tag and the counters
            // exactly as they are.
            if(Loading)
            {
             e.Control.LocationChanged+=new EventHandler(Control_LocationChanged);
             e.Control.SizeChanged+=new EventHandler(Control_SizeChanged);
             return;  
            }
            if(e.Control is IHMIControl)
            {
             Type controlType = e.Control.GetType();
             // Library name is the file name of the control's assembly without its extension; for
             // example an assembly file "Meters.dll" gives "Meters".
             string myLib = Path.GetFileNameWithoutExtension(controlType.Assembly.CodeBase);             
             ExterCtr xrCtr = new ExterCtr();
             // Name is replaced with a unique id built from the product name before
             // CreateProperties runs, so the wrapper, its Id and NameId all see the new name.
             e.Control.Name = GetProdId(e.Control.ProductName);
             xrCtr.CreateProperties(e.Control) ;
             xrCtr.Lib = myLib;
             xrCtr.Id = e.Control.Name;
             xrCtr.SetName(e.Control.Name);
             e.Control.Tag = xrCtr;
             OnAddControlEvent(xrCtr);
             IHMIControl ihmictr = (IHMIControl)e.Control;
             // Storing the same id on the control keeps the control and its ExterCtr wrapper
             // matched by name.
             ihmictr.NameId = e.Control.Name;
            }
            else if(e.Control is Button)
            {
             ButtonCtr bt = new ButtonCtr();
             bt.SetName(e.Control.Name);
             bt.CreateProperties(e.Control);
             bt.Text = e.Control.Text;
             e.Control.Tag = bt;
             bt.ChangeEvent+=new ButtonCtr.ButtonChangeHandler(BT_ChangeEvent);
             OnAddControlEvent(bt);
            }
            else if(e.Control is CheckBox)
            {
             CheckBoxCtr ch = new CheckBoxCtr();
             ch.SetName(e.Control.Name);
             ch.CreateProperties(e.Control);
             ch.Text = e.Control.Text;
             e.Control.Tag = ch;
             ch.ChangeEvent +=new CheckBoxCtr.CheckChangedHandler(Ch_ChangeEvent);
             OnAddControlEvent(ch);
            }
            else if(e.Control is ComboBox)
            {
             ComboBoxCtr cm = new ComboBoxCtr();
             cm.SetName(e.Control.Name);
             cm.CreateProperties(e.Control) ;
             cm.Text = e.Control.Text;
             e.Control.Tag = cm;
             cm.ChangeEvent+=new ComboBoxCtr.ComboBoxChangeHandler(Cm_ChangeEvent);
             OnAddControlEvent(cm);
            }
            else if(e.Control is DataGridView)
            {
             DataCtr da = new DataCtr();
             da.SetName(e.Control.Name);
             da.CreateProperties(e.Control);
             // Unlike Button or Label, the DataGridView wrapper's Text comes from the counter
             // rather than from the control's own Text.
             da.Text = "DataGridView"+ dataGridCounter.ToString();   
             e.Control.Tag = da;
             da.ChangeEvent+=new DataCtr.DataChangeHandler(Da_ChangeEvent);
             OnAddControlEvent(da);
             dataGridCounter++;
            }
            else if(e.Control is HScrollBar)
            {
             HscrollCtr hs = new HscrollCtr();
             hs.SetName(e.Control.Name);
             hs.CreateProperties(e.Control);
             hs.Text = "HScrollBar"+ hScrollBarCounter.ToString();
             hScrollBarCounter++;
             e.Control.Tag = hs;
             hs.ChangeEvent +=new HscrollCtr.ChangeDelegator(Hs_ChangeEvent);
             OnAddControlEvent(hs);
            }
            else if(e.Control is Label)
            {
             LabelCtr lab = new LabelCtr();
             lab.SetName(e.Control.Name);
             lab.CreateProperties(e.Control);
             lab.Text = e.Control.Text;
             e.Control.Tag = lab;
             lab.ChangeEvent+=new LabelCtr.ChangeDelegator(Lab_ChangeEvent);
             OnAddControlEvent(lab);
            }
            else if(e.Control is ListBox)
            {
             ListBoxCtr li = new ListBoxCtr();
             li.SetName(e.Control.Name);
             li.CreateProperties(e.Control);
             li.Text = "ListBox"+ listBoxCounter.ToString();
             listBoxCounter++;
             e.Control.Tag = li;
             li.ChangeEvent +=new ListBoxCtr.ChangeDelegator(Li_ChangeEvent);
             OnAddControlEvent(li);
            }
            else if(e.Control is PictureBox)
            {
             PictureBoxCtr pictur = new PictureBoxCtr();
             pictur.SetName(e.Control.Name);
             pictur.CreateProperties(e.Control);
             pictur.Text = "PictureBox"+pictureBoxCounter.ToString();
             pictureBoxCounter++;
             e.Control.Tag=pictur;
             pictur.ChangeEvent+=new PictureBoxCtr.ChangeDelegator(Pictur_ChangeEvent);
             OnAddControlEvent(pictur);
            }
            else if(e.Control is ProgressBar)
            {
             ProgressBarCtr prog = new ProgressBarCtr();
             prog.SetName(e.Control.Name);
             prog.CreateProperties(e.Control);
             prog.Text = "ProgressBar"+progressBarCounter.ToString();
             progressBarCounter++;
             e.Control.Tag = prog;
             prog.ChangeEvent +=new ProgressBarCtr.ChangeDelegator(Prog_ChangeEvent);
             OnAddControlEvent(prog);
            }
            else if(e.Control is RadioButton)
            {
             RadioButtonCtr ra = new RadioButtonCtr();
             ra.SetName(e.Control.Name);
             ra.CreateProperties(e.Control);
             ra.Text = e.Control.Text;
             e.Control.Tag = ra;
             ra.ChangeEvent +=new RadioButtonCtr.ChangeDelegator(Ra_ChangeEvent);
             OnAddControlEvent(ra);
            }
            else if(e.Control is RichTextBox)
            {
             RichTextBoxCtr rt = new RichTextBoxCtr();
             rt.SetName(e.Control.Name);
             rt.CreateProperties(e.Control);
             rt.Text = e.Control.Text;
             e.Control.Tag = rt;
             rt.ChangeEvent+=new RichTextBoxCtr.ChangeDelegator(Rt_ChangeEvent);
             OnAddControlEvent(rt);
            }
            else if(e.Control is TextBox)
            {
             TextBoxCtr tx = new TextBoxCtr();
             tx.SetName(e.Control.Name);
             tx.CreateProperties(e.Control);
             tx.Text = e.Control.Text;
             e.Control.Tag=tx;
             tx.ChangeEvent+=new TextBoxCtr.ChangeDelegator(Tx_ChangeEvent);
             OnAddControlEvent(tx);
            }
            else if(e.Control is TrackBar)
            {
             TrackBarCtr tr = new TrackBarCtr();
             tr.SetName(e.Control.Name);
             tr.CreateProperties(e.Control);
             tr.Text = "TrackBar"+ trackBarCounter.ToString();
             trackBarCounter++;
             e.Control.Tag = tr;
             tr.ChangeEvent +=new TrackBarCtr.ChangeDelegator(Tr_ChangeEvent);
             OnAddControlEvent(tr);
            }
            else if(e.Control is VScrollBar)
            {
             VscrollCtr vs = new VscrollCtr();
             vs.SetName(e.Control.Name);
             vs.CreateProperties(e.Control);
             vs.Text = "VScrollBar"+ vScrollBarCounter.ToString();
             vScrollBarCounter++;
             e.Control.Tag = vs;
             vs.ChangeEvent+=new VscrollCtr.ScrollChangeHandler(Vs_ChangeEvent);
             OnAddControlEvent(vs);
            }
            else if(e.Control is System.Windows.Forms.DataVisualization.Charting.Chart)
            {
             GraphCtr gr = new GraphCtr();
             gr.SetName(e.Control.Name);
             gr.CreateProperties(e.Control);
             gr.Text = e.Control.Text;
             e.Control.Tag = gr;
             gr.ChangeEvent += new GraphCtr.ChangeDelegator(Gr_ChangeEvent);
             OnAddControlEvent(gr);
             
            }
            else if(e.Control is GraphLed.GraphLed)
            {
             LedCtr led = new LedCtr();
             led.SetName(e.Control.Name);
             led.CreateProperties(e.Control);
             e.Control.Tag = led;
             led.ChangeEvent +=new LedCtr.ChangeDelegator(Led_ChangeEvent);
             OnAddControlEvent(led);
            }
            else if(e.Control is ToggleButton.ToggleButton)
            {
             ToggleButtonCtr tg = new ToggleButtonCtr();
             tg.SetName(e.Control.Name);
             tg.CreateProperties(e.Control);
             e.Control.Tag = tg;
             tg.ChangeEvent +=new ToggleButtonCtr.ChangeDelegator(Tg_ChangeEvent);
             OnAddControlEvent(tg);
            }
            else if(e.Control is BarGraph)
            {
             BarGraphCtr bag = new BarGraphCtr();
             // Only the wrapper's name gets the counter suffix; e.Control.Name is left unchanged.
             // For example a control named "barGraph" gives the wrapper "barGraph1" when
             // barGraphCounter is 1.
             bag.SetName(e.Control.Name+barGraphCounter.ToString());
             barGraphCounter++;
             bag.CreateProperties(e.Control);
             e.Control.Tag =bag;
             bag.ChangeEvent +=new BarGraphCtr.BarGraphChangeHandler(Bag_ChangeEvent);
             OnAddControlEvent(bag);
            }
            else if(e.Control is DigitalDisplay)
            {
             DDisplayCtr dis = new DDisplayCtr();
             dis.SetName(e.Control.Name);
             dis.CreateProperties(e.Control);
             e.Control.Tag = dis;
             dis.ChangeEvent +=new DDisplayCtr.DisplayChangeHandler(Dis_ChangeEvent);
             OnAddControlEvent(dis);
            }
            else if(e.Control is AGauge)
            {
             GaugeCtr gau = new GaugeCtr();
             gau.SetName(e.Control.Name);
             gau.CreateProperties(e.Control);
             e.Control.Tag = gau;
             gau.ChangeEvent +=new GaugeCtr.ChangeDelegator( Gau_ChangeEvent);
             OnAddControlEvent(gau);
            }
            else if(e.Control is ShapeControl)
            {
             ShapeCtr shape = new ShapeCtr();
             shape.SetName(e.Control.Name);
             shape.CreateProperties(e.Control);
             // The control's Text is forced to "Shape" before it is copied into the wrapper, so
             // these two steps must stay in this order.
             e.Control.Text = "Shape";
             e.Control.Tag=shape;
             shape.Text = e.Control.Text;
             shape.ChangeEvent+=new ShapeCtr.ChangeDelegator(Shape_ChangeEvent);
             OnAddControlEvent(shape);
            }

            // Reached for every control added while not loading, wrapped or not, so each one
            // updates the property grid when moved or resized.
            e.Control.LocationChanged+=new EventHandler(Control_LocationChanged);
            e.Control.SizeChanged+=new EventHandler(Control_SizeChanged);
        }
        /// <summary>
        /// Collects the names of all child controls with the same ProductName, then returns the
        /// first of productName plus 1 to 1000 that is not taken. For example, with "Gauge1" and
        /// "Gauge3" present the result is "Gauge2". When called from WrapAddedControl, the new
        /// control is already in Controls, so its current name is in the list. If all 1000 names
        /// are taken, the result is productName followed by "Error".
        /// </summary>
        private string GetProdId(string productName)
        {
            List<string> li = new List<string>();
            foreach(Control control in this.Controls)
            {
              if(control.ProductName==productName)
              li.Add(control.Name);
            }
            for(int j=1;j<1001;j++)
            {
              if(!li.Contains(productName+j.ToString()))
              return productName+j.ToString();
            }
            return productName+"Error";
        }
        /// <summary>
        /// This and each handler below pass the wrapper's string unchanged to ChangeControlEvent,
        /// so subscribers cannot tell from the call which handler fired.
        /// </summary>
        private void Shape_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Gau_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Dis_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Bag_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Tg_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Led_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Gr_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Tr_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void Tx_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Rt_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Ra_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Prog_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Pictur_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Li_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Lab_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Vs_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Hs_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Da_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Cm_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
        void Ch_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
       void BT_ChangeEvent(string e)
        {
            OnChangeControlEvent(e);
        }
  
        /// <summary>
        /// For an ExterCtr the control itself goes into the grid, so its own properties are shown.
        /// For any other wrapper, the wrapper object is shown. A control with a null Tag leaves the
        /// current selection unchanged.
        /// </summary>
        void Control_SizeChanged(object sender, EventArgs e)
        {
             Control control = (Control)sender;
             if(control.Tag!=null)
             {
               if(control.Tag is ExterCtr)
               {
                prop.SelectedObject = control;
                return;   
               }
               prop.SelectedObject = control.Tag;  
             }
        }
        /// <summary>
        /// Uses the same selection rule as Control_SizeChanged, so moving a control and resizing it
        /// show the same object in the grid.
        /// </summary>
        void Control_LocationChanged(object sender, EventArgs e)
        {
             Control control = (Control)sender;
             if(control.Tag!=null)
             {
               if(control.Tag is ExterCtr)
               {
                prop.SelectedObject = control;
                return;   
               }
               prop.SelectedObject = control.Tag;  
             }
        }
        /// <summary>
        /// After a reset, numbering starts over, so the next ListBox gets "ListBox1" again even if
        /// a ListBox with that text already exists.
        /// </summary>
        public void Reset()
        {
            this.dataGridCounter = 1;
            this.hScrollBarCounter = 1;
            this.vScrollBarCounter = 1;
            this.listBoxCounter = 1;
            this.pictureBoxCounter = 1;
            this.progressBarCounter = 1;
            this.tab = 1;
            this.trackBarCounter = 1;
            this.barGraphCounter = 1;
        }
        /// <summary>
        /// Subscribed in InitializeComponent, but its body is empty.
        /// </summary>
        private void HMI_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The 12 by 12 white grid is drawn only when the window is not top-level, that is, while
        /// it is hosted as a child window.
        /// </summary>
        private void HMI_Paint(object sender, PaintEventArgs e)
        {
            if (!base.TopLevel)
                ControlPaint.DrawGrid(e.Graphics, this.ClientRectangle, new Size(12,12), Color.White);
        }
        /// <summary>
        /// Disposes the designer components container, when there is one, before the base class
        /// releases the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Besides the window's size, icon and texts, this subscribes HMI_ControlAdded, the entry
        /// point for all wrapping, and HMI_Paint, which draws the grid.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HMI));
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(613, 465);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "HMI";
            this.ShowHint = DockState.Document;
            this.TabText = "HMI";
            this.Text = "HMI";
            this.Load += new EventHandler(HMI_Load);
            this.ControlAdded += new ControlEventHandler(HMI_ControlAdded);
            this.Paint += new PaintEventHandler(HMI_Paint);
            this.ResumeLayout(false);
        }
    }
}
