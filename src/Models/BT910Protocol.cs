/*
 * Defines the text commands sent to the tester and the enums that turn numeric codes in downloaded
 * test records into localized labels. The commands are virtual get-only properties that end in
 * LandarenTesterConstants.CR, except the erase success text, so a derived protocol can replace any
 * of them. The column enums give each field's position in a record, and
 * SystemTestResult.DecodeSystemTestResult relies on this for SystemTestColums. The result enums
 * carry explicit code values, which the device's numeric strings are parsed into. Their
 * LocalizationDescription resource keys supply the text that is displayed.
 */
using BT910.Extensions;
using BT910.Resources.Locale;
using System.ComponentModel;

namespace BT910.Models
{
    /// <summary>
    /// BT910Tester creates one instance and hands it to the TransmissionService it builds, so both
    /// use the same command set.
    /// </summary>
    public class BT910Protocol
    {
        #region common

        public virtual string RECEIVE_DATA_COMMAND { get; } = "r^" + LandarenTesterConstants.CR; //*增加"\r"将String变成标准Command

        public virtual string CHECK_DEVICE_IS_LANDAREN_COMMAND { get; } = "zf" + LandarenTesterConstants.CR;

        /// <summary>
        /// Erase request; the success text defined next is the same word without the CR terminator.
        /// </summary>
        public virtual string ERASE_DEVICE_DATA_COMMAND { get; } = "call" + LandarenTesterConstants.CR;

        public virtual string ERASE_DEVICE_DATA_SUCCESS_COMMAND { get; } = "call"; //*不能有\r 不知道为何 

        /// <summary>
        /// Codes start at 1, so a field that is never assigned keeps 0, which matches no member.
        /// </summary>
        public enum VoltageChannel
        {
            /// <summary>
            /// These members use plain Description text rather than the LocalizationDescription
            /// resource keys used by the other enums.
            /// </summary>
            [Description("6V")]
            Six = 0x01,

            [Description("12V")]
            Twelve = 0x02,

            [Description("24V")]
            Twenty_Four = 0x03
        }

        #endregion common

        #region BT-910

        /// <summary>
        /// BT910Tester.ChangeToBootloaderMode sends this, ends the transmission, and then waits for
        /// the bootloader device to appear.
        /// </summary>
        public virtual string CHANGE_TO_BOOTLOADER_MODE_COMMAND { get; } = "d^" + LandarenTesterConstants.CR;

        /// <summary>
        /// Values 1 and 2 only; SystemTestResult's parameterless constructor sets SystemTest
        /// explicitly because the field would otherwise be 0.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum TestType
        {
            [LocalizationDescription(nameof(ResTexts.resReport_BatteryTest), typeof(ResTexts))]
            BatteryTest = 1,

            [LocalizationDescription(nameof(ResTexts.resReport_SystemTest), typeof(ResTexts))]
            SystemTest = 2
        }

        /// <summary>
        /// Implicit values 0 to 13 follow member order, so inserting or reordering a member changes
        /// the value of every member after it.
        /// </summary>
        public enum BatteryTestColums
        {
            BatteryType, Voltage, VoltageChannel, CCA_Rating, SetCCA, TestCCA, IR, TestResult,
            IsBatteryInVehicle, IsBatteryCharged, SOH, SOC, Temperature, BatteryTestDate
        }

        /// <summary>
        /// DecodeSystemTestResult casts each list index to this enum, so member order is the record
        /// layout. Index 0 is VoltageChannel, index 2 is CrankingVoltage and index 11 is
        /// SystemTestDate; any index from 12 up is ignored.
        /// </summary>
        public enum SystemTestColums
        {
            VoltageChannel, CrankingResult, CrankingVoltage, CrankingTime, IdleResult, IdleVoltage,
            RippleResult, RippleVoltage, LoadResult, LoadVoltage, DieselCheck, SystemTestDate
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum DieselCheck
        {
            [LocalizationDescription(nameof(ResTexts.resNO), typeof(ResTexts))]
            No = 0,

            [LocalizationDescription(nameof(ResTexts.resYES), typeof(ResTexts))]
            Yes = 1,
        }

        /// <summary>
        /// There is no High member; NoDetect (0) makes SystemTestResult display "--.--" instead of
        /// the cranking voltage.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum CrankingResult
        {
            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_NoDetected), typeof(ResTexts))]
            NoDetect = 0,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Low), typeof(ResTexts))]
            Low = 1,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Normal), typeof(ResTexts))]
            Normal = 2,
        }

        /// <summary>
        /// Codes run from 1 to 3 with no 0 member, unlike CrankingResult and RippleResult.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum IdleResult
        {
            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Low), typeof(ResTexts))]
            Low = 1,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Normal), typeof(ResTexts))]
            Normal = 2,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_High), typeof(ResTexts))]
            High = 3,
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum LoadResult
        {
            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Low), typeof(ResTexts))]
            Low = 1,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Normal), typeof(ResTexts))]
            Normal = 2,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_High), typeof(ResTexts))]
            High = 3
        }

        /// <summary>
        /// Codes are 0, 2 and 3 with no 1; Enum.Parse of "1" still succeeds and yields an unnamed
        /// value. NoDetect makes SystemTestResult show "--.--" for the ripple voltage.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum RippleResult
        {
            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_NoDetected), typeof(ResTexts))]
            NoDetect = 0,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_Normal), typeof(ResTexts))]
            Normal = 2,

            [LocalizationDescription(nameof(ResTexts.resSystemTestResult_High), typeof(ResTexts))]
            High = 3
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum IsBatteryInVehicle
        {
            [LocalizationDescription(nameof(ResTexts.resNO), typeof(ResTexts))]
            No = 0,

            [LocalizationDescription(nameof(ResTexts.resYES), typeof(ResTexts))]
            Yes = 1,
            /// <summary>
            /// NA carries no LocalizationDescription, unlike No and Yes.
            /// </summary>
            NA = 2
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum IsBatteryCharged
        {
            [LocalizationDescription(nameof(ResTexts.resNO), typeof(ResTexts))]
            No = 0,

            [LocalizationDescription(nameof(ResTexts.resYES), typeof(ResTexts))]
            Yes = 1,
            NA = 2
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum Temperature
        {
            [LocalizationDescription(nameof(ResTexts.resTempAbove0), typeof(ResTexts))]
            AboveZero = 0,

            [LocalizationDescription(nameof(ResTexts.resTempBelow0), typeof(ResTexts))]
            BelowZero = 1
        }

        /// <summary>
        /// Explicit codes 0 to 5; renumbering a member changes which name an existing numeric code
        /// parses to.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum BatteryType
        {
            [LocalizationDescription(nameof(ResTexts.resBatteryType_FLOODED), typeof(ResTexts))]
            FLOODED = 0,

            [LocalizationDescription(nameof(ResTexts.resBatteryType_AGMFLATPLATE), typeof(ResTexts))]
            AGM_FLAT_PLATE = 1,

            [LocalizationDescription(nameof(ResTexts.resBatteryType_AGMSPIRAL), typeof(ResTexts))]
            AGM_SPIRAL = 2,

            [LocalizationDescription(nameof(ResTexts.resBatteryType_GEL), typeof(ResTexts))]
            VRLA_GEL = 3,

            [LocalizationDescription(nameof(ResTexts.resBatteryType_EFB), typeof(ResTexts))]
            EFB = 4,

            [LocalizationDescription(nameof(ResTexts.resBatteryType_Calcium), typeof(ResTexts))]
            Calcium = 5
        }

        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum Rating
        {
            [LocalizationDescription(nameof(ResTexts.resRating_SAE), typeof(ResTexts))]
            SAE = 0,

            [LocalizationDescription(nameof(ResTexts.resRating_EN), typeof(ResTexts))]
            EN = 1,

            [LocalizationDescription(nameof(ResTexts.resRating_EN2), typeof(ResTexts))]
            EN2 = 2,

            [LocalizationDescription(nameof(ResTexts.resRating_IEC), typeof(ResTexts))]
            IEC = 3,

            [LocalizationDescription(nameof(ResTexts.resRating_JIS), typeof(ResTexts))]
            JIS = 4,

            [LocalizationDescription(nameof(ResTexts.resRating_DIN), typeof(ResTexts))]
            DIN = 5,

            [LocalizationDescription(nameof(ResTexts.resRating_CAMCA), typeof(ResTexts))]
            CA_MCA = 6
        }

        /// <summary>
        /// Codes start at 1, so "0" parses to an unnamed value.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        public enum TestResult
        {
            [LocalizationDescription(nameof(ResTexts.resBatteryResult_GOODPASS), typeof(ResTexts))]
            GoodAndPass = 1,

            [LocalizationDescription(nameof(ResTexts.resBatteryResult_GOODRECHARGE), typeof(ResTexts))]
            GoodAndRecharge = 2,

            [LocalizationDescription(nameof(ResTexts.resBatteryResult_BADREPLACE), typeof(ResTexts))]
            BadAndReplace = 3,

            [LocalizationDescription(nameof(ResTexts.resBatteryResult_CAUTION), typeof(ResTexts))]
            Caution = 4,

            [LocalizationDescription(nameof(ResTexts.resBatteryResult_RECHARGERETEST), typeof(ResTexts))]
            RechargeAndRetest = 5,

            [LocalizationDescription(nameof(ResTexts.resBatteryResult_BADCELL), typeof(ResTexts))]
            BadCellReplace = 6,
        }

        #endregion BT-910
    }
}
