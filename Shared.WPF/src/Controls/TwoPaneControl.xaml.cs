using Shared.Core.Models;
using System.Windows;
using System.Windows.Controls;

namespace Shared.WPF.Controls
{
    /// <summary>
    /// Two panes side by side with a splitter between them.
    /// </summary>
    public partial class TwoPaneControl : UserControl, IPosition
    {
        public TwoPaneControl()
        {
            InitializeComponent();
        }

        public Grid LeftPane { get { return this.gridLeftPane; } }

        public Grid RightPane { get { return this.gridRightPane; } }

        public double VerticalSplitterPos
        {
            get { return this.gridMainPane.ColumnDefinitions[0].ActualWidth; }
            set
            {
                if (value >= 0)
                {
                    this.gridMainPane.ColumnDefinitions[0].Width = new GridLength(value);
                }
            }
        }

        public double[] ExportPosition()
        {
            return new double[] { VerticalSplitterPos };
        }

        /// <summary>
        /// The array must be [splitter] as produced by ExportPosition; anything else is ignored.
        /// </summary>
        public void ImportPosition(double[] positions)
        {
            if (positions != null && positions.Length == 1)
            {
                this.VerticalSplitterPos = positions[0];
            }
        }
    }
}
