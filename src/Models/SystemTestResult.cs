/*
 * Holds one system test result for display, filled from a decoded raw record, from a
 * SystemTestResultDto, or through its string properties. Coded fields are stored as BT910Protocol
 * enums. Their setters take a numeric code or other text passed to Translator.ConvertToEnum, and
 * their getters return localized labels. Voltage and time setters format numbers once, adding a V
 * or (s) suffix, and keep unparseable text as given. The DTO constructor and ConvertToDto copy
 * backing values directly, bypassing the setters and the "--.--" display rule.
 */
using BT910.Attributes;
using BT910.Dtos;
using BT910.Extensions;
using BT910.Models;
using BT910.Resources.Locale;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BT910.Models
{
    /// <summary>
    /// TestResultConfig links this class to the SystemTest property prefix, its display name key
    /// and SystemTestResultDto.
    /// </summary>
    [LocalizationDescription(nameof(ResTexts.resReport_SystemTest), typeof(ResTexts))]
    [TestResultConfig(
        PropertyPrefix = nameof(BT910Protocol.TestType.SystemTest),
        DisplayNameKey = nameof(ResTexts.resReport_SystemTest),
        ResourceType = typeof(ResTexts),
        DtoType = typeof(SystemTestResultDto))]
    internal class SystemTestResult : TestResultBase<SystemTestResultDto>
    {
        /// <summary>
        /// Copied to and from the DTO Id; DecodeSystemTestResult never sets it, so decoded records
        /// keep 0.
        /// </summary>
        public int ID { get; set; }
        public bool IsSelected { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_TestTime), typeof(ResTexts))]
        public string TestTime
        {
            get { return _systemTestDate; }
            // DateTime.TryParse uses the current culture. A parsed value is stored as yyyy/MM/dd
            // HH:mm:ss with invariant formatting; text that fails to parse leaves the previous
            // value unchanged.
            set
            {
                if (DateTime.TryParse(value, out DateTime parsedDate))
                    _systemTestDate = parsedDate.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Stored as an enum; the public TestType string is only a localized view of it.
        /// </summary>
        private BT910Protocol.TestType _testType { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_TestType), typeof(ResTexts))]
        public string TestType
        {
            get => Translator.ConvertEnumToLocalizeString(_testType, typeof(BT910Protocol.TestType));
            set
            {
                // Numeric text, such as "2" giving SystemTest, is parsed as an enum code; any
                // other text goes to Translator.ConvertToEnum. The other enum-backed properties
                // below follow the same pattern.
                if (int.TryParse(value, out _))
                    _testType = ConvertToEnum<BT910Protocol.TestType>(value);
                else
                    _testType = Translator.ConvertToEnum<BT910Protocol.TestType>(value);
            }
        }

        private BT910Protocol.VoltageChannel _voltageChannel { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_VoltageChannel), typeof(ResTexts))]
        public string VoltageChannel
        {
            get => Translator.ConvertEnumToLocalizeString(_voltageChannel, typeof(BT910Protocol.VoltageChannel));
            set
            {
                if (int.TryParse(value, out _))
                    _voltageChannel = ConvertToEnum<BT910Protocol.VoltageChannel>(value);
                else
                    _voltageChannel = Translator.ConvertToEnum<BT910Protocol.VoltageChannel>(value);
            }
        }

        private BT910Protocol.DieselCheck _dieselCheck { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_DieselCheck), typeof(ResTexts))]
        public string DieselCheck
        {
            get => Translator.ConvertEnumToLocalizeString(_dieselCheck, typeof(BT910Protocol.DieselCheck));
            set
            {
                if (int.TryParse(value, out _))
                    _dieselCheck = ConvertToEnum<BT910Protocol.DieselCheck>(value);
                else
                    _dieselCheck = Translator.ConvertToEnum<BT910Protocol.DieselCheck>(value);
            }
        }

        private BT910Protocol.CrankingResult _crankingResult { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_CrankingResult), typeof(ResTexts))]
        public string CrankingResult
        {
            get => Translator.ConvertEnumToLocalizeString(_crankingResult, typeof(BT910Protocol.CrankingResult));
            set
            {
                if (int.TryParse(value, out _))
                    _crankingResult = ConvertToEnum<BT910Protocol.CrankingResult>(value);
                else
                    _crankingResult = Translator.ConvertToEnum<BT910Protocol.CrankingResult>(value);
            }
        }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_CrankingVoltage), typeof(ResTexts))]
        public string CrankingVoltage
        {
            get
            {
                // The getter hides the stored voltage while cranking is NoDetect, so the order in
                // which CrankingResult and CrankingVoltage are assigned does not matter.
                if (_crankingResult == BT910Protocol.CrankingResult.NoDetect)
                    return "--.--";
                else
                    return _crankingVoltage;
            }
            set
            {
                // Parses with the invariant culture and formats with two decimals and a V suffix,
                // so "12.6" becomes "12.60V". An already formatted "12.60V" fails to parse and is
                // kept as is, so reassigning it does not add a second suffix.
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double voltageTest))
                    _crankingVoltage = voltageTest.ToString("F2", CultureInfo.InvariantCulture) + "V";
                else
                    _crankingVoltage = value;
            }
        }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_CrankingTime), typeof(ResTexts))]
        public string CrankingTime
        {
            get { return _crankingTime; }
            set
            {
                // Whole numbers are divided by 1000 and shown with three decimals: "1250" becomes
                // 1.25 and then "1.250(s)". Text that is not an integer, including "1.250(s)", is
                // stored unchanged.
                if (int.TryParse(value, out int crankingTimeData))
                {
                    // 1000.0f makes the division floating point, so 1250 does not truncate to 1.
                    double crankingTime = crankingTimeData / 1000.0f;
                    _crankingTime = crankingTime.ToString("0.000", CultureInfo.InvariantCulture) + "(s)";
                }
                else
                    _crankingTime = value;
            }
        }

        private BT910Protocol.IdleResult _idleResult { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_IdleResult), typeof(ResTexts))]
        public string IdleResult
        {
            get => Translator.ConvertEnumToLocalizeString(_idleResult, typeof(BT910Protocol.IdleResult));
            set
            {
                if (int.TryParse(value, out _))
                    _idleResult = ConvertToEnum<BT910Protocol.IdleResult>(value);
                else
                    _idleResult = Translator.ConvertToEnum<BT910Protocol.IdleResult>(value);
            }
        }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_IdleVoltage), typeof(ResTexts))]
        public string IdleVoltage
        {
            get { return _idleVoltage; }
            set
            {
                // Same two-decimal V formatting as CrankingVoltage, but the getter has no NoDetect
                // placeholder.
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double voltageTest))
                    _idleVoltage = voltageTest.ToString("F2", CultureInfo.InvariantCulture) + "V";
                else
                    _idleVoltage = value;
            }
        }

        private BT910Protocol.LoadResult _loadResult { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_LoadResult), typeof(ResTexts))]
        public string LoadResult
        {
            get => Translator.ConvertEnumToLocalizeString(_loadResult, typeof(BT910Protocol.LoadResult));
            set
            {
                if (int.TryParse(value, out _))
                    _loadResult = ConvertToEnum<BT910Protocol.LoadResult>(value);
                else
                    _loadResult = Translator.ConvertToEnum<BT910Protocol.LoadResult>(value);
            }
        }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_LoadVoltage), typeof(ResTexts))]
        public string LoadVoltage
        {
            get { return _loadVoltage; }
            set
            {
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double voltageTest))
                    _loadVoltage = voltageTest.ToString("F2", CultureInfo.InvariantCulture) + "V";
                else
                    _loadVoltage = value;
            }
        }

        private BT910Protocol.RippleResult _rippleResult { get; set; }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_RippleResult), typeof(ResTexts))]
        public string RippleResult
        {
            get => Translator.ConvertEnumToLocalizeString(_rippleResult, typeof(BT910Protocol.RippleResult));
            set
            {
                if (int.TryParse(value, out _))
                    _rippleResult = ConvertToEnum<BT910Protocol.RippleResult>(value);
                else
                    _rippleResult = Translator.ConvertToEnum<BT910Protocol.RippleResult>(value);
            }
        }

        [LocalizationDescription(nameof(ResTexts.resReportColumn_RippleVoltage), typeof(ResTexts))]
        public string RippleVoltage
        {
            get
            {
                // NoDetect shows "--.--" in place of the stored ripple voltage, which ConvertToDto
                // still saves.
                if (_rippleResult == BT910Protocol.RippleResult.NoDetect)
                    return "--.--";
                else
                    return _rippleVoltage;
            }
            set
            {
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double voltageTest))
                    _rippleVoltage = voltageTest.ToString("F2", CultureInfo.InvariantCulture) + "V";
                else
                    _rippleVoltage = value;
            }
        }

        /// <summary>
        /// Stays empty for decoded records; only the DTO constructor or a direct assignment fills
        /// it.
        /// </summary>
        [LocalizationDescription(nameof(ResTexts.resReportColumn_TestInfo), typeof(ResTexts))]
        public string Note { get; set; } = "";


        /// <summary>
        /// Backing strings start empty, so fields missing from a short record display as blank.
        /// </summary>
        private string _systemTestDate { get; set; } = "";

        private string _crankingVoltage { get; set; } = "";

        private string _crankingTime { get; set; } = "";

        private string _idleVoltage { get; set; } = "";

        private string _loadVoltage { get; set; } = "";

        private string _rippleVoltage { get; set; } = "";

        /// <summary>
        /// Decoding starts from this constructor. Enum fields that are not supplied keep 0, and
        /// TestType is set here because no SystemTestColums position carries a test type.
        /// </summary>
        public SystemTestResult()
        {
            _testType = BT910Protocol.TestType.SystemTest;
        }

        /// <summary>
        /// Values go straight into the backing fields, skipping setter formatting and date parsing,
        /// so DTO strings appear exactly as they were saved.
        /// </summary>
        public SystemTestResult(SystemTestResultDto dto)
        {
            ID = dto.Id;
            Note = dto.Note;
            _testType = dto.TestType;
            _voltageChannel = dto.VoltageChannel;
            _dieselCheck = dto.DieselCheck;
            _crankingResult = dto.CrankingResult;
            _crankingVoltage = dto.CrankingVoltage;
            _crankingTime = dto.CrankingTime;
            _idleResult = dto.IdleResult;
            _idleVoltage = dto.IdleVoltage;
            _loadResult = dto.LoadResult;
            _loadVoltage = dto.LoadVoltage;
            _rippleResult = dto.RippleResult;
            _rippleVoltage = dto.RippleVoltage;
            _systemTestDate = dto.TestTime;
        }

        /// <summary>
        /// Saves backing values, not getter output, so enums stay as enum codes and "--.--" is
        /// never written.
        /// </summary>
        internal override SystemTestResultDto ConvertToDto()
        {
            return new SystemTestResultDto()
            {
                Id = this.ID,
                Note = this.Note,
                TestType = _testType,
                VoltageChannel = _voltageChannel,
                DieselCheck = _dieselCheck,
                CrankingResult = _crankingResult,
                CrankingVoltage = _crankingVoltage,
                CrankingTime = _crankingTime,
                IdleResult = _idleResult,
                IdleVoltage = _idleVoltage,
                LoadResult = _loadResult,
                LoadVoltage = _loadVoltage,
                RippleResult = _rippleResult,
                RippleVoltage = _rippleVoltage,
                TestTime = _systemTestDate
            };
        }

        /// <summary>
        /// Each list position maps to one field through SystemTestColums. A list shorter than 12
        /// leaves later fields at their defaults, and entries past index 11 fall through the switch
        /// unused.
        /// </summary>
        internal static SystemTestResult DecodeSystemTestResult(List<string> data)
        {
            SystemTestResult result = new SystemTestResult();

            for (int i = 0; i < data.Count(); i++)
            {
                // The cast needs no range check: an index beyond the enum becomes an unnamed value
                // that no case matches.
                switch ((BT910Protocol.SystemTestColums)i)
                {
                    case BT910Protocol.SystemTestColums.VoltageChannel: result.VoltageChannel = data[i]; break;
                    case BT910Protocol.SystemTestColums.CrankingResult: result.CrankingResult = data[i]; break;
                    case BT910Protocol.SystemTestColums.CrankingVoltage: result.CrankingVoltage = data[i]; break;
                    case BT910Protocol.SystemTestColums.CrankingTime: result.CrankingTime = data[i]; break;
                    case BT910Protocol.SystemTestColums.IdleResult: result.IdleResult = data[i]; break;
                    case BT910Protocol.SystemTestColums.IdleVoltage: result.IdleVoltage = data[i]; break;
                    case BT910Protocol.SystemTestColums.RippleResult: result.RippleResult = data[i]; break;
                    case BT910Protocol.SystemTestColums.RippleVoltage: result.RippleVoltage = data[i]; break;
                    case BT910Protocol.SystemTestColums.LoadResult: result.LoadResult = data[i]; break;
                    case BT910Protocol.SystemTestColums.LoadVoltage: result.LoadVoltage = data[i]; break;
                    case BT910Protocol.SystemTestColums.DieselCheck: result.DieselCheck = data[i]; break;
                    case BT910Protocol.SystemTestColums.SystemTestDate: result.TestTime = data[i]; break;
                }
            }

            return result;
        }
    }
}
