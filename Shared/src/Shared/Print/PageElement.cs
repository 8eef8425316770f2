using System.Windows;
using System.Windows.Media;

namespace Shared.Print
{
    /// <summary>
    /// One printed ticket page: renders its list item with the helper's layouts.
    /// </summary>
    public class PageElement : FrameworkElement
    {
        private readonly object _item;
        private readonly PrintHelper _helper;

        public PageElement(object item, TicketPaginator paginator, PrintHelper helper)
        {
            _item = item;
            _helper = helper;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            _helper.Draw(drawingContext, _item);
        }
    }
}
