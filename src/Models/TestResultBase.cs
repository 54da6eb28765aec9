/*
 * Base for test-result models: it provides a shared status text mapping and enum parsing, and each
 * subclass converts itself to its own DTO type.
 */
using BT910.Extensions;
using BT910.Resources.Locale;
using System;
using System.Collections.Generic;

namespace BT910.Models
{
    internal abstract class TestResultBase<TDto>
    {
        internal const string IR_HIGH = "IR_HIGH";

        /// <summary>
        /// Rebuilt on every access, so the text follows the current language.
        /// </summary>
        internal Dictionary<string, string> statusTextMapping => new Dictionary<string, string>
        {
            { IR_HIGH, Translator.getCurrentValue(nameof(ResTexts.resSystemTestResult_High)) },
        };

        internal TEnum ConvertToEnum<TEnum>(string value)
        {
            return (TEnum)Enum.Parse(typeof(TEnum), value.Trim());
        }

        internal abstract TDto ConvertToDto();
    }
}
