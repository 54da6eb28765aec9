/*
 * Round-trip test for XslHelper. Two decoded battery results are written to an Excel workbook and
 * a CSV file, read back, and compared as joined property values.
 */
using BT910.Models;
using BT910.Services;

namespace BT910.Tests;

public class ExportImportTests
{
    /// <summary>
    /// Joins every property value except ID and IsSelected with "|", so the comparison ignores
    /// those two properties.
    /// </summary>
    private static string Row(BatteryTestResult result) => string.Join("|",
        typeof(BatteryTestResult).GetProperties().Where(p => p.Name != "ID" && p.Name != "IsSelected").Select(p => p.GetValue(result)));

    [Fact]
    public void ExportedResultsImportBack()
    {
        var results = new[]
        {
            "0,12.6,2,0,500,480,4.5,1,1,0,95,80,0,2024/05/01 10:20:30",
            "3,8.2,1,6,300,120,high,3,0,2,20,15,1,2024/05/03 09:00:00",
        }.Select(line => BatteryTestResult.DecodeBatteryTestResult(line.Split(',').ToList())).ToList();
        // A note is set on one row to check that user text survives both formats.
        results[0].Note = "front shop";
        var folder = Directory.CreateTempSubdirectory().FullName;
        try
        {
            // the sheet is named by the localized test type, as TestReportViewModelBase.Export names it
            XslHelper.CreateNewWorkBook();
            Assert.True(XslHelper.Export(results, results[0].TestType, Path.Combine(folder, "report.xlsx")));
            var sheet = Assert.Single(XslHelper.GetSheet(Path.Combine(folder, "report.xlsx")));
            // The sheet name is the localized test-type text, so the expected name follows the
            // current UI culture.
            Assert.Equal(Translator.getCurrentValue("resReport_BatteryTest"), sheet.Name);
            Assert.Equal(results.Select(Row), XslHelper.ReadSheet<BatteryTestResult>(sheet).Select(Row));

            Assert.True(XslHelper.ExportToCsv(results.ToList(), Path.Combine(folder, "report.csv")));
            var lines = File.ReadAllLines(Path.Combine(folder, "report.csv"));
            // lines[1] is the first data row after the header; any ' characters are removed before
            // splitting, and column 1 holds the test type.
            Assert.Equal(results[0].TestType, lines[1].Replace("'", "").Split(',')[1]);
            Assert.Equal(results.Select(Row), XslHelper.ConvertCsVDataToTestResult<BatteryTestResult>(lines).Select(Row));
        }
        finally
        {
            // The temporary folder is removed even when an assertion fails.
            Directory.Delete(folder, true);
        }
    }
}
