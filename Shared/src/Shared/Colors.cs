/*
 * Supplies color lists and named colors for WPF code. DefaultColors reads the embedded text
 * resource on every access and turns each "color,name" line into a ColorItem. AllColors builds an
 * evenly spaced grid of opaque colors with empty names. Flat exposes fixed named colors that are
 * parsed from hex strings each time they are read.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Text;

namespace Shared;

public static class Colors
{
    public static ColorItem[] DefaultColors
    {
        get
        {
            var assembly = Assembly.GetExecutingAssembly();
            var list = new List<ColorItem>();
            // The resource is reread and reparsed on every get, so callers that need the list
            // often should keep the returned array.
            using (var stream = assembly.GetManifestResourceStream("Shared.Resources.colors_all.txt"))
            {
                using TextReader tr = new StreamReader(stream, Encoding.Default);
                while (tr != null)
                {
                    var line = tr.ReadLine();
                    // ReadLine returns null at end of stream, and IsNullOrWhiteSpace treats that
                    // like a blank line, so reading stops at the end or at the first empty line,
                    // whichever comes first.
                    if (string.IsNullOrWhiteSpace(line)) break;
                    var data = line.Split(',');
                    // Field 0 is the color text given to ColorConverter and field 1 is the display
                    // name. A line with no comma throws IndexOutOfRangeException.
                    list.Add(new ColorItem { Name = data[1], Color = (Color)ColorConverter.ConvertFromString(data[0]) });
                }
                return list.ToArray();
            }
        }
    }

    public static ColorItem[] AllColors
    {
        get
        {
            var list = new List<ColorItem>();
            // Three nested loops of 10 give 1000 colors, with blue changing fastest. Each channel
            // is the index times 25, so values run 0, 25, …, 225. For example x=9, y=0, z=4 gives
            // R=225, G=0, B=100, and 255 is never reached.
            for (byte x = 0; x < 10; x++)
            {
                for (byte y = 0; y < 10; y++)
                {
                    for (byte z = 0; z < 10; z++)
                    {
                        list.Add(new ColorItem { Name = "", Color = new Color { R = (byte)(x * 25), G = (byte)(y * 25), B = (byte)(z * 25), A = 255, } });
                    }
                }
            }
            return list.ToArray();
        }
    }

    public class ColorItem
    {
        public Color Color { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Each property converts its hex string on every access, so every read returns a newly parsed
    /// Color value.
    /// </summary>
    public static class Flat
    {
        public static Color Turquoise => (Color)ColorConverter.ConvertFromString("#1abc9c");

        public static Color Emerland => (Color)ColorConverter.ConvertFromString("#2ecc71");

        public static Color Peterriver => (Color)ColorConverter.ConvertFromString("#3498db");

        public static Color Amethyst => (Color)ColorConverter.ConvertFromString("#9b59b6");

        public static Color Wetasphalt => (Color)ColorConverter.ConvertFromString("#34495e");

        public static Color Greensea => (Color)ColorConverter.ConvertFromString("#16a085");

        public static Color Nephritis => (Color)ColorConverter.ConvertFromString("#27ae60");

        public static Color Belizehole => (Color)ColorConverter.ConvertFromString("#2980b9");

        public static Color Wisteria => (Color)ColorConverter.ConvertFromString("#8e44ad");

        public static Color Midnightblue => (Color)ColorConverter.ConvertFromString("#2c3e50");

        public static Color Sunflower => (Color)ColorConverter.ConvertFromString("#f1c40f");

        public static Color Carrot => (Color)ColorConverter.ConvertFromString("#e67e22");

        public static Color Alizarin => (Color)ColorConverter.ConvertFromString("#e74c3c");

        public static Color Clouds => (Color)ColorConverter.ConvertFromString("#ecf0f1");

        public static Color Concrete => (Color)ColorConverter.ConvertFromString("#95a5a6");

        public static Color Orange => (Color)ColorConverter.ConvertFromString("#f39c12");

        public static Color Pumpkin => (Color)ColorConverter.ConvertFromString("#d35400");

        public static Color Pomegranate => (Color)ColorConverter.ConvertFromString("#c0392b");

        public static Color Silver => (Color)ColorConverter.ConvertFromString("#bdc3c7");

        public static Color Asbestos => (Color)ColorConverter.ConvertFromString("#7f8c8d");
    }
}
