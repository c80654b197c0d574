// Stand-in of the CAD host's managed API (colors, transparency): only the members the plug-in calls.
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
        None = 200
    }

    /// <summary>A color by layer, by block, by index, by red/green/blue, or by name in a color book.</summary>
    public sealed partial class Color
    {
        private short index;
        private byte red, green, blue;

        public Color() { ColorMethod = ColorMethod.ByLayer; }

        public ColorMethod ColorMethod { get; private set; }
        public string ColorName { get; private set; } = "";
        public string BookName { get; private set; } = "";
        public bool HasBookName => !string.IsNullOrEmpty(BookName);

        public short ColorIndex =>
            ColorMethod == ColorMethod.ByLayer ? (short)256 :
            ColorMethod == ColorMethod.ByBlock ? (short)0 : index;

        public string ColorNameForDisplay
        {
            get
            {
                switch (ColorMethod)
                {
                    case ColorMethod.ByLayer: return "BYLAYER";
                    case ColorMethod.ByBlock: return "BYBLOCK";
                    // Always the number here; AutoCAD shows indices 1 to 7 by name, for example
                    // "red".
                    case ColorMethod.ByAci: return index.ToString(CultureInfo.InvariantCulture);
                    default: return HasBookName ? BookName + "$" + ColorName : red + "," + green + "," + blue;
                }
            }
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex) =>
            new Color { ColorMethod = colorMethod, index = colorIndex };

        public static Color FromRgb(byte red, byte green, byte blue) =>
            new Color { ColorMethod = ColorMethod.ByColor, red = red, green = green, blue = blue };

        public static Color FromNames(string colorName, string bookName) =>
            new Color { ColorMethod = ColorMethod.ByColor, ColorName = colorName, BookName = bookName };

        /// <summary>The color as the drawing file writes it (for the stand-in).</summary>
        internal string ToXml()
        {
            switch (ColorMethod)
            {
                case ColorMethod.ByLayer: return "ByLayer";
                case ColorMethod.ByBlock: return "ByBlock";
                case ColorMethod.ByAci: return "ByAci:" + index;
                default: return HasBookName ? "ByCB:<" + BookName + ">" + ColorName : "ByColor:" + red + "," + green + "," + blue;
            }
        }

        internal static Color FromXml(string text)
        {
            if (string.IsNullOrEmpty(text) || text == "ByLayer") return new Color();
            if (text == "ByBlock") return new Color { ColorMethod = ColorMethod.ByBlock };
            var parts = text.Split(new[] { ':' }, 2);
            if (parts[0] == "ByAci") return FromColorIndex(ColorMethod.ByAci, short.Parse(parts[1], CultureInfo.InvariantCulture));
            if (parts[0] == "ByCB")
            {
                var b = parts[1].Split('>');
                return FromNames(b[1], b[0].TrimStart('<'));
            }
            var c = parts[1].Split(',');
            return FromRgb(byte.Parse(c[0]), byte.Parse(c[1]), byte.Parse(c[2]));
        }
    }

    public partial struct Transparency
    {
        public Transparency(byte alpha) { Alpha = alpha; }
        public byte Alpha { get; }
    }
}
