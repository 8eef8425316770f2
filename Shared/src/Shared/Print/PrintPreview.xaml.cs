/*
 * Window that shows a paginated document. The document becomes its DataContext, so the XAML viewer
 * can bind to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Shared.Print
{
    /// <summary>
    /// PrintPreview.xaml の相互作用ロジック
    /// </summary>
    public partial class PrintPreview : Window
    {
        public PrintPreview(IDocumentPaginatorSource document)
        {
            InitializeComponent();
            this.DataContext = document;
        }
    }
}
