/*
 * Splits a list of items into pages, one ticket per item, for PrintHelper's print and preview
 * paths. The constructor takes the page size from the ticket's media size and the imageable area
 * from the queue's capabilities. GetPage then lays out a PageElement for the requested item,
 * passing in this paginator and the helper so the page can draw through PrintHelper.
 */
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Documents;

namespace Shared.Print
{
    public class TicketPaginator : DocumentPaginator
    {
        PrintTicket m_ticket;
        PrintHelper m_PrintHelper;
        List<object> m_listItems;
        public PrintTicket PrintTicket
        {
            get
            {
                return m_ticket;
            }
            set
            {
                m_ticket = value;
            }
        }

        PrintQueue m_printQueue;
        public PrintQueue PrintQueue
        {
            get
            {
                return m_printQueue;
            }
            set
            {
                m_printQueue = value;
            }
        }

        PageImageableArea m_ImageableArea;
        public PageImageableArea ImageableArea
        {
            get { return m_ImageableArea; }
            set { m_ImageableArea = value; }
        }

        Size m_PageSize;

        public TicketPaginator(List<object> listItems, PrintQueue queue, PrintTicket ticket, PrintHelper helper)
        {
            m_listItems = listItems;
            m_PrintHelper = helper;
            this.PrintQueue = queue;
            this.PrintTicket = ticket;

            // Queries the printer's capabilities once per paginator and keeps the imageable area
            // for the pages to read.
            var capabilities = queue.GetPrintCapabilities();
            this.ImageableArea = capabilities.PageImageableArea;
            // PageMediaSize is in units of 1/96 inch, so an A4 ticket gives about 793.7 x 1122.5.
            this.PageSize = new Size
            {
                Width = ticket.PageMediaSize.Width.Value,
                Height = ticket.PageMediaSize.Height.Value
            };
        }


        public override bool IsPageCountValid
        {
            get
            {
                return true;
            }
        }

        public override int PageCount
        {
            get
            {
                // Each item is one page and a null list gives zero pages, so the count is known in
                // advance and always reported valid.
                if (m_listItems is not null)
                    return m_listItems.Count;
                else
                    return 0;
            }
        }

        public override Size PageSize
        {
            get
            {
                return m_PageSize;
            }
            set
            {
                m_PageSize = value;
            }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            // pageNumber is zero-based and indexes the item list directly: page 0 prints the first
            // item.
            var page = new PageElement(m_listItems[pageNumber], this, this.m_PrintHelper);
            // Measured and arranged at the full page size, so the element has its layout before
            // DocumentPage renders it.
            page.Measure(this.PageSize);
            page.Arrange(new Rect(new Point(0, 0), this.PageSize));
            return new DocumentPage(page);
        }

        public override IDocumentPaginatorSource Source
        {
            get
            {
                // No source document backs this paginator.
                return null;
            }
        }
    }
}
