// Stand-in for the PdfSharp.Xps converter (not served by any registry): converts the pages of an XPS document into
// a PDF through PDFsharp. WPF renders each fixed page to a bitmap, which fills a PDF page of the same size.
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        // XPS measures in 1/96 inch, PDF in points (1/72 inch); pages are rendered at twice the screen resolution.
        const double XpsUnitsPerInch = 96;
        const double PointsPerInch = 72;
        const double RenderDpi = 192;

        /// <summary>
        /// Writes the pages of one document of the XPS file into a new PDF file.
        /// </summary>
        /// <param name="xpsFilename">The XPS file to read.</param>
        /// <param name="pdfFilename">The PDF file to write.</param>
        /// <param name="docIndex">The index of the document in the XPS file's document sequence.</param>
        public static void Convert(string xpsFilename, string pdfFilename, int docIndex)
        {
            using (XpsDocument xps = new XpsDocument(xpsFilename, FileAccess.Read))
            using (PdfDocument pdf = new PdfDocument())
            {
                FixedDocument document = xps.GetFixedDocumentSequence().References[docIndex].GetDocument(false);
                foreach (PageContent content in document.Pages)
                {
                    FixedPage fixedPage = content.GetPageRoot(false);
                    Size size = new Size(fixedPage.Width, fixedPage.Height);
                    fixedPage.Measure(size);
                    fixedPage.Arrange(new Rect(size));
                    fixedPage.UpdateLayout();

                    RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * RenderDpi / XpsUnitsPerInch),
                        (int)Math.Ceiling(size.Height * RenderDpi / XpsUnitsPerInch), RenderDpi, RenderDpi, PixelFormats.Pbgra32);
                    bitmap.Render(fixedPage);

                    PdfPage page = pdf.AddPage();
                    page.Width = XUnit.FromPoint(size.Width * PointsPerInch / XpsUnitsPerInch);
                    page.Height = XUnit.FromPoint(size.Height * PointsPerInch / XpsUnitsPerInch);

                    using (MemoryStream png = new MemoryStream())
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(bitmap));
                        encoder.Save(png);
                        png.Position = 0;

                        using (XGraphics gfx = XGraphics.FromPdfPage(page))
                        using (XImage image = XImage.FromStream(png))
                        {
                            gfx.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                        }
                    }
                }
                pdf.Save(pdfFilename);
            }
        }
    }
}
