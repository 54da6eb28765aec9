/*
 * Holds page layout values: margin, padding, font size and family default to 20, 5, 10 and Arial,
 * while page size and culture start unset.
 */
using System.Globalization;

namespace BT910.Services;

internal class PreviewSettings
{
    public int Margin { get; set; } = 20;

    public int TextPadding { get; set; } = 5;
    public int FontSize { get; set; } = 10;
    public string FontFamily { get; set; } = "Arial";
    public int WidthPerPage { get; set; }
    public int HeightPerPage { get; set; }
    public CultureInfo Culture { get; set; }
}
