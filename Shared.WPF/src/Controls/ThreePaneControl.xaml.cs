/*
 * A WPF user control that exposes three grids as its left, center and right panes and sets two
 * splitter positions as the first column widths of two nested grids: left in gridSubPane, right in
 * gridMainPane. On each size change, gridPane_SizeChanged clamps the right position to 10 pixels
 * short of the control's width, then the left to WIDTH_MIN_LEFT short of the right. Pre-clamp
 * values wait in two nullable fields until they fit again. ExportPosition and ImportPosition move
 * both positions as a two-element array, left first, and WindowProperties bundles them with height
 * and width.
 */
using Shared.Core.Models;
using Shared.WPF.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Shared.WPF.Controls
{
    /// <summary>
    /// ThreePaneControl.xaml 的互動邏輯
    /// </summary>
    public partial class ThreePaneControl : UserControl, IPosition
    {
        /// <summary>
        /// Right position from before clamping; null when nothing is waiting to be restored.
        /// </summary>
        private double? savedRightSplitterPos = null;
        private double? savedLeftSplitterPos = null;
        /// <summary>
        /// Minimum gap in pixels kept between the left and right splitter positions.
        /// </summary>
        private readonly int WIDTH_MIN_LEFT = 30;

        public ThreePaneControl()
        {
            InitializeComponent();
        }

        private void WidthChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A new snapshot is built on each read, so later changes to the control don't alter one
        /// already taken.
        /// </summary>
        public WindowPropertyModel WindowProperties
        {
            get
            {
                return new WindowPropertyModel
                {
                    Height = Height,
                    Width = Width,
                    LeftVerticalSplitterPos = this.LeftVerticalSplitterPos,
                    RightVerticalSplitterPos = this.RightVerticalSplitterPos
                };
            }
        }

        public Grid LeftPane { get { return this.gridLeftPane; } }

        public Grid CenterPane { get { return this.gridCenterPane; } }

        public Grid RightPane { get { return this.gridRightPane; } }

        public double LeftVerticalSplitterPos
        {
            get
            {
                // A pixel width just set is read back as set; otherwise this is the laid-out width,
                // which is 0 before layout runs, so exporting at that point gives zeros.
                var column = this.gridSubPane.ColumnDefinitions[0];
                return column.Width.IsAbsolute ? column.Width.Value : column.ActualWidth;
            }
            set
            {
                // Negative values are ignored and the column keeps its current width.
                if (value >= 0)
                {
                    this.gridSubPane.ColumnDefinitions[0].Width = new GridLength(value);
                }
            }
        }

        public double RightVerticalSplitterPos
        {
            get
            {
                var column = this.gridMainPane.ColumnDefinitions[0];
                return column.Width.IsAbsolute ? column.Width.Value : column.ActualWidth;
            }
            set
            {
                if (value >= 0)
                {
                    this.gridMainPane.ColumnDefinitions[0].Width = new GridLength(value);
                }
            }
        }

        /// <summary>
        /// Keeps both splitters inside the visible width. Example: with ActualWidth 400 and the
        /// right splitter at 420, the splitter is clamped to 390. The first position from before
        /// any clamping is saved and then restored once the width allows it again, and only then.
        /// </summary>
        private void gridPane_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.RightVerticalSplitterPos > this.control.ActualWidth - 10)
            {
                // Only the first over-limit value is saved, so repeated shrinking still restores
                // the user's original position.
                if (!savedRightSplitterPos.HasValue)
                {
                    savedRightSplitterPos = RightVerticalSplitterPos;
                }
                this.RightVerticalSplitterPos = this.control.ActualWidth - 10;
            }
            else if (savedRightSplitterPos.HasValue && savedRightSplitterPos.Value <= this.control.ActualWidth - 10)
            {
                // Restores only once the saved value fits; e.g. a saved 420 comes back when
                // ActualWidth reaches 430.
                this.RightVerticalSplitterPos = savedRightSplitterPos.Value;
                savedRightSplitterPos = null;
            }
            // Runs after the right clamp, so it compares against the already adjusted right
            // position; e.g. right at 390 gives a left limit of 360.
            if (this.LeftVerticalSplitterPos > this.RightVerticalSplitterPos - WIDTH_MIN_LEFT)
            {
                if (!savedLeftSplitterPos.HasValue)
                {
                    savedLeftSplitterPos = LeftVerticalSplitterPos;
                }
                this.LeftVerticalSplitterPos = this.RightVerticalSplitterPos - WIDTH_MIN_LEFT;
            }
            else if (savedLeftSplitterPos.HasValue && savedLeftSplitterPos.Value <= this.RightVerticalSplitterPos - WIDTH_MIN_LEFT)
            {
                this.LeftVerticalSplitterPos = savedLeftSplitterPos.Value;
                savedLeftSplitterPos = null;
            }

            // Caps the column at the same limit as the clamp; Math.Max keeps the cap at 0 when the
            // control is narrower than 10 pixels.
            this.gridMainPane.ColumnDefinitions[0].MaxWidth = Math.Max(0, control.ActualWidth - 10);
        }

        public double[] ExportPosition()
        {
            // Order is left then right, matching what ImportPosition reads.
            return new double[]
            {
                LeftVerticalSplitterPos,RightVerticalSplitterPos
            };
        }

        public void ImportPosition(double[] positions)
        {
            // Any array that is null or not exactly two long is ignored; negative entries are then
            // dropped one by one by the setters.
            if (positions != null && positions.Length == 2)
            {
                this.LeftVerticalSplitterPos = positions[0];
                this.RightVerticalSplitterPos = positions[1];
            }
        }
    }
}
