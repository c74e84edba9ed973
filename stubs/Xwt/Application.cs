// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// application loop, UI-thread posting, screen, clipboard and commands.
using System;
using System.Threading;

namespace Xwt
{
    public static class Application
    {
        public static void Initialize()
        {
            Gtk.Application.Init();
            // BackgroundWorker and friends post their callbacks through this context, so they run
            // on the GTK main loop (nested dialog loops included).
            SynchronizationContext.SetSynchronizationContext(new GtkSynchronizationContext());
        }

        public static void Run()
        {
            Gtk.Application.Run();
        }

        public static void Exit()
        {
            Gtk.Application.Quit();
        }

        class GtkSynchronizationContext : SynchronizationContext
        {
            /// <summary>
            /// Send is not overridden, so the base SynchronizationContext runs a sent callback at
            /// once on the calling thread; only posted callbacks go through the GTK loop.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state)
            {
                Gtk.Application.Invoke((sender, e) => callback(state));
            }
        }
    }

    public static class Desktop
    {
        public static Screen PrimaryScreen
        {
            get { return new Screen(); }
        }
    }

    public class Screen
    {
        internal Screen()
        {
        }

        public Rectangle Bounds
        {
            get
            {
                var screen = Gdk.Screen.Default;
                var area = screen.GetMonitorGeometry(screen.GetMonitorAtPoint(0, 0));
                return new Rectangle(new Size(area.Width, area.Height));
            }
        }
    }

    public struct Rectangle
    {
        internal Rectangle(Size size)
        {
            Size = size;
        }

        public Size Size { get; }
    }

    public struct Size
    {
        internal Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public static class Clipboard
    {
        public static void SetData(string text)
        {
            Gtk.Clipboard.Get(Gdk.Selection.Clipboard).Text = text;
        }
    }

    public class Command
    {
        internal readonly string StockId;

        Command(string stockId)
        {
            StockId = stockId;
        }

        public static readonly Command Ok = new Command(Gtk.Stock.Ok);
        public static readonly Command Cancel = new Command(Gtk.Stock.Cancel);
    }

    /// <summary>
    /// An enum here, whereas Xwt's CursorType is a class with static members.
    /// </summary>
    public enum CursorType
    {
        Arrow = (int)Gdk.CursorType.LeftPtr,
        Wait = (int)Gdk.CursorType.Watch
    }
}
