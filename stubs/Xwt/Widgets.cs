// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// the widget base class and the simple widgets.
using System;
using System.Collections.ObjectModel;
using Xwt.Drawing;

namespace Xwt
{
    /// <summary>
    /// End is missing here, whereas Xwt's WidgetPlacement also has End for placing a widget at the
    /// far side.
    /// </summary>
    public enum WidgetPlacement { Fill, Start, Center }

    public enum Alignment { Start, Center, End }

    /// <summary>
    /// Only Word is declared here, whereas Xwt's WrapMode also has None, Character and
    /// WordAndCharacter.
    /// </summary>
    public enum WrapMode { Word }

    public struct WidgetSpacing
    {
        public WidgetSpacing(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }

        public static implicit operator WidgetSpacing(double all)
        {
            return new WidgetSpacing(all, all, all, all);
        }

        internal void ApplyTo(Gtk.Alignment alignment)
        {
            alignment.SetPadding((uint)Top, (uint)Bottom, (uint)Left, (uint)Right);
        }
    }

    /// <summary>A collection that tells its owner about each item added and before it is cleared.</summary>
    public class ItemCollection<T> : Collection<T>
    {
        readonly Action<int, T> added;
        readonly Action clearing;

        internal ItemCollection(Action<int, T> added, Action clearing = null)
        {
            this.added = added;
            this.clearing = clearing;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added(index, item);
        }

        protected override void ClearItems()
        {
            clearing?.Invoke();
            base.ClearItems();
        }
    }

    /// <summary>
    /// Every widget sits in an alignment (its margins and placement). An event box is slipped in
    /// between only when mouse events or a background colour are asked for, so that unrelated
    /// widgets get no input window of their own. For the pointer's crossings the box has a window
    /// of its own, inside which its children's windows lie, so it hears the pointer enter and
    /// leave its whole area.
    /// </summary>
    public class Widget
    {
        internal readonly Gtk.Alignment Outer = new Gtk.Alignment(0, 0, 1, 1);
        internal Gtk.Widget Native;
        Gtk.Widget shell;
        Gtk.EventBox events;
        EventHandler entered, exited, pressed;
        CursorType cursor;
        double minWidth = -1, minHeight = -1;

        internal Widget(Gtk.Widget native, Gtk.Widget shell = null)
        {
            Native = native;
            this.shell = shell ?? native;
            Outer.Add(this.shell);
            Outer.ShowAll();
            GrowRequest(Outer, () => (int)(minWidth + MarginLeft + MarginRight), () => (int)(minHeight + MarginTop + MarginBottom));
            native.FocusInEvent += (o, a) => GotFocus?.Invoke(this, EventArgs.Empty);
            native.FocusOutEvent += (o, a) => LostFocus?.Invoke(this, EventArgs.Empty);
        }

        internal void ReplaceNative(Gtk.Widget native)
        {
            var parent = (Gtk.Container)shell.Parent;
            parent.Remove(shell);
            parent.Add(native);
            native.Show();
            Native = shell = native;
        }

        /// <summary>
        /// GTK 2's size request is a fixed size, where Xwt's minimum size is a minimum: the
        /// request that the content needs is only grown to it. A widget's is grown on its
        /// alignment, which hands the whole width on, as a GTK box shares out only the space
        /// beyond its own request.
        /// </summary>
        internal static void GrowRequest(Gtk.Widget native, Func<int> width, Func<int> height)
        {
            native.SizeRequested += (o, a) =>
            {
                var requisition = a.Requisition;
                requisition.Width = Math.Max(requisition.Width, width());
                requisition.Height = Math.Max(requisition.Height, height());
                a.Requisition = requisition;
            };
        }

        Gtk.EventBox Events()
        {
            if (events == null)
            {
                events = new Gtk.EventBox { VisibleWindow = false };
                events.AddEvents((int)(Gdk.EventMask.EnterNotifyMask | Gdk.EventMask.LeaveNotifyMask | Gdk.EventMask.ButtonPressMask));
                events.EnterNotifyEvent += (o, a) =>
                {
                    if (a.Event.Detail != Gdk.NotifyType.Inferior) entered?.Invoke(this, EventArgs.Empty);
                };
                events.LeaveNotifyEvent += (o, a) =>
                {
                    if (a.Event.Detail != Gdk.NotifyType.Inferior) exited?.Invoke(this, EventArgs.Empty);
                };
                events.ButtonPressEvent += (o, a) => pressed?.Invoke(this, EventArgs.Empty);
                Outer.Remove(shell);
                events.Add(shell);
                Outer.Add(events);
                events.Show();
            }
            return events;
        }

        public event EventHandler MouseEntered { add { Events().VisibleWindow = true; entered += value; } remove { entered -= value; } }
        public event EventHandler MouseExited { add { Events().VisibleWindow = true; exited += value; } remove { exited -= value; } }
        public event EventHandler ButtonPressed { add { Events(); pressed += value; } remove { pressed -= value; } }
        public event EventHandler GotFocus;
        public event EventHandler LostFocus;

        public double MarginLeft { get { return Outer.LeftPadding; } set { Outer.LeftPadding = (uint)value; } }
        public double MarginTop { get { return Outer.TopPadding; } set { Outer.TopPadding = (uint)value; } }
        public double MarginRight { get { return Outer.RightPadding; } set { Outer.RightPadding = (uint)value; } }
        public double MarginBottom { get { return Outer.BottomPadding; } set { Outer.BottomPadding = (uint)value; } }

        public WidgetSpacing Margin
        {
            get { return new WidgetSpacing(MarginLeft, MarginTop, MarginRight, MarginBottom); }
            set { value.ApplyTo(Outer); }
        }

        public double MinWidth { get { return minWidth; } set { minWidth = value; Outer.QueueResize(); } }
        public double MinHeight { get { return minHeight; } set { minHeight = value; Outer.QueueResize(); } }

        public WidgetPlacement HorizontalPlacement
        {
            set
            {
                Outer.Xalign = value == WidgetPlacement.Center ? 0.5f : 0f;
                Outer.Xscale = value == WidgetPlacement.Fill ? 1f : 0f;
            }
        }

        public WidgetPlacement VerticalPlacement
        {
            set
            {
                Outer.Yalign = value == WidgetPlacement.Center ? 0.5f : 0f;
                Outer.Yscale = value == WidgetPlacement.Fill ? 1f : 0f;
            }
        }

        public bool Sensitive { get { return Outer.Sensitive; } set { Outer.Sensitive = value; } }
        public bool Visible { get { return Outer.Visible; } set { Outer.Visible = value; } }
        public string TooltipText { get { return Native.TooltipText; } set { Native.TooltipText = value; } }
        public Size Size { get { return new Size(Native.Allocation.Width, Native.Allocation.Height); } }

        public Color BackgroundColor
        {
            set
            {
                var box = Events();
                box.VisibleWindow = true;
                if (value.IsTransparent)
                    box.ModifyBg(Gtk.StateType.Normal);
                else
                    box.ModifyBg(Gtk.StateType.Normal, value.ToGdk());
            }
        }

        public CursorType Cursor
        {
            get { return cursor; }
            set
            {
                cursor = value;
                if (Native.GdkWindow != null)
                    Native.GdkWindow.Cursor = new Gdk.Cursor((Gdk.CursorType)value);
            }
        }

        public void SetFocus()
        {
            Native.GrabFocus();
        }

        public void Show()
        {
            Outer.Show();
        }
    }

    public class Box : Widget
    {
        readonly Gtk.Box box;

        internal Box(Gtk.Box box) : base(box)
        {
            this.box = box;
        }

        public double Spacing { get { return box.Spacing; } set { box.Spacing = (int)value; } }

        public void PackStart(Widget widget, bool expand = false)
        {
            box.PackStart(widget.Outer, expand, true, 0);
        }

        public void PackEnd(Widget widget)
        {
            box.PackEnd(widget.Outer, false, true, 0);
        }

        public void Clear()
        {
            foreach (var child in box.Children)
                box.Remove(child);
        }
    }

    public class VBox : Box
    {
        public VBox() : base(new Gtk.VBox(false, 6))
        {
        }
    }

    public class HBox : Box
    {
        public HBox() : base(new Gtk.HBox(false, 6))
        {
        }
    }

    public class Label : Widget
    {
        readonly Gtk.Label label;
        string markup;

        public Label() : this("")
        {
        }

        // Gtk.Label(string) would read an underscore as a mnemonic: the text is set plainly.
        public Label(string text) : base(new Gtk.Label())
        {
            label = (Gtk.Label)Native;
            label.Text = text;
            label.Xalign = 0;
        }

        public virtual string Text { get { return label.Text; } set { label.Text = value; } }

        /// <summary>Reads back the markup exactly as last set, even when GTK refused to parse it.</summary>
        public string Markup
        {
            get { return markup; }
            set
            {
                markup = value;
                label.Markup = value;
            }
        }

        public Color TextColor { set { label.ModifyFg(Gtk.StateType.Normal, value.ToGdk()); } }

        public WrapMode Wrap
        {
            set
            {
                // The value given is ignored, so any assignment turns word wrapping on, unlike
                // Xwt, whose Label.Wrap follows the mode given, and None turns wrapping off.
                label.LineWrap = true;
                label.LineWrapMode = Pango.WrapMode.Word;
            }
        }

        public Alignment TextAlignment
        {
            set
            {
                label.Xalign = (int)value / 2f;
                label.Justify = value == Alignment.Center ? Gtk.Justification.Center
                    : value == Alignment.End ? Gtk.Justification.Right : Gtk.Justification.Left;
            }
        }
    }

    public class LinkLabel : Label
    {
        public LinkLabel() : this("")
        {
        }

        public LinkLabel(string text)
        {
            Text = text;
            ButtonPressed += (sender, e) =>
            {
                // A GTK program on Linux hands the address to the desktop.
                if (Uri != null) System.Diagnostics.Process.Start("xdg-open", Uri.AbsoluteUri);
            };
        }

        public Uri Uri { get; set; }

        public override string Text
        {
            get { return base.Text; }
            set { Markup = "<span foreground=\"blue\" underline=\"single\">" + GLib.Markup.EscapeText(value ?? "") + "</span>"; }
        }
    }

    public class Button : Widget
    {
        readonly Gtk.Button button;

        public Button() : base(new Gtk.Button())
        {
            button = (Gtk.Button)Native;
            button.Clicked += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
        }

        public Button(string label) : this()
        {
            Label = label;
        }

        public string Label { get { return button.Label; } set { button.Label = value; } }

        public event EventHandler Clicked;
    }

    public class TextEntry : Widget
    {
        readonly Gtk.Entry entry;
        Gtk.TextView view;
        string placeholder;

        public TextEntry() : base(new Gtk.Entry())
        {
            entry = (Gtk.Entry)Native;
            entry.Changed += (sender, e) => Changed?.Invoke(this, EventArgs.Empty);
            entry.ExposeEvent += DrawPlaceholder;
        }

        public event EventHandler Changed;

        public string Text
        {
            get { return view != null ? view.Buffer.Text : entry.Text; }
            set
            {
                // Null reads as empty text.
                if (view != null)
                    view.Buffer.Text = value ?? "";
                else
                    entry.Text = value ?? "";
            }
        }

        /// <summary>A multi-line entry is a word-wrapped text view in place of the one-line entry.</summary>
        public bool MultiLine
        {
            set
            {
                if (value && view == null)
                {
                    view = new Gtk.TextView { WrapMode = Gtk.WrapMode.Word, Editable = entry.IsEditable };
                    ReplaceNative(view);
                }
            }
        }

        public bool ReadOnly
        {
            set
            {
                entry.IsEditable = !value;
                if (view != null) view.Editable = !value;
            }
        }

        /// <summary>GTK 2 entries have no placeholder, so it is drawn greyed while the entry is empty.</summary>
        public string PlaceholderText
        {
            set
            {
                placeholder = value;
                entry.QueueDraw();
            }
        }

        void DrawPlaceholder(object sender, Gtk.ExposeEventArgs args)
        {
            var window = args.Event.Window;
            if (string.IsNullOrEmpty(placeholder) || entry.Text.Length > 0 || entry.HasFocus || window == entry.GdkWindow)
                return;
            var layout = entry.CreatePangoLayout(placeholder);
            int width, height, textWidth, textHeight;
            window.GetSize(out width, out height);
            layout.GetPixelSize(out textWidth, out textHeight);
            window.DrawLayout(entry.Style.TextGC(Gtk.StateType.Insensitive), 2, (height - textHeight) / 2, layout);
        }
    }

    public class CheckBox : Widget
    {
        readonly Gtk.CheckButton check;

        public CheckBox() : base(new Gtk.CheckButton())
        {
            check = (Gtk.CheckButton)Native;
        }

        public string Label { get { return check.Label; } set { check.Label = value; } }
        public bool Active { get { return check.Active; } set { check.Active = value; } }
    }

    public class RadioButtonGroup
    {
        internal readonly System.Collections.Generic.List<RadioButton> Members = new System.Collections.Generic.List<RadioButton>();

        public event EventHandler ActiveRadioButtonChanged;

        internal void RaiseChanged()
        {
            ActiveRadioButtonChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RadioButton : Widget
    {
        readonly Gtk.RadioButton radio;
        RadioButtonGroup group;

        public RadioButton(string label) : base(new Gtk.RadioButton(label))
        {
            radio = (Gtk.RadioButton)Native;
            Group = new RadioButtonGroup();
            radio.Toggled += (sender, e) =>
            {
                if (radio.Active) group.RaiseChanged();
            };
        }

        public bool Active { get { return radio.Active; } set { radio.Active = value; } }

        public RadioButtonGroup Group
        {
            get { return group; }
            set
            {
                group?.Members.Remove(this);
                if (value.Members.Count > 0)
                    radio.Group = value.Members[0].radio.Group;
                value.Members.Add(this);
                group = value;
            }
        }
    }

    public class ComboBox : Widget
    {
        readonly Gtk.ComboBox combo;

        public ComboBox() : this(Gtk.ComboBox.NewText())
        {
        }

        internal ComboBox(Gtk.ComboBox combo) : base(combo)
        {
            this.combo = combo;
            Items = new ItemCollection<string>((index, text) => combo.InsertText(index, text));
            combo.Changed += (sender, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public ItemCollection<string> Items { get; }

        public int SelectedIndex { get { return combo.Active; } set { combo.Active = value; } }

        /// <summary>Selects the item with that text; an entry combo shows any other text as typed.</summary>
        public string SelectedText
        {
            get { return combo.ActiveText; }
            set
            {
                combo.Active = Items.IndexOf(value);
                var entry = combo.Child as Gtk.Entry;
                if (entry != null && combo.Active < 0)
                    entry.Text = value ?? "";
            }
        }

        public event EventHandler SelectionChanged;
    }

    public class ComboBoxEntry : ComboBox
    {
        public ComboBoxEntry() : base(Gtk.ComboBoxEntry.NewText())
        {
        }
    }

    public class HSlider : Widget
    {
        readonly Gtk.HScale scale;

        public HSlider() : base(new Gtk.HScale(0, 1, 0.1))
        {
            scale = (Gtk.HScale)Native;
            scale.DrawValue = false;
            scale.ValueChanged += (sender, e) =>
            {
                if (SnapToTicks)
                {
                    double lower = scale.Adjustment.Lower, step = StepIncrement;
                    double snapped = lower + Math.Round((scale.Value - lower) / step) * step;
                    if (snapped != scale.Value)
                    {
                        scale.Value = snapped;
                        return;
                    }
                }
                ValueChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public double MinimumValue { get { return scale.Adjustment.Lower; } set { scale.Adjustment.Lower = value; } }
        public double MaximumValue { get { return scale.Adjustment.Upper; } set { scale.Adjustment.Upper = value; } }

        public double StepIncrement
        {
            get { return scale.Adjustment.StepIncrement; }
            set { scale.Adjustment.StepIncrement = scale.Adjustment.PageIncrement = value; }
        }

        public bool SnapToTicks { get; set; }
        public double Value { get { return scale.Value; } set { scale.Value = value; } }

        public event EventHandler ValueChanged;
    }

    public class SpinButton : Widget
    {
        readonly Gtk.SpinButton spin;

        public SpinButton() : base(new Gtk.SpinButton(0, 100, 1))
        {
            spin = (Gtk.SpinButton)Native;
        }

        public int Digits { get { return (int)spin.Digits; } set { spin.Digits = (uint)value; } }
        public double MinimumValue { get { return spin.Adjustment.Lower; } set { spin.Adjustment.Lower = value; } }
        public double MaximumValue { get { return spin.Adjustment.Upper; } set { spin.Adjustment.Upper = value; } }
        public double IncrementValue { get { return spin.Adjustment.StepIncrement; } set { spin.Adjustment.StepIncrement = value; } }
        public double Value { get { return spin.Value; } set { spin.Value = value; } }
    }

    public class ProgressBar : Widget
    {
        readonly Gtk.ProgressBar bar;
        bool indeterminate;

        public ProgressBar() : base(new Gtk.ProgressBar())
        {
            bar = (Gtk.ProgressBar)Native;
        }

        /// <summary>An indeterminate bar pulses every 100 ms until it is made determinate again.</summary>
        public bool Indeterminate
        {
            get { return indeterminate; }
            set
            {
                if (value && !indeterminate)
                {
                    GLib.Timeout.Add(100, () =>
                    {
                        if (indeterminate) bar.Pulse();
                        return indeterminate;
                    });
                }
                indeterminate = value;
            }
        }

        public double Fraction { get { return bar.Fraction; } set { bar.Fraction = value; } }
    }

    public class Calendar : Widget
    {
        readonly Gtk.Calendar calendar;
        bool setting;

        public Calendar() : base(new Gtk.Calendar())
        {
            calendar = (Gtk.Calendar)Native;
            calendar.DaySelected += (sender, e) =>
            {
                if (!setting) ValueChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        /// <summary>Setting the date raises ValueChanged once, without the intermediate month/day steps.</summary>
        public DateTime Date
        {
            get { return calendar.Date; }
            set
            {
                setting = true;
                calendar.SelectDay(1);
                calendar.SelectMonth((uint)value.Month - 1, (uint)value.Year);
                calendar.SelectDay((uint)value.Day);
                setting = false;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;
    }

    public class ImageView : Widget
    {
        readonly Gtk.Image image;

        public ImageView() : base(new Gtk.Image())
        {
            image = (Gtk.Image)Native;
        }

        public ImageView(Image image) : this()
        {
            Image = image;
        }

        public Image Image { set { image.Pixbuf = value?.Pixbuf; } }
    }

    public class FileSelector : Widget
    {
        readonly Gtk.FileChooserButton chooser;

        public FileSelector() : base(new Gtk.FileChooserButton("", Gtk.FileChooserAction.Open))
        {
            chooser = (Gtk.FileChooserButton)Native;
            Filters = new ItemCollection<FileDialogFilter>((index, filter) => chooser.AddFilter(filter.ToGtk()));
        }

        public ItemCollection<FileDialogFilter> Filters { get; }

        public string FileName
        {
            get { return chooser.Filename; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    chooser.UnselectAll();
                else
                    chooser.SetFilename(value);
            }
        }
    }
}
