/*
 * Holds one battery test record and turns raw device strings into display text. Choice values are
 * kept privately as protocol enums and shown as localized strings, while readings are kept as
 * strings with their units added. DecodeBatteryTestResult builds a record from a list of column
 * strings by passing each one through the public setters, so the formatting rules below apply. The
 * DTO constructor and ConvertToDto copy the stored fields directly, so a saved record is loaded
 * back without being reformatted.
 */
using BT910.Attributes;
using BT910.Dtos;
using BT910.Extensions;
using BT910.Resources.Locale;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static BT910.Resources.Locale.ResTexts;

namespace BT910.Models
{
    [LocalizationDescription(nameof(resReport_BatteryTest), typeof(ResTexts))]
    [TestResultConfig(
         PropertyPrefix = "BatteryTest",
         DisplayNameKey = nameof(resReport_BatteryTest),
         ResourceType = typeof(ResTexts),
         DtoType = typeof(BatteryTestResultDto)
    )]
    internal class BatteryTestResult : TestResultBase<BatteryTestResultDto>
    {
        #region 基础属性
        public int ID { get; set; }
        public bool IsSelected { get; set; }

        [LocalizationDescription(nameof(resReportColumn_TestTime), typeof(ResTexts))]
        public string TestTime
        {
            // Stays empty until a value parses, because the field starts as "".
            get => _batteryTestDate;
            set
            {
                // DateTime.TryParse uses the current culture. If the input does not parse, the
                // setter does nothing and the earlier value is kept.
                if (DateTime.TryParse(value, out DateTime dateTime))
                {
                    // With the invariant culture, the "/" and ":" in the pattern always come out
                    // as those exact characters, so the stored time looks the same on every
                    // machine.
                    _batteryTestDate = dateTime.ToString("yyyy/MM/dd HH:mm:ss",CultureInfo.InvariantCulture);
                }
            }
        }

        // 使用 BT910Protocol 定义的数据
        private BT910Protocol.TestType _testType { get; set; }

        [LocalizationDescription(nameof(resReportColumn_TestType), typeof(ResTexts))]
        public string TestType
        {
            // Only the enum is stored, so the text shown follows the active language each time the
            // getter is read.
            get => Translator.ConvertEnumToLocalizeString(_testType, typeof(BT910Protocol.TestType));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _testType = this.ConvertToEnum<BT910Protocol.TestType>(value);
                }
                else
                {
                    _testType = Translator.ConvertToEnum<BT910Protocol.TestType>(value);
                }
            }
        }
        /// <summary>
        /// Until a setter or the DTO constructor assigns it, this holds the enum's default value,
        /// the member whose underlying value is zero.
        /// </summary>
        private BT910Protocol.TestResult _testResult { get; set; }

        [LocalizationDescription(nameof(resReportColumn_Result), typeof(ResTexts))]
        public string TestResult
        {
            get => Translator.ConvertEnumToLocalizeString(_testResult, typeof(BT910Protocol.TestResult));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _testResult = this.ConvertToEnum<BT910Protocol.TestResult>(value);
                }
                else
                {
                    _testResult = Translator.ConvertToEnum<BT910Protocol.TestResult>(value);
                }
            }
        }
        private BT910Protocol.VoltageChannel _voltageChannel { get; set; }

        [LocalizationDescription(nameof(resReportColumn_VoltageChannel), typeof(ResTexts))]
        public string VoltageChannel
        {
            get => Translator.ConvertEnumToLocalizeString(_voltageChannel, typeof(BT910Protocol.VoltageChannel));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _voltageChannel = this.ConvertToEnum<BT910Protocol.VoltageChannel>(value);
                }
                else
                {
                    _voltageChannel = Translator.ConvertToEnum<BT910Protocol.VoltageChannel>(value);
                }
            }
        }
        private BT910Protocol.BatteryType _batteryType { get; set; }

        [LocalizationDescription(nameof(resReportColumn_BatteryType), typeof(ResTexts))]
        public string BatteryType
        {
            get => Translator.ConvertEnumToLocalizeString(_batteryType, typeof(BT910Protocol.BatteryType));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _batteryType = this.ConvertToEnum<BT910Protocol.BatteryType>(value);
                }
                else
                {
                    _batteryType = Translator.ConvertToEnum<BT910Protocol.BatteryType>(value);
                }
            }
        }

        private BT910Protocol.Rating _rating { get; set; }

        [LocalizationDescription(nameof(resReportColumn_Rating), typeof(ResTexts))]
        public string Rating
        {
            get => Translator.ConvertEnumToLocalizeString(_rating, typeof(BT910Protocol.Rating));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _rating = this.ConvertToEnum<BT910Protocol.Rating>(value);
                }
                else
                {
                    _rating = Translator.ConvertToEnum<BT910Protocol.Rating>(value);
                }
            }
        }

        /// <summary>
        /// Capacity is kept exactly as given. Unlike voltage, SOC or SOH, no unit is added.
        /// </summary>
        private string _capacity { get; set; }

        [LocalizationDescription(nameof(resReportColumn_Capacity), typeof(ResTexts))]
        public string Capacity
        {
            get => _capacity;
            set => _capacity = value;
        }

        private BT910Protocol.IsBatteryInVehicle _isBatteryInVehicle { get; set; }

        [LocalizationDescription(nameof(resReportColumn_BatteryInVehicle), typeof(ResTexts))]
        public string IsBatteryInVehicle
        {
            get => Translator.ConvertEnumToLocalizeString(_isBatteryInVehicle, typeof(BT910Protocol.IsBatteryInVehicle));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _isBatteryInVehicle = this.ConvertToEnum<BT910Protocol.IsBatteryInVehicle>(value);
                }
                else
                {
                    _isBatteryInVehicle = Translator.ConvertToEnum<BT910Protocol.IsBatteryInVehicle>(value);
                }
            }
        }

        private BT910Protocol.IsBatteryCharged _isBatteryCharged { get; set; }

        [LocalizationDescription(nameof(resReportColumn_BatteryCharged), typeof(ResTexts))]
        public string IsBatteryCharged
        {
            get => Translator.ConvertEnumToLocalizeString(_isBatteryCharged, typeof(BT910Protocol.IsBatteryCharged));
            set
            {
                //先尝试直接转换数值
                if (int.TryParse(value, out _))
                {
                    _isBatteryCharged = this.ConvertToEnum<BT910Protocol.IsBatteryCharged>(value);
                }
                else
                {
                    _isBatteryCharged = Translator.ConvertToEnum<BT910Protocol.IsBatteryCharged>(value);
                }
            }
        }
        /// <summary>
        /// The "" initializers make the getters return an empty string for fields that were never
        /// set. _measuredCapacity and _capacity have no initializer, so they stay null until they
        /// are assigned.
        /// </summary>
        private string _batteryTestDate { get; set; } = "";//时间点
        private string _measuredVoltage { get; set; } = "";
        private string _soc { get; set; } = "";
        private string _measuredCapacity { get; set; }
        private string _soh { get; set; } = "";
        private string _ir { get; set; } = "";
        /// <summary>
        /// Set only through the Temperature setter or the DTO constructor. The getter localizes it
        /// in the same way as the other enum fields.
        /// </summary>
        private BT910Protocol.Temperature _temperature { get; set; }
        [LocalizationDescription(nameof(resReportColumn_TestInfo), typeof(ResTexts))]
        public string Note { get; set; }  = "";
        #endregion

        [LocalizationDescription(nameof(resReportColumn_MeasuredVoltage), typeof(ResTexts))]
        public string MeasuredVoltage
        {
            get => _measuredVoltage;
            set
            {
                //兼容原格式
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double vol))
                {
                    _measuredVoltage = $"{vol.ToString("F2", CultureInfo.InvariantCulture)}V";
                }
                else
                {
                    _measuredVoltage = value;
                }
            }
        }

        [LocalizationDescription(nameof(resReportColumn_SOC), typeof(ResTexts))]
        public string SOC
        {
            get => _soc;
            set
            {
                //兼容原格式
                if (int.TryParse(value, out int testvalue))
                {
                    _soc = $"{testvalue}%";
                }
                else
                {
                    _soc = value;
                }
            }
        }

        [LocalizationDescription(nameof(resReportColumn_MeasuredCapacity), typeof(ResTexts))]
        public string MeasuredCapacity
        {
            get => _measuredCapacity;
            set => _measuredCapacity = value;
        }

        [LocalizationDescription(nameof(resReportColumn_SOH), typeof(ResTexts))]
        public string SOH
        {
            get => _soh;
            set
            {
                //兼容原格式
                if (int.TryParse(value, out int testvalue))
                {
                    _soh = $"{testvalue}%";
                }
                else
                {
                    _soh = value;
                }
            }
        }

        [LocalizationDescription(nameof(resReportColumn_IR), typeof(ResTexts))]
        public string IR
        {
            get
            {
                // A stored status token, such as the IR_HIGH value written by the setter, is
                // replaced with its text from statusTextMapping. A formatted reading like "4.50mΩ"
                // is not replaced and is returned as it is. ConvertToDto writes _ir rather than
                // this getter, so the DTO keeps the token.
                if (statusTextMapping.TryGetValue(_ir, out var status))
                {
                    return status;
                }
                else
                {
                    return _ir;
                }
            }
            set
            {
                //如果能解析成数字
                if (double.TryParse(value, CultureInfo.InvariantCulture, out double testvalue))
                {
                    // A numeric reading is rounded to two decimals and gets the milliohm unit, so
                    // "4.5" becomes "4.50mΩ".
                    _ir = $"{testvalue.ToString("F2", CultureInfo.InvariantCulture)}mΩ";
                }
                else
                {
                    // The comparison ignores case, so "HIGH" and "High" both map to the IR_HIGH
                    // token. Any other text is stored unchanged.
                    if (value.ToLower() == "high")
                    {
                        _ir = IR_HIGH;
                    }
                    else
                    {
                        _ir = value;
                    }
                }
            }

        }

        [LocalizationDescription(nameof(resReportColumn_Temp), typeof(ResTexts))]
        public string Temperature
        {
            get => Translator.ConvertEnumToLocalizeString(_temperature, typeof(BT910Protocol.Temperature));
            set
            {
                //兼容旧格式
                if (value == ">0")
                {
                    _temperature = BT910Protocol.Temperature.AboveZero;
                }
                else if (value == "<0")
                {
                    _temperature = BT910Protocol.Temperature.BelowZero;
                }
                else
                {
                    _temperature = Translator.ConvertToEnum<BT910Protocol.Temperature>(value);
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BatteryTestResult()
        {
            // DecodeBatteryTestResult has no case for the test type, so this default is the test
            // type of every decoded record.
            _testType = BT910Protocol.TestType.BatteryTest;
        }

        /// <summary>
        /// 从 DTO 构建单个实例
        /// </summary>
        public BatteryTestResult(BatteryTestResultDto dto)
        {
            // Assigns backing fields rather than properties, which skips the parsing setters.
            // Values that were stored already formatted, such as "12.60V" or "85%", come back
            // exactly as they were saved. If the DTO's TestTime is null or unparseable, it is
            // still stored here, because the setter's check does not run.
            ID = dto.Id;
            Note = dto.Note;
            _testType = dto.TestType;
            _testResult = dto.TestResult;
            _voltageChannel = dto.VoltageChannel;
            _batteryType = dto.BatteryType;
            _rating = dto.Rating;
            _capacity = dto.Capacity;
            _isBatteryInVehicle = dto.IsBatteryInVehicle;
            _isBatteryCharged = dto.IsBatteryCharged;
            _measuredVoltage = dto.MeasuredVoltage;
            _soc = dto.SOC;
            _measuredCapacity = dto.MeasuredCapacity;
            _soh = dto.SOH;
            _ir = dto.IR;
            _temperature = dto.Temperature;
            _batteryTestDate = dto.TestTime;
        }

        /// <summary>
        /// 将实例转换为 DTO
        /// </summary>
        internal override BatteryTestResultDto ConvertToDto()
        {
            /*严格按照字段顺序进行映射*/
            return new BatteryTestResultDto
            {
                Id = ID,
                Note = Note,
                TestType = _testType,
                TestResult = _testResult,
                VoltageChannel = _voltageChannel,
                BatteryType = _batteryType,
                Rating = _rating,
                Capacity = _capacity,
                IsBatteryInVehicle = _isBatteryInVehicle,
                IsBatteryCharged = _isBatteryCharged,
                MeasuredVoltage = MeasuredVoltage,
                SOC = SOC,
                MeasuredCapacity = _measuredCapacity,
                SOH = SOH,
                IR = _ir,
                Temperature = _temperature,
                TestTime = TestTime,
            };
        }

        /// <summary>
        /// 解析蓄电池测试结果
        /// </summary>
        internal static BatteryTestResult DecodeBatteryTestResult(List<string> data)
        {
            // Created with the default constructor so that TestType is already BatteryTest before
            // the columns are applied.
            BatteryTestResult result = new BatteryTestResult();

            // A column's position in the list decides which property it fills, because the index
            // is cast to BatteryTestColums. A list shorter than the column set leaves the
            // remaining properties at their defaults.
            for (int i = 0; i < data.Count(); i++)
            {
                // An index that matches no case falls to the default branch, so unknown or extra
                // columns are ignored without an error.
                switch ((BT910Protocol.BatteryTestColums)i)
                {
                    case BT910Protocol.BatteryTestColums.BatteryType:
                        result.BatteryType = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.Voltage:
                        result.MeasuredVoltage = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.VoltageChannel:
                        result.VoltageChannel = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.CCA_Rating:
                        result.Rating = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.SetCCA:
                        result.Capacity = data[i];
                        break;
                    // The tested capacity string is stored verbatim, since MeasuredCapacity has no
                    // parsing setter.
                    case BT910Protocol.BatteryTestColums.TestCCA:
                        result.MeasuredCapacity = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.IR:
                        // Goes through the IR setter, so a numeric value gets the mΩ unit and
                        // "high" becomes the IR_HIGH status token.
                        result.IR = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.TestResult:
                        result.TestResult = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.IsBatteryCharged:
                        result.IsBatteryCharged = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.IsBatteryInVehicle:
                        result.IsBatteryInVehicle = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.SOH:
                        result.SOH = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.SOC:
                        result.SOC = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.Temperature:
                        result.Temperature = data[i];
                        break;
                    case BT910Protocol.BatteryTestColums.BatteryTestDate:
                        // Goes through the TestTime setter. A date string that does not parse
                        // leaves TestTime empty.
                        result.TestTime = data[i];
                        break;
                    default: break;
                }
            }

            // Fields that no column filled keep their initial values: an empty string, null or the
            // enum default, as set in their declarations.
            return result;
        }
    }
}
