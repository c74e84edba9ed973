// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// windows, modal dialogs and menus.
using System;
using Xwt.Drawing;

namespace Xwt
{
    public class CloseRequestedEventArgs : EventArgs
    {
    }

    public class WindowFrame
    {
        internal readonly Gtk.Window Native;
        internal readonly Gtk.Alignment Holder = new Gtk.Alignment(0, 0, 1, 1);
        double x, y;

        internal WindowFrame(Gtk.Window native)
        {
            Native = native;
            Holder.SetPadding(6, 6, 6, 6);
            Holder.Show();
            native.DeleteEvent += OnDeleteEvent;
            native.Shown += (sender, e) => Shown?.Invoke(this, EventArgs.Empty);
            // GTK 2 sizes a fixed-size window to its request: the set size is a minimum, and the
            // window still fits content that grows.
            Widget.GrowRequest(native, () => native.Resizable ? -1 : native.DefaultWidth, () => native.Resizable ? -1 : native.DefaultHeight);
        }

        /// <summary>
        /// Runs before GTK's own handlers: the window manager's close button raises CloseRequested,
        /// then a window is destroyed (a running dialog just ends its Run). It never ends the
        /// application by itself.
        /// </summary>
        [GLib.ConnectBefore]
        void OnDeleteEvent(object sender, Gtk.DeleteEventArgs args)
        {
            CloseRequested?.Invoke(this, new CloseRequestedEventArgs());
        }

        public event EventHandler<CloseRequestedEventArgs> CloseRequested;
        public event EventHandler Shown;

        public string Title { get { return Native.Title; } set { Native.Title = value; } }
        public double Width { get { return Native.DefaultWidth; } set { Native.DefaultWidth = (int)value; } }
        public double Height { get { return Native.DefaultHeight; } set { Native.DefaultHeight = (int)value; } }
        public bool Resizable { get { return Native.Resizable; } set { Native.Resizable = value; } }
        public bool ShowInTaskbar { get { return !Native.SkipTaskbarHint; } set { Native.SkipTaskbarHint = !value; } }
        public Image Icon { set { Native.Icon = value?.Pixbuf; } }
        public Color BackgroundColor { set { Native.ModifyBg(Gtk.StateType.Normal, value.ToGdk()); } }

        public double X
        {
            get { return x; }
            set { x = value; Native.Move((int)x, (int)y); }
        }

        public double Y
        {
            get { return y; }
            set { y = value; Native.Move((int)x, (int)y); }
        }

        public WidgetSpacing Padding { set { value.ApplyTo(Holder); } }
        public double PaddingLeft { get { return Holder.LeftPadding; } set { Holder.LeftPadding = (uint)value; } }
        public double PaddingTop { get { return Holder.TopPadding; } set { Holder.TopPadding = (uint)value; } }
        public double PaddingRight { get { return Holder.RightPadding; } set { Holder.RightPadding = (uint)value; } }
        public double PaddingBottom { get { return Holder.BottomPadding; } set { Holder.BottomPadding = (uint)value; } }

        public void Show()
        {
            Native.Show();
        }

        public void Hide()
        {
            Native.Hide();
        }

        /// <summary>Raises CloseRequested first, then closes.</summary>
        public void Close()
        {
            CloseRequested?.Invoke(this, new CloseRequestedEventArgs());
            Finish();
        }

        internal virtual void Finish()
        {
            Native.Destroy();
        }

        /// <summary>Destroys the window without raising CloseRequested; a second call does nothing.</summary>
        public void Dispose()
        {
            Native.Destroy();
        }
    }

    public class Window : WindowFrame
    {
        readonly Gtk.Box body;
        Widget content;
        Menu mainMenu;

        public Window() : this(new Gtk.Window(Gtk.WindowType.Toplevel), null)
        {
        }

        internal Window(Gtk.Window native, Gtk.Box body) : base(native)
        {
            if (body == null)
            {
                body = new Gtk.VBox();
                native.Add(body);
                body.Show();
            }
            this.body = body;
            body.PackStart(Holder, true, true, 0);
        }

        public Widget Content
        {
            get { return content; }
            set
            {
                if (content != null) Holder.Remove(content.Outer);
                content = value;
                Holder.Add(value.Outer);
            }
        }

        public Menu MainMenu
        {
            get { return mainMenu; }
            set
            {
                mainMenu = value;
                var bar = new Gtk.MenuBar();
                value.Attach(bar);
                bar.Show();
                body.PackStart(bar, false, false, 0);
                body.ReorderChild(bar, 0);
            }
        }
    }

    public class Dialog : Window
    {
        readonly Gtk.Dialog dialog;
        bool running;

        public Dialog() : this(new Gtk.Dialog())
        {
        }

        Dialog(Gtk.Dialog dialog) : base(dialog, dialog.VBox)
        {
            this.dialog = dialog;
            dialog.HasSeparator = false;
            // Each button answers with its own index, which Run maps back to the command.
            Buttons = new ItemCollection<Command>((index, command) => dialog.AddButton(command.StockId, index));
        }

        public ItemCollection<Command> Buttons { get; }

        /// <summary>
        /// Shows the dialog modally in a nested main loop and returns the command of the button
        /// clicked, or null when it is closed otherwise. The dialog is destroyed afterwards.
        /// </summary>
        public Command Run(WindowFrame parent = null)
        {
            dialog.TransientFor = parent?.Native;
            running = true;
            int response = dialog.Run();
            running = false;
            dialog.Destroy();
            return response >= 0 && response < Buttons.Count ? Buttons[response] : null;
        }

        internal override void Finish()
        {
            if (running)
                dialog.Respond(Gtk.ResponseType.DeleteEvent);
            else
                base.Finish();
        }
    }

    /// <summary>A menu becomes a menu bar or a drop-down menu when it is attached to its owner.</summary>
    public class Menu
    {
        Gtk.MenuShell shell;

        public Menu()
        {
            Items = new ItemCollection<MenuItem>(
                (index, item) => shell?.Insert(item.Native, index),
                () =>
                {
                    foreach (var item in Items) shell?.Remove(item.Native);
                });
        }

        public ItemCollection<MenuItem> Items { get; }

        internal void Attach(Gtk.MenuShell shell)
        {
            this.shell = shell;
            foreach (var item in Items)
                shell.Append(item.Native);
        }
    }

    public class MenuItem
    {
        internal readonly Gtk.MenuItem Native;
        string label;
        Menu subMenu;

        public MenuItem() : this(new Gtk.MenuItem(""))
        {
        }

        public MenuItem(string label) : this()
        {
            Label = label;
        }

        internal MenuItem(Gtk.MenuItem native)
        {
            Native = native;
            native.Show();
            native.Activated += (sender, e) => Clicked?.Invoke(this, EventArgs.Empty);
        }

        public string Label
        {
            get { return label; }
            set
            {
                label = value;
                ((Gtk.Label)Native.Child).Text = value;
            }
        }

        public Menu SubMenu
        {
            get { return subMenu; }
            set
            {
                subMenu = value;
                var menu = new Gtk.Menu();
                value.Attach(menu);
                Native.Submenu = menu;
            }
        }

        public event EventHandler Clicked;
    }

    public class SeparatorMenuItem : MenuItem
    {
        public SeparatorMenuItem() : base(new Gtk.SeparatorMenuItem())
        {
        }
    }
}
