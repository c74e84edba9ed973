// Stand-in for the Xwt toolkit (served by no registry here), handing on to GTK# 2:
// images (Gdk.Pixbuf) and colours.
using System;

namespace Xwt.Drawing
{
    public class Image
    {
        internal readonly Gdk.Pixbuf Pixbuf;

        Image(Gdk.Pixbuf pixbuf)
        {
            Pixbuf = pixbuf;
        }

        /// <summary>Loads any format gdk-pixbuf reads, .png and .ico included.</summary>
        public static Image FromFile(string file)
        {
            return new Image(new Gdk.Pixbuf(file));
        }

        /// <summary>A copy scaled by the factor, e.g. 0.5 halves both sides.</summary>
        public Image Scale(double factor)
        {
            int width = Math.Max(1, (int)(Pixbuf.Width * factor));
            int height = Math.Max(1, (int)(Pixbuf.Height * factor));
            return new Image(Pixbuf.ScaleSimple(width, height, Gdk.InterpType.Bilinear));
        }
    }

    public struct Color
    {
        readonly byte red, green, blue, alpha;

        internal Color(byte red, byte green, byte blue, byte alpha = 255)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
            this.alpha = alpha;
        }

        internal bool IsTransparent { get { return alpha == 0; } }

        internal Gdk.Color ToGdk()
        {
            return new Gdk.Color(red, green, blue);
        }
    }

    public static class Colors
    {
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color LightBlue { get { return new Color(173, 216, 230); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }
    }
}
