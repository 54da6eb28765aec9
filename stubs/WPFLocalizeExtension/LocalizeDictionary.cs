// Stand-in for WPFLocalizeExtension's LocalizeDictionary: the WPFLocalizeExtension package is not served here.
// It holds only what this program calls: the one Instance and the Culture that DQAService.ChangeCulture sets.
using System.Globalization;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;
    }
}
