/*
 * Lets WPF's render pass draw a print item: when the control is rendered, it hands its drawing
 * context and the item to the assigned print helper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Shared.Print;

namespace Shared.Control
{
    /// <summary>
    /// RenderControl.xaml の相互作用ロジック
    /// </summary>
    public partial class RenderControl : UserControl
    {
        public PrintHelper? PrinterHelper { get; set; }
        public object? PrintItem { get; set; }

        public RenderControl()
        {
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Both properties must be set before rendering; if either is null, only the base
            // rendering runs and nothing is printed into the control.
            if (PrinterHelper != null && PrintItem != null)
            {
                PrinterHelper.Draw(drawingContext, PrintItem);
            }
        }

    }

}
