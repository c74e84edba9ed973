// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// the container widgets (table, frame, scroll view, notebook).
namespace Xwt
{
    /// <summary>
    /// Only Never is defined here; Xwt also has Always and Automatic.
    /// </summary>
    public enum ScrollPolicy { Never = (int)Gtk.PolicyType.Never }

    /// <summary>
    /// Only Top is defined here; Xwt also offers Left, Right and Bottom.
    /// </summary>
    public enum NotebookTabOrientation { Top = (int)Gtk.PositionType.Top }

    public class Table : Widget
    {
        readonly Gtk.Table table;

        public Table() : base(new Gtk.Table(1, 1, false))
        {
            table = (Gtk.Table)Native;
            DefaultColumnSpacing = DefaultRowSpacing = 6;
        }

        /// <summary>
        /// The spacing is cast to uint here, so fractions are dropped, while Xwt keeps it as a
        /// double.
        /// </summary>
        public double DefaultColumnSpacing { get { return table.ColumnSpacing; } set { table.ColumnSpacing = (uint)value; } }
        public double DefaultRowSpacing { get { return table.RowSpacing; } set { table.RowSpacing = (uint)value; } }

        /// <summary>Margins of -1 leave the widget's own margins unchanged.</summary>
        public void Add(Widget widget, int left, int top, int rowspan = 1, int colspan = 1, bool hexpand = false, bool vexpand = false,
            WidgetPlacement hpos = WidgetPlacement.Fill, WidgetPlacement vpos = WidgetPlacement.Fill,
            double marginLeft = -1, double marginTop = -1, double marginRight = -1, double marginBottom = -1, double margin = -1)
        {
            if (margin >= 0) widget.Margin = margin;
            if (marginLeft >= 0) widget.MarginLeft = marginLeft;
            if (marginTop >= 0) widget.MarginTop = marginTop;
            if (marginRight >= 0) widget.MarginRight = marginRight;
            if (marginBottom >= 0) widget.MarginBottom = marginBottom;
            table.Attach(widget.Outer, (uint)left, (uint)(left + colspan), (uint)top, (uint)(top + rowspan),
                Options(hexpand, hpos), Options(vexpand, vpos), 0, 0);
        }

        /// <summary>
        /// Only Fill is mapped: GTK centres a child attached without Fill, so Start, Center and End
        /// all give a centred widget here, unlike Xwt, which honours each placement.
        /// </summary>
        static Gtk.AttachOptions Options(bool expand, WidgetPlacement placement)
        {
            return (expand ? Gtk.AttachOptions.Expand : 0) | (placement == WidgetPlacement.Fill ? Gtk.AttachOptions.Fill : 0);
        }

        public void Clear()
        {
            foreach (var child in table.Children)
                table.Remove(child);
            table.Resize(1, 1);
        }
    }

    public class Frame : Widget
    {
        readonly Gtk.Frame frame;
        readonly Gtk.Alignment inner = new Gtk.Alignment(0, 0, 1, 1);
        Widget content;

        public Frame() : base(new Gtk.Frame())
        {
            frame = (Gtk.Frame)Native;
            frame.Add(inner);
            inner.Show();
        }

        public Frame(Widget content) : this()
        {
            Content = content;
        }

        public string Label { get { return frame.Label; } set { frame.Label = value; } }
        public WidgetSpacing Padding { set { value.ApplyTo(inner); } }
        public double PaddingRight { set { inner.RightPadding = (uint)value; } }

        public Widget Content
        {
            get { return content; }
            set
            {
                Clear();
                content = value;
                if (value != null) inner.Add(value.Outer);
            }
        }

        public void Clear()
        {
            if (content != null) inner.Remove(content.Outer);
            content = null;
        }
    }

    public class ScrollView : Widget
    {
        readonly Gtk.ScrolledWindow scroll;

        public ScrollView(Widget content) : base(new Gtk.ScrolledWindow())
        {
            scroll = (Gtk.ScrolledWindow)Native;
            scroll.SetPolicy(Gtk.PolicyType.Automatic, Gtk.PolicyType.Automatic);
            scroll.AddWithViewport(content.Outer);
            scroll.Child.Show();
        }

        public ScrollPolicy HorizontalScrollPolicy { set { scroll.HscrollbarPolicy = (Gtk.PolicyType)value; } }
    }

    public class Notebook : Widget
    {
        readonly Gtk.Notebook notebook;

        public Notebook() : base(new Gtk.Notebook())
        {
            notebook = (Gtk.Notebook)Native;
        }

        public void Add(Widget widget, string label)
        {
            var tab = new Gtk.Label(label);
            tab.Show();
            notebook.AppendPage(widget.Outer, tab);
        }

        public NotebookTabOrientation TabOrientation { set { notebook.TabPos = (Gtk.PositionType)value; } }
        public int CurrentTabIndex { get { return notebook.CurrentPage; } set { notebook.CurrentPage = value; } }
    }
}
