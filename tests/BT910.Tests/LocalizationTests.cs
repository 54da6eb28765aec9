/*
 * Checks that switching culture through DQAService changes both resource strings and the result
 * text that BatteryTestResult shows, and that Translator turns enum values into texts and back
 * again.
 */
using BT910.Models;
using BT910.Services;
using System.Globalization;
using static BT910.Models.BT910Protocol;

namespace BT910.Tests;

public class LocalizationTests
{
    [Fact]
    public void ChangeCultureSwitchesTextsAndResultValues()
    {
        // The culture name is saved so the finally block can restore it for later tests, which run
        // one at a time.
        var original = CultureInfo.CurrentUICulture.Name;
        // The model holds the code "1"; its TestResult getter shows the matching text in the
        // current culture.
        var result = new BatteryTestResult { TestResult = "1" };
        try
        {
            DQAService.ChangeCulture("en");
            Assert.Equal("Battery Test", Translator.getCurrentValue("resReport_BatteryTest"));
            Assert.Equal("Good & Pass", result.TestResult);

            DQAService.ChangeCulture("zh-TW");
            Assert.Equal("電池測試", Translator.getCurrentValue("resReport_BatteryTest"));
            Assert.Equal("良好，通過", result.TestResult);
            // Finding value 1 of TestResult from the zh-TW text shows that the enum text cache was
            // rebuilt for the new culture.
            Assert.Equal(new KeyValuePair<string, int>("TestResult", 1), Assert.Single(Translator.GetEnumByString("良好，通過")));
        }
        finally
        {
            DQAService.ChangeCulture(original);
        }
    }

    [Fact]
    public void EnumValuesShowAsTextsAndConvertBack()
    {
        // These texts are the English descriptions of each value.
        Assert.Equal("12V", Translator.ConvertEnumToLocalizeString(VoltageChannel.Twelve, typeof(VoltageChannel)));
        Assert.Equal("NA", Translator.ConvertEnumToLocalizeString(IsBatteryInVehicle.NA, typeof(IsBatteryInVehicle)));
        Assert.Equal("Not Detected", Translator.ConvertEnumToLocalizeString(CrankingResult.NoDetect, typeof(CrankingResult)));

        // Going back, "24V" is matched against each value's text and gives Twenty_Four.
        Assert.Equal(VoltageChannel.Twenty_Four, Translator.ConvertToEnum<VoltageChannel>("24V"));
        Assert.Equal(IsBatteryInVehicle.NA, Translator.ConvertToEnum<IsBatteryInVehicle>("NA"));
        Assert.Equal(TestResult.RechargeAndRetest, Translator.ConvertToEnum<TestResult>("recharge & retest"));
        // No text equals "4", so Enum.Parse reads it as the number 4, which is Caution.
        Assert.Equal(TestResult.Caution, Translator.ConvertToEnum<TestResult>("4"));
        // Neither a text nor an enum name, so Enum.Parse throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Translator.ConvertToEnum<TestResult>("Unknown"));

        // "yes" is the text of value 1 in three enums; the pairs are sorted by type name so the
        // order is fixed.
        Assert.Equal(new[] { ("DieselCheck", 1), ("IsBatteryCharged", 1), ("IsBatteryInVehicle", 1) },
            Translator.GetEnumByString("yes").Select(x => (x.Key, x.Value)).OrderBy(x => x.Key));
        // "Good" is only part of a text and matches none.
        Assert.Empty(Translator.GetEnumByString("Good"));
    }
}
