/*
 * Holds one window's saved placement and pane splitter positions. WindowUtil fills it when the
 * window closes and reads it back as JSON when the window is next initialized.
 */
using System.Windows;

namespace Shared.WPF.Models
{
    public class WindowPropertyModel
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public WindowState WindowState { get; set; }
        public PaneStyle PaneStyle { get; set; }
        public double MiddleLeftVerticalSplitterPos { get; set; }
        public double MiddleRightVerticalSplitterPos { get; set; }
        public double UpperHorizontalSplitterPos { get; set; }
        public double LowerHorizontalSplitterPos { get; set; }
        public double VerticalSplitterPos { get; set; }
        public double LeftVerticalSplitterPos { get; set; }
        public double RightVerticalSplitterPos { get; set; }
        /// <summary>
        /// Position array for TwoPaneControl and ThreePaneControl, filled by their ExportPosition
        /// and passed back to ImportPosition.
        /// </summary>
        public double[] HolizontalPaneControlPositions { get; set; }
        public double[] VerticalPaneControlPositions { get; set; }
    }
}
