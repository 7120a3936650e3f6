// Stand-in for the CAD host's API: property-manager pages and their controls, with values kept in memory.
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.swconst;
using SolidWorks.Interop.swpublished;

namespace SolidWorks.Interop.sldworks
{
    public class PropertyManagerPageImpl : IPropertyManagerPage2
    {
        public PropertyManagerPageImpl(string title, int options, object handler) { Title = title; Options = options; Handler = handler; }
        public string Title { get; private set; }
        public int Options { get; private set; }
        /// <summary>The handler object passed to CreatePropertyManagerPage.</summary>
        public object Handler { get; private set; }
        public IPropertyManagerPage2Handler9 Handler9 { get { return Handler as IPropertyManagerPage2Handler9; } }
        public List<PmpControl> Controls { get; } = new List<PmpControl>();
        public List<PmpGroup> Groups { get; } = new List<PmpGroup>();
        public bool IsShown { get; private set; }
        public int ShowCount { get; private set; }

        public PmpControl FindControl(int id) { return Controls.FirstOrDefault(c => c.Id == id); }

        /// <summary>
        /// Show2 ignores its options argument and returns 0 every time, whereas the host's Show2
        /// reads display flags from that argument.
        /// </summary>
        public int Show2(int options)
        {
            IsShown = true;
            ShowCount++;
            var h = Handler9;
            if (h != null) h.AfterActivation();
            return 0;
        }

        /// <summary>Host side: the user closes the page (reason: 1 OK, 2 Cancel).</summary>
        public void Close(int reason)
        {
            var h = Handler9;
            if (h != null) h.OnClose(reason);
            IsShown = false;
            if (h != null) h.AfterClose();
        }

        public object AddControl(int id, short controlType, string caption, short leftAlign, int options, string tip)
        {
            return CreateControl(null, id, controlType, caption, leftAlign, options, tip);
        }

        internal PmpControl CreateControl(PmpGroup group, int id, short controlType, string caption, short leftAlign, int options, string tip)
        {
            PmpControl c;
            switch ((swPropertyManagerPageControlType_e)controlType)
            {
                case swPropertyManagerPageControlType_e.swControlType_Slider: c = new PmpSlider(); break;
                case swPropertyManagerPageControlType_e.swControlType_Numberbox: c = new PmpNumberbox(); break;
                case swPropertyManagerPageControlType_e.swControlType_Checkbox: c = new PmpCheckbox(); break;
                case swPropertyManagerPageControlType_e.swControlType_Combobox: c = new PmpCombobox(); break;
                case swPropertyManagerPageControlType_e.swControlType_Textbox: c = new PmpTextbox(); break;
                case swPropertyManagerPageControlType_e.swControlType_Button: c = new PmpButton(); break;
                default: c = new PmpControl(); break;
            }
            c.Init(this, group, id, controlType, caption, leftAlign, options, tip);
            Controls.Add(c);
            if (group != null) group.Controls.Add(c);
            return c;
        }

        public object AddGroupBox(int id, string caption, int options)
        {
            var g = new PmpGroup(this, id, caption, options);
            Groups.Add(g);
            return g;
        }
    }

    public class PmpGroup : IPropertyManagerPageGroup
    {
        public PmpGroup(PropertyManagerPageImpl page, int id, string caption, int options)
        {
            Page = page; Id = id; Caption = caption; Options = options;
            Visible = (options & (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Visible) != 0;
            Expanded = (options & (int)swAddGroupBoxOptions_e.swGroupBoxOptions_Expanded) != 0;
        }

        public PropertyManagerPageImpl Page { get; private set; }
        public int Id { get; private set; }
        public int Options { get; private set; }
        public string Caption { get; set; }
        public bool Expanded { get; set; }
        public bool Visible { get; set; }
        public List<PmpControl> Controls { get; } = new List<PmpControl>();

        public object AddControl(int id, short controlType, string caption, short leftAlign, int options, string tip)
        {
            return Page.CreateControl(this, id, controlType, caption, leftAlign, options, tip);
        }
    }

    public class PmpControl : IPropertyManagerPageControl
    {
        internal void Init(PropertyManagerPageImpl page, PmpGroup group, int id, short type, string caption, short align, int options, string tip)
        {
            Page = page; Group = group; Id = id; ControlType = type; Caption = caption; LeftAlign = align; Options = options; Tip = tip;
            Visible = (options & (int)swAddControlOptions_e.swControlOptions_Visible) != 0;
            Enabled = (options & (int)swAddControlOptions_e.swControlOptions_Enabled) != 0;
        }

        public PropertyManagerPageImpl Page { get; private set; }
        public PmpGroup Group { get; private set; }
        public int Id { get; private set; }
        public short ControlType { get; private set; }
        public string Caption { get; set; }
        public short LeftAlign { get; private set; }
        public int Options { get; private set; }
        public short Width { get; set; }
        public short Top { get; set; }
        public short Left { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public string Tip { get; set; }
        protected IPropertyManagerPage2Handler9 H { get { return Page == null ? null : Page.Handler9; } }
    }

    public class PmpSlider : PmpControl, IPropertyManagerPageSlider
    {
        public int Minimum { get; private set; }
        public int Maximum { get; private set; } = 100;
        public int Position { get; set; }
        public void SetRange(int min, int max) { Minimum = min; Maximum = max; }
        /// <summary>Host side: the user drags the slider.</summary>
        public void UserMove(int position)
        {
            // A simulated move raises the position-changed and tracking-completed events together,
            // once each; in the host, a drag raises position changes while it lasts and
            // tracking-completed only when the mouse is released.
            Position = position;
            if (H != null) { H.OnSliderPositionChanged(Id, position); H.OnSliderTrackingCompleted(Id, position); }
        }
    }

    public class PmpNumberbox : PmpControl, IPropertyManagerPageNumberbox
    {
        public int Units { get; private set; }
        public double Minimum { get; private set; }
        public double Maximum { get; private set; }
        public double Increment { get; private set; }
        public bool Inclusive { get; private set; }
        public double Value { get; set; }
        public void SetRange(int units, double minimum, double maximum, double increment, bool inclusive)
        {
            Units = units; Minimum = minimum; Maximum = maximum; Increment = increment; Inclusive = inclusive;
        }
        /// <summary>Host side: the user types a value.</summary>
        public void UserSetValue(double value)
        {
            Value = value;
            if (H != null) { H.OnNumberboxChanged(Id, value); H.OnNumberBoxTrackingCompleted(Id, value); }
        }
    }

    public class PmpCheckbox : PmpControl, IPropertyManagerPageCheckbox
    {
        public bool Checked { get; set; }
        /// <summary>Host side: the user clicks the checkbox.</summary>
        public void UserSetChecked(bool value) { Checked = value; if (H != null) H.OnCheckboxCheck(Id, value); }
    }

    public class PmpCombobox : PmpControl, IPropertyManagerPageCombobox
    {
        public List<string> Items { get; } = new List<string>();
        public short CurrentSelection { get; set; } = -1;
        public string this[short index] { get { return index >= 0 && index < Items.Count ? Items[index] : null; } }

        public short AddItems(object texts)
        {
            var arr = texts as string[];
            if (arr == null && texts is string) arr = new[] { (string)texts };
            if (arr == null && texts is object[]) arr = ((object[])texts).Select(o => o == null ? null : o.ToString()).ToArray();
            if (arr == null) return -1;
            Items.AddRange(arr);
            return (short)(Items.Count - 1);
        }

        public void Clear() { Items.Clear(); CurrentSelection = -1; }
        /// <summary>Host side: the user picks an item.</summary>
        public void UserSelect(short index) { CurrentSelection = index; if (H != null) H.OnComboboxSelectionChanged(Id, index); }
    }

    public class PmpTextbox : PmpControl, IPropertyManagerPageTextbox
    {
        public string Text { get; set; } = "";
        public short Height { get; set; }
        /// <summary>Host side: the user types text.</summary>
        public void UserSetText(string text) { Text = text; if (H != null) H.OnTextboxChanged(Id, text); }
    }

    public class PmpButton : PmpControl, PropertyManagerPageButton
    {
        /// <summary>Host side: the user presses the button.</summary>
        public void UserPress() { if (H != null) H.OnButtonPress(Id); }
    }
}
