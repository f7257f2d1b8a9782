using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// Lays a report (a FlowDocument) out on pages of the definition's size and margins, leaving room for its header
    /// and footer, and draws on each page the watermark (behind the text), the header (its visual and the logo) and
    /// the footer (its image and text). The parts draw relative to the top left margin corner, with the bounds of the
    /// area inside the margins and the page's index. With a page range, only those pages (1-based) are given.
    /// </summary>
    public class DocumentPaginatorWrapper : DocumentPaginator
    {
        #region Definition

        public class Definition
        {
            public Definition(Size pageSize, Thickness margins)
            {
                PageSize = pageSize;
                Margins = margins;
            }

            public Size PageSize { get; set; }

            public Thickness Margins { get; private set; }

            public bool RepeatTableHeaders { get; set; }

            public double HeaderHeight { get; set; }

            public double FooterHeight { get; set; }

            public Func<ContainerVisual> HeaderVisual { get; set; }

            public Action<DrawingContext, Rect, int> Logo { get; set; }

            public Action<DrawingContext, Rect, int> FooterImage { get; set; }

            public Action<DrawingContext, Rect, int> Footer { get; set; }

            public Action<DrawingContext, Rect, int> Watermark { get; set; }

            internal Rect Bounds
            {
                get
                {
                    return new Rect(Margins.Left, Margins.Top, PageSize.Width - Margins.Left - Margins.Right,
                        PageSize.Height - Margins.Top - Margins.Bottom);
                }
            }
        }

        #endregion

        #region Declarations

        private readonly Definition _definition;
        private readonly DocumentPaginator _paginator;
        private readonly int _firstPage;
        private readonly int _lastPage = int.MaxValue;

        #endregion

        public DocumentPaginatorWrapper(FlowDocument document, Definition definition)
        {
            _definition = definition;
            document.PageWidth = definition.PageSize.Width;
            document.PageHeight = definition.PageSize.Height;
            document.ColumnWidth = double.PositiveInfinity;
            document.PagePadding = new Thickness(definition.Margins.Left, definition.Margins.Top + definition.HeaderHeight,
                definition.Margins.Right, definition.Margins.Bottom + definition.FooterHeight);
            _paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            _paginator.PageSize = definition.PageSize;
        }

        public DocumentPaginatorWrapper(FlowDocument document, Definition definition, PageRange pageRange)
            : this(document, definition)
        {
            _firstPage = Math.Max(0, pageRange.PageFrom - 1);
            if (pageRange.PageTo > 0)
            {
                _lastPage = pageRange.PageTo - 1;
            }
        }

        #region DocumentPaginator Members

        public override DocumentPage GetPage(int pageNumber)
        {
            int index = pageNumber + _firstPage;
            DocumentPage page = _paginator.GetPage(index);
            Rect bounds = _definition.Bounds;
            Vector origin = new Vector(bounds.Left, bounds.Top);

            ContainerVisual result = new ContainerVisual();
            result.Children.Add(DrawPart(_definition.Watermark, bounds, index, origin));
            result.Children.Add(page.Visual);
            if (_definition.HeaderVisual != null)
            {
                ContainerVisual header = _definition.HeaderVisual();
                if (header != null)
                {
                    ContainerVisual placed = new ContainerVisual { Offset = origin };
                    placed.Children.Add(header);
                    result.Children.Add(placed);
                }
            }
            result.Children.Add(DrawPart(_definition.Logo, bounds, index, origin));
            result.Children.Add(DrawPart(_definition.FooterImage, bounds, index, origin));
            result.Children.Add(DrawPart(_definition.Footer, bounds, index, origin));

            return new DocumentPage(result, _definition.PageSize, page.BleedBox, page.ContentBox);
        }

        public override bool IsPageCountValid
        {
            get { return _paginator.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return Math.Max(0, Math.Min(_paginator.PageCount - 1, _lastPage) - _firstPage + 1); }
        }

        public override Size PageSize
        {
            get { return _definition.PageSize; }
            set
            {
                _definition.PageSize = value;
                _paginator.PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return _paginator.Source; }
        }

        public override void ComputePageCount()
        {
            _paginator.ComputePageCount();
        }

        #endregion

        #region Private Methods

        private static DrawingVisual DrawPart(Action<DrawingContext, Rect, int> draw, Rect bounds, int pageNo, Vector origin)
        {
            DrawingVisual visual = new DrawingVisual { Offset = origin };
            if (draw != null)
            {
                using (DrawingContext context = visual.RenderOpen())
                {
                    draw(context, bounds, pageNo);
                }
            }
            return visual;
        }

        #endregion
    }
}
