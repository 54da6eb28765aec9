/*
 * Converts BT910Protocol's enum values to display texts and back. The texts come from each value's
 * Description attribute and are cached per enum type by LoadLocalizations, which the EnumTexts
 * getter runs on first use. The cache keeps the texts of the culture that was current when it was
 * built until LoadLocalizations runs again. getCurrentValue reads resource strings directly, with
 * no cache.
 */
using BT910.Models;
using BT910.Resources.Locale;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace BT910
{
    internal static class Translator
    {
        // {enum type, {value, text}} of BT910Protocol's enums in the current culture
        private static Dictionary<Type, Dictionary<Enum, string>> _enumTexts;

        private static Dictionary<Type, Dictionary<Enum, string>> EnumTexts
        {
            get
            {
                if (_enumTexts == null)
                {
                    LoadLocalizations();
                }
                return _enumTexts;
            }
        }

        public static string getCurrentValue(string key)
        {
            return ResTexts.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);
        }

        public static void LoadLocalizations()
        {
            // Only enums nested in BT910Protocol are cached; for any other enum,
            // ConvertEnumToLocalizeString reads the attribute on each call.
            _enumTexts = typeof(BT910Protocol).GetNestedTypes().Where(t => t.IsEnum).ToDictionary(
                t => t,
                t => Enum.GetValues(t).Cast<Enum>().ToDictionary(v => v, GetEnumText));
        }

        private static string GetEnumText(Enum value)
        {
            // A value with no named member, such as an undefined number, has no field, so its
            // ToString text, the number itself, is returned.
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        public static string ConvertEnumToLocalizeString(object value, Type enumType)
        {
            if (EnumTexts.TryGetValue(enumType, out var texts) && texts.TryGetValue((Enum)value, out var text))
            {
                return text;
            }
            return GetEnumText((Enum)value);
        }

        public static TEnum ConvertToEnum<TEnum>(string text) where TEnum : struct, Enum
        {
            foreach (TEnum value in Enum.GetValues<TEnum>())
            {
                // The input is trimmed and compared with each value's text ignoring case, so
                // "recharge & retest" finds RechargeAndRetest. A null input matches nothing here,
                // and then text.Trim() throws.
                if (string.Equals(ConvertEnumToLocalizeString(value, typeof(TEnum)), text?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }
            // a name or a number
            return Enum.Parse<TEnum>(text.Trim(), true);
        }

        public static List<KeyValuePair<string, int>> GetEnumByString(string text)
        {
            // Several enums can share one text: "yes" yields three pairs, each made of the enum's
            // type name and the value's number. Only whole texts match.
            return EnumTexts.SelectMany(type => type.Value
                    .Where(pair => string.Equals(pair.Value, text?.Trim(), StringComparison.OrdinalIgnoreCase))
                    .Select(pair => new KeyValuePair<string, int>(type.Key.Name, Convert.ToInt32(pair.Key))))
                .ToList();
        }
    }
}
