/*
 * Renders a list of row objects as a bordered text table onto page-sized bitmaps for a print
 * preview. Print passes the page size to GeneratePreviewImage. That method takes column headers
 * from the first item's properties and sizes each column from its widest header or cell text, up
 * to an equal share of the page. It then centres the table and walks the items, measuring each row
 * before drawing it. When a row would cross the bottom margin, it starts a new DrawingVisual and
 * repeats the headers. Each finished page is closed and rasterised, and progress is pushed through
 * ProgressChanged as a whole percentage.
 */
using BT910.Extensions;
using BT910.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BT910.Services
{
    internal class PrintService
    {
        //類似事件（Event）但比事件（Event）更靈活
        //一般 Event 要知道發生什麼事情（委派），而 Action 只要知道怎麼做就好 
        // 1 建立 Action
        public static System.Action<int> ProgressChanged { get; set; }
        /// <summary>
        /// Returns one bitmap per page, or null when anything throws; the message is logged, not
        /// rethrown. An empty selection yields no headers, so the column-width division by a zero
        /// column count throws and also ends in null.
        /// </summary>
        internal static List<BitmapSource>? Print(IEnumerable<object> dataSelected, int PrintableAreaWidth, int PrintableAreaHeight)
        {
            try
            {
                // 硬體規格
                int WidthPerPage = PrintableAreaWidth;//頁面寬度
                int HeightPerPage = PrintableAreaHeight;//頁面高度
                return GeneratePreviewImage(dataSelected, WidthPerPage, HeightPerPage);
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return null;
            }
        }
        #region Generate Preview Image
        /// <summary>
        /// Page state lives in drawingVisual, drawingContext and currentHeight. The context stays
        /// open while rows are added and is closed only inside CreateBitmapFromDrawing, so a page
        /// must be rasterised before a new visual replaces it. The last open page is flushed after
        /// the loop.
        /// </summary>
        private static List<BitmapSource> GeneratePreviewImage(IEnumerable<object> dataSelected, int widthPerPage, int heightPerPage)
        {
            // Initialize print settings
            PreviewSettings settings = new PreviewSettings()
            {
                Culture = System.Threading.Thread.CurrentThread.CurrentCulture,
                WidthPerPage = widthPerPage,
                HeightPerPage = heightPerPage
            };
            // Calculate headers and column widths
            List<string> headers = GetHeaders(dataSelected);
            var items = dataSelected.ToList();
            var columnWidths = CalculateColumnWidths(headers, items, settings);
            int totalColumnWidth = columnWidths.Sum();
            // Column widths are fixed once, so every page uses the same x positions; for an
            // 800-unit page and columns summing to 600, the table starts at x = 100.
            int startAxisX = (settings.WidthPerPage - totalColumnWidth) / 2; // Center the content
            // Prepare for drawing
            // Draw headers and data
            List<BitmapSource> previewImage = new List<BitmapSource>();
            DrawingVisual drawingVisual = new();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            int currentHeight = settings.Margin;
            int currentRow = 0;
            DrawInitialPage(drawingContext, headers, columnWidths, startAxisX, ref currentHeight, ref currentRow, settings);
            #region variables for progress bar
            int progressCount = 1;
            int totalDataCount = items.Count;
            int lastReportedProgress = 0; // 上次報告的進度百分比
            #endregion
            foreach (var item in items)
            {
                // The height is measured before the page check, so a row that would cross the
                // bottom margin moves whole onto the next page instead of being split.
                int rowHeight = CalculateCellHeight(item, headers.Count, columnWidths, settings);
                if (IsNewPageNeeded(currentHeight, rowHeight, settings))
                {
                    // Rasterises the finished page, then gives the fresh visual its white
                    // background and header row before the pending row is drawn.
                    previewImage.Add(CreateBitmapFromDrawing(drawingVisual, drawingContext, settings));
                    drawingVisual = new DrawingVisual();
                    drawingContext = drawingVisual.RenderOpen();
                    currentHeight = settings.Margin;
                    currentRow = 0;
                    DrawInitialPage(drawingContext, headers, columnWidths, startAxisX, ref currentHeight, ref currentRow, settings);
                }
                DrawDataRow(drawingContext, item, headers, columnWidths, startAxisX, rowHeight, ref currentHeight, settings);
                // The count is 1-based, so the last item gives exactly 100; with 4 items the
                // callbacks are 25, 50, 75 and 100. With many items, repeated percentages are
                // suppressed.
                int progressPercent = (int)((progressCount / (double)totalDataCount) * 100);
                // 只有當進度百分比改變時才報告
                if (progressPercent != lastReportedProgress)
                {

                    ProgressChanged?.Invoke(progressPercent);
                    lastReportedProgress = progressPercent;
                }
                progressCount++;
                currentRow++;
            }
            previewImage.Add(CreateBitmapFromDrawing(drawingVisual, drawingContext, settings));
            return previewImage;
        }
        #region calculate column width
        /// <summary>
        /// Each column's text may use at most an equal share of the width inside both margins, and
        /// padding is then added on both sides. For example, page 800, margin 20 and 4 columns give
        /// a 190-unit text cap.
        /// </summary>
        private static List<int> CalculateColumnWidths(List<string> headers, List<object> items, PreviewSettings settings)
        {
            var columnCount = headers.Count;
            var maximumColumnWidth = (settings.WidthPerPage - 2 * settings.Margin) / columnCount; // width of a cell

            var columnWidths = new List<int>();
            for (int colIndex = 0; colIndex < columnCount; colIndex++)
            {
                var baseWidth = CalculateMaxColumnWidth(headers[colIndex], items, colIndex, maximumColumnWidth, settings);
                columnWidths.Add(baseWidth + 2 * settings.TextPadding);
            }
            return columnWidths;
        }
        /// <summary>
        /// Starts from the header width and scans every item, but returns the cap as soon as any
        /// text reaches it, since no wider result is possible.
        /// </summary>
        private static int CalculateMaxColumnWidth(string header, List<object> items, int colIndex, int maximumColumnWidth, PreviewSettings settings)
        {
            int maxWidth = MeasureTextWidth(header, maximumColumnWidth, settings);
            if (maxWidth >= maximumColumnWidth)
            {

                return maximumColumnWidth;
            }

            int baseWidth = maxWidth;
            foreach (var item in items)
            {
                // item[0] is Isselected and should not be count
                // item[1] is id and should not be count
                int width = MeasureTextWidth(item.GetType().GetProperties()[colIndex + 2].GetValue(item)?.ToString() ?? string.Empty, maximumColumnWidth, settings);
                if (width >= maximumColumnWidth)
                {
                    return maximumColumnWidth;
                }
                baseWidth = Math.Max(baseWidth, width);
            }
            return baseWidth;
        }
        /// <summary>
        /// Lays the text out wrapped at the cap less both paddings and rounds the width up to whole
        /// units.
        /// </summary>
        private static int MeasureTextWidth(string text, int maxWidth, PreviewSettings settings)
        {
            var formattedText = CreateFormattedText(text,
                maxWidth - 2 * settings.TextPadding,
                settings
                );

            // Culture names starting with zh use the width of the wrapped layout including
            // trailing spaces; others use MinWidth, the widest piece that cannot be broken
            // further.
            if (settings.Culture.Name.StartsWith("zh") == true)
            {
                return (int)Math.Ceiling(formattedText.WidthIncludingTrailingWhitespace);
            }
            else
            {
                return (int)Math.Ceiling(formattedText.MinWidth);
            }
        }
        /// <summary>
        /// Used when one unbreakable run is wider than the cell. It inserts a single line break
        /// into the original text, first two characters from the end, and moves it one position
        /// earlier each pass until MinWidth fits. For an 8-character word, the break is tried after
        /// the 6th, then the 5th, then the 4th character. If MinWidth grows compared with the
        /// previous pass, the previous split is returned.
        /// </summary>
        private static FormattedText ForceTextOverflow(string originalText, double maxWidth, PreviewSettings settings)
        {
            var originalLength = originalText.Length;
            int minLength = originalLength - 1;
            double minWidth = double.MaxValue;

            string previousText = originalText;
            FormattedText formattedText = CreateFormattedText(originalText, maxWidth, settings);

            while (formattedText.MinWidth > maxWidth)
            {
                minLength--;
                // Text of one or two characters reaches this at once and comes back unbroken.
                if (minLength <= 0)
                {
                    return CreateFormattedText(originalText, maxWidth, settings);
                }
                string wrappedText = originalText.Insert(minLength, Environment.NewLine);
                formattedText = CreateFormattedText(wrappedText, maxWidth, settings);
                if (formattedText.MinWidth > minWidth)
                {
                    return CreateFormattedText(previousText, maxWidth, settings);
                }
                minWidth = formattedText.MinWidth;
                previousText = wrappedText;
            }
            return formattedText;
        }
        #endregion

        #region create draw context.
        /// <summary>
        /// All measuring and drawing builds text here, so widths, heights and drawn text share one
        /// culture, font and size. MaxTextWidth makes the text wrap, and pixelsPerDip 1 agrees with
        /// the 96-DPI page bitmap.
        /// </summary>
        private static FormattedText CreateFormattedText(string text, double maxWidth, PreviewSettings settings)
        {
            return new FormattedText(
                text,
                settings.Culture,
                FlowDirection.LeftToRight,
                new Typeface(settings.FontFamily),
                settings.FontSize,
                Brushes.Black,
                1)
            {
                MaxTextWidth = maxWidth
            };
        }
        /// <summary>
        /// Fills the whole page white, since unrendered bitmap areas are transparent, then draws
        /// the header row at currentHeight and moves currentHeight below it.
        /// </summary>
        private static void DrawInitialPage(DrawingContext drawingContext, List<string> headers, List<int> columnWidths, int startAxisX, ref int currentHeight, ref int currentRow, PreviewSettings settings)
        {
            // Draw page background
            drawingContext.DrawRectangle(Brushes.White, null, new Rect(0, 0, settings.WidthPerPage, settings.HeightPerPage));

            // Draw headers
            DrawHeaders(drawingContext, headers, columnWidths, startAxisX, ref currentHeight, settings);

            currentRow++;
        }
        private static void DrawHeaders(DrawingContext drawingContext, List<string> headers, List<int> columnWidths, int startAxisX, ref int currentHeight, PreviewSettings settings)
        {
            int startX = startAxisX;
            int headerHeight = CalculateHeaderHeight(headers, columnWidths, settings);

            for (int i = 0; i < headers.Count; i++)
            {
                DrawHeaderCell(drawingContext, headers[i], columnWidths[i], startX, currentHeight, headerHeight, settings);
                startX += columnWidths[i];
            }

            currentHeight += headerHeight;
        }
        /// <summary>
        /// Wraps each header exactly as DrawHeaderCell will, including the forced break, so the
        /// shared row height fits the tallest drawn header plus top and bottom padding.
        /// </summary>
        private static int CalculateHeaderHeight(List<string> headers, List<int> columnWidths, PreviewSettings settings)
        {
            int height = 0;
            for (int i = 0; i < headers.Count; i++)
            {
                var header = CreateFormattedText(headers[i], columnWidths[i] - 2 * settings.TextPadding, settings);
                if (header.MinWidth > header.MaxTextWidth)
                {
                    header = ForceTextOverflow(headers[i], columnWidths[i] - 2 * settings.TextPadding, settings);
                }
                height = Math.Max(height, (int)header.Height);
            }
            return height + 2 * settings.TextPadding;
        }
        private static void DrawHeaderCell(DrawingContext drawingContext, string headerText, int columnWidth, int x, int y, int height, PreviewSettings settings)
        {
            Rect cellRect = new Rect(x, y, columnWidth, height);
            drawingContext.DrawRectangle(Brushes.LightGray, new Pen(Brushes.Black, 1), cellRect);

            var formattedHeader = CreateFormattedText(headerText, columnWidth - 2 * settings.TextPadding, settings);
            if (formattedHeader.MinWidth > formattedHeader.MaxTextWidth)
            {
                formattedHeader = ForceTextOverflow(headerText, columnWidth - 2 * settings.TextPadding, settings);
            }
            drawingContext.DrawText(formattedHeader, new System.Windows.Point(x + settings.TextPadding, y + settings.TextPadding));
        }
        private static void DrawDataRow(DrawingContext drawingContext, object item, List<string> headers, List<int> columnWidths, int startAxisX, int cellHeight, ref int currentHeight, PreviewSettings settings)
        {
            PropertyInfo[] properties = item.GetType().GetProperties();
            int startX = startAxisX;
            // Draw row cells
            for (int colIndex = 0; colIndex < headers.Count; colIndex++)
            {
                // Uses the same positional read as CalculateMaxColumnWidth, so each cell pairs
                // with its header by index.
                string cellText = properties[colIndex + 2].GetValue(item)?.ToString() ?? string.Empty;
                DrawDataCell(drawingContext, cellText, columnWidths[colIndex], startX, currentHeight, cellHeight, settings);
                startX += columnWidths[colIndex];
            }

            currentHeight += cellHeight;
        }
        /// <summary>
        /// Wraps each cell the way DrawDataCell does, so the tallest text plus padding fits inside
        /// every drawn rectangle of the row.
        /// </summary>
        private static int CalculateCellHeight(object item, int columnCount, List<int> columnWidths, PreviewSettings settings)
        {
            int height = 0;
            PropertyInfo[] properties = item.GetType().GetProperties();

            for (int colIndex = 0; colIndex < columnCount; colIndex++)
            {
                string cellText = properties[colIndex + 2].GetValue(item)?.ToString() ?? string.Empty;
                var cell = CreateFormattedText(cellText, columnWidths[colIndex] - 2 * settings.TextPadding, settings);
                if (cell.MinWidth > cell.MaxTextWidth)
                {
                    cell = ForceTextOverflow(cellText, columnWidths[colIndex] - 2 * settings.TextPadding, settings);
                }
                height = Math.Max(height, (int)cell.Height);
            }

            return height + 2 * settings.TextPadding;
        }
        private static void DrawDataCell(DrawingContext drawingContext, string cellText, int columnWidth, int x, int y, int height, PreviewSettings settings)
        {
            Rect cellRect = new Rect(x, y, columnWidth, height);
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Black, 1), cellRect);

            // Draw cell text
            var formattedText = CreateFormattedText(cellText, columnWidth - settings.TextPadding * 2, settings);
            if (formattedText.MinWidth > formattedText.MaxTextWidth)
            {
                formattedText = ForceTextOverflow(cellText, columnWidth - settings.TextPadding * 2, settings);
            }
            drawingContext.DrawText(formattedText, new System.Windows.Point(x + settings.TextPadding, y + settings.TextPadding));
        }
        /// <summary>
        /// For a 1000-unit page with margin 20, current height 900 and row 80, the sum is exactly
        /// 1000, so the row goes to a new page.
        /// </summary>
        private static bool IsNewPageNeeded(int currentHeight, int rowHeight, PreviewSettings settings)
        {
            return currentHeight + rowHeight + settings.Margin >= settings.HeightPerPage;
        }
        /// <summary>
        /// Closing first commits the drawing commands; rendering at 96 DPI makes the bitmap exactly
        /// WidthPerPage by HeightPerPage pixels.
        /// </summary>
        private static BitmapSource CreateBitmapFromDrawing(DrawingVisual drawingVisual, DrawingContext drawingContext, PreviewSettings settings)
        {
            drawingContext.Close();
            //RenderTargetBitmap target的大小是為100x24 32bits unit 每個pixel含有4個byte ,那麼需要4*100*24 bytes這麼大的記憶體空間去存他。
            //當target的空間超過virtual memory 的大小時，rendering就會失敗。
            RenderTargetBitmap previewBitmapSource = new RenderTargetBitmap(settings.WidthPerPage, settings.HeightPerPage, 96d, 96d, PixelFormats.Pbgra32);
            previewBitmapSource.Render(drawingVisual);
            return previewBitmapSource;
        }
        private static List<string> GetHeaders(IEnumerable<object> dataSelected)
        {
            List<string> headers = new List<string>();


            if (dataSelected.Any())
            {

                // Headers come from the first item's runtime type only, in reflection order,
                // labelled by LocalizationDescriptionAttribute or else the property name.
                dataSelected.First().GetType().GetProperties().ToList()
                .ForEach(p =>
                {
                    if (p.Name == "IsSelected" || p.Name == "ID") return;
                    string description = p.GetCustomAttribute<LocalizationDescriptionAttribute>()?.Description ?? p.Name;
                    headers.Add(description);
                });
            }
            return headers;
        }
        #endregion
        public PrintService()
        {
        }
        #endregion
    }
}
