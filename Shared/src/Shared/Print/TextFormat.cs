/*
 * Layout entry for a text line. Draw falls back to Segoe UI for a null font and to 12 for a size
 * of 0 or less.
 */
using System.Windows;
using System.Windows.Media;

namespace Shared.Print
{
    public class TextFormat : BasePrintFormat
    {
        public FlowDirection Direction { get; set; }
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public Color FontColor { get; set; }
        public string Text { get; set; }

        public TextFormat()
            : base()
        {
        }
    }
}
