// Stand-in for Mono.Android's Android.Graphics: colours with Android's values and parsing, image
// sizes read from PNG headers, and drawing that keeps sizes only.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint argb;
        public Color(int argb) { this.argb = (uint)argb; }
        static Color Rgb(uint rgb) => new((int)(0xFF000000 | rgb));

        public byte A => (byte)(argb >> 24);
        public static explicit operator int(Color c) => (int)c.argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB", as Android's Color.parseColor takes them.</summary>
        public static Color ParseColor(string colorString)
        {
            // Only hex forms parse here; Android also takes colour names such as "red", which
            // throw IllegalArgumentException in this stub.
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v))
                return colorString.Length == 7 ? Rgb(v) : new Color((int)v);
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public override string ToString() => A == 0xFF ? "#" + (argb & 0xFFFFFF).ToString("X6") : "#" + argb.ToString("X8");

        public static readonly Color Aqua = Rgb(0x00FFFF), Aquamarine = Rgb(0x7FFFD4),
            Bisque = Rgb(0xFFE4C4), Black = Rgb(0x000000), Blue = Rgb(0x0000FF), BlueViolet = Rgb(0x8A2BE2),
            Brown = Rgb(0xA52A2A), BurlyWood = Rgb(0xDEB887), CadetBlue = Rgb(0x5F9EA0), Chocolate = Rgb(0xD2691E),
            Coral = Rgb(0xFF7F50), CornflowerBlue = Rgb(0x6495ED), Crimson = Rgb(0xDC143C), DarkBlue = Rgb(0x00008B),
            DarkCyan = Rgb(0x008B8B), DarkGoldenrod = Rgb(0xB8860B), DarkGreen = Rgb(0x006400),
            DarkMagenta = Rgb(0x8B008B), DarkOliveGreen = Rgb(0x556B2F), DarkOrange = Rgb(0xFF8C00),
            DarkOrchid = Rgb(0x9932CC), DarkRed = Rgb(0x8B0000), DarkSlateBlue = Rgb(0x483D8B),
            DarkSlateGray = Rgb(0x2F4F4F), DarkTurquoise = Rgb(0x00CED1), DarkViolet = Rgb(0x9400D3),
            DeepPink = Rgb(0xFF1493), DeepSkyBlue = Rgb(0x00BFFF), DodgerBlue = Rgb(0x1E90FF), Firebrick = Rgb(0xB22222),
            ForestGreen = Rgb(0x228B22), Fuchsia = Rgb(0xFF00FF), Gold = Rgb(0xFFD700), Goldenrod = Rgb(0xDAA520),
            Green = Rgb(0x008000), HotPink = Rgb(0xFF69B4), IndianRed = Rgb(0xCD5C5C), Indigo = Rgb(0x4B0082),
            Khaki = Rgb(0xF0E68C), Lavender = Rgb(0xE6E6FA), LavenderBlush = Rgb(0xFFF0F5), LightBlue = Rgb(0xADD8E6),
            LightGreen = Rgb(0x90EE90), LightPink = Rgb(0xFFB6C1), LightSalmon = Rgb(0xFFA07A),
            LightSkyBlue = Rgb(0x87CEFA), LightSteelBlue = Rgb(0xB0C4DE), LightYellow = Rgb(0xFFFFE0),
            Linen = Rgb(0xFAF0E6), Maroon = Rgb(0x800000), MediumAquamarine = Rgb(0x66CDAA), MediumBlue = Rgb(0x0000CD),
            MediumSpringGreen = Rgb(0x00FA9A), MediumTurquoise = Rgb(0x48D1CC), MediumVioletRed = Rgb(0xC71585),
            MidnightBlue = Rgb(0x191970), MistyRose = Rgb(0xFFE4E1), Moccasin = Rgb(0xFFE4B5),
            NavajoWhite = Rgb(0xFFDEAD), Navy = Rgb(0x000080), Olive = Rgb(0x808000), OliveDrab = Rgb(0x6B8E23),
            OrangeRed = Rgb(0xFF4500), PaleGoldenrod = Rgb(0xEEE8AA), PaleGreen = Rgb(0x98FB98),
            PaleTurquoise = Rgb(0xAFEEEE), PaleVioletRed = Rgb(0xDB7093), PapayaWhip = Rgb(0xFFEFD5),
            PeachPuff = Rgb(0xFFDAB9), Pink = Rgb(0xFFC0CB), Plum = Rgb(0xDDA0DD), PowderBlue = Rgb(0xB0E0E6),
            Purple = Rgb(0x800080), Red = Rgb(0xFF0000), RosyBrown = Rgb(0xBC8F8F), RoyalBlue = Rgb(0x4169E1),
            SaddleBrown = Rgb(0x8B4513), Salmon = Rgb(0xFA8072), SeaGreen = Rgb(0x2E8B57), Sienna = Rgb(0xA0522D),
            SkyBlue = Rgb(0x87CEEB), SlateBlue = Rgb(0x6A5ACD), Tan = Rgb(0xD2B48C), Thistle = Rgb(0xD8BFD8),
            Turquoise = Rgb(0x40E0D0), Wheat = Rgb(0xF5DEB3), White = Rgb(0xFFFFFF), YellowGreen = Rgb(0x9ACD32);
    }

    public enum Format { Translucent = -3 }

    public enum TypefaceStyle { Bold = 1 }

    [Flags] public enum PaintFlags { UnderlineText = 8 }

    public class Typeface : Java.Lang.Object
    {
        public string Name { get; }
        Typeface(string name) { Name = name; }
        public static readonly Typeface DefaultBold = new("default-bold");

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            if (!Phone.Res.HasAsset(path)) throw new Java.Lang.RuntimeException("Font asset not found " + path);
            return new Typeface(path);
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode { SrcIn = 5, Multiply = 13 }
    }

    public class Xfermode : Java.Lang.Object { }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        /// <summary>
        /// The mode is returned but not stored, whereas Android's Paint keeps it for drawing.
        /// </summary>
        public Xfermode SetXfermode(Xfermode xfermode) => xfermode;
    }

    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;
        public RectF(Rect r) { Left = r.Left; Top = r.Top; Right = r.Right; Bottom = r.Bottom; }
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; }
        public int Height { get; }
        Bitmap(int width, int height) { Width = width; Height = height; }

        public sealed class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new();
        }

        /// <summary>
        /// The config is ignored and no pixels are held; Android also throws
        /// IllegalArgumentException when width or height is not positive, which this stub does not
        /// check.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new(width, height);

        internal static Bitmap Sized(byte[] d, int length)
        {
            int U16(int i) => d[i] << 8 | d[i + 1];
            // Only PNG is sized, from the big-endian width and height in its header; JPEG, GIF,
            // WebP and other data give null here, though Android decodes them.
            if (length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                return new Bitmap(U16(16) << 16 | U16(18), U16(20) << 16 | U16(22));
            return null;
        }
    }

    public static class BitmapFactory
    {
        /// <summary>A bitmap of the image's size, or null when the bytes are no image.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) =>
            Bitmap.Sized(data.Skip(offset).Take(length).ToArray(), length);

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id)
        {
            var name = Phone.Res.Name(id);
            var file = Phone.App.GetManifestResourceNames().FirstOrDefault(n => Path.GetFileNameWithoutExtension(n) == name && n.StartsWith("Resources/drawable"));
            if (file == null) return null;
            using var stream = Phone.Res.Open(file);
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return DecodeByteArray(bytes.ToArray(), 0, (int)bytes.Length);
        }
    }

    /// <summary>Drawing keeps sizes only: nothing is painted.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { }
        public void DrawARGB(int a, int r, int g, int b) { }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable is known by the resource it came from (or the app whose icon it is).</summary>
    public class Drawable : Java.Lang.Object
    {
        public string Name { get; }
        public Drawable(string name) { Name = name; }
        /// <summary>
        /// The filter is ignored here; Android tints the drawing with it.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode) { }
        public override string ToString() => Name;
    }
}
