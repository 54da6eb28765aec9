/*
 * Runs BatteryTestResultService and SystemTestResultService against a temporary database. The
 * tests insert the same downloaded result twice, search by keyword, result text and column
 * condition, then update one row and delete another. Results are decoded from tester lines into
 * model objects and converted to DTOs on the way in; on the way out they are wrapped back in
 * models, which show values with units and localized texts.
 */
using BT910.Database;
using BT910.Dtos;
using BT910.Models;
using static BT910.Models.BT910Protocol;

namespace BT910.Tests;

public class TestResultDatabaseTests
{
    // a test-type field, then the columns in BatteryTestColums or SystemTestColums order, as the tester sends them
    private const string BatteryLine = "1,0,12.6,2,0,500,480,4.5,1,1,0,95,80,0,2024/05/01 10:20:30";
    private const string SystemLine = "2,2,2,9.8,1200,2,13.9,2,0.12,2,14.1,1,2024/05/02 11:00:00";

    /// <summary>
    /// Drops the leading test-type field, since the decode methods take only the columns.
    /// </summary>
    private static List<string> Fields(string line) => line.Split(',').Skip(1).ToList();

    [Fact]
    public async Task DownloadedResultsAreSavedOnce()
    {
        using var db = new TestDatabase();
        var batteryService = new BatteryTestResultService(db.Context);
        var systemService = new SystemTestResultService(db.Context);

        // Each result is inserted twice; both inserts return true, yet each table keeps one row,
        // so a result already stored is not added again.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(await batteryService.Insert(new[] { BatteryTestResult.DecodeBatteryTestResult(Fields(BatteryLine)).ConvertToDto() }));
            Assert.True(await systemService.Insert(new[] { SystemTestResult.DecodeSystemTestResult(Fields(SystemLine)).ConvertToDto() }));
        }

        Assert.Equal(1, batteryService.GetCount());
        Assert.Equal(1, systemService.GetCount());
        var battery = new BatteryTestResult(Assert.Single(await batteryService.GetAllAsync()));
        // Read back through the model, 12.6 shows as 12.60V and 4.5 as 4.50mΩ, and 95 and 80 show
        // as percentages.
        Assert.Equal(("2024/05/01 10:20:30", "12.60V", "80%", "95%", "4.50mΩ", "Good & Pass", "No"),
            (battery.TestTime, battery.MeasuredVoltage, battery.SOC, battery.SOH, battery.IR, battery.TestResult, battery.IsBatteryCharged));
        var system = new SystemTestResult(Assert.Single(await systemService.GetAllAsync()));
        // 9.8 shows as 9.80V and 1200 as 1.200(s), i.e. divided by 1000 and given three decimals.
        Assert.Equal(("12V", "9.80V", "1.200(s)", "0.12V", "Yes"),
            (system.VoltageChannel, system.CrankingVoltage, system.CrankingTime, system.RippleVoltage, system.DieselCheck));
    }

    /// <summary>
    /// Builds a DTO directly with display-ready strings; any field not set keeps its default.
    /// </summary>
    private static BatteryTestResultDto Battery(TestResult result, string note, string time) => new BatteryTestResultDto
    {
        TestType = TestType.BatteryTest, TestResult = result, VoltageChannel = VoltageChannel.Twelve,
        Note = note, MeasuredVoltage = "12.60V", TestTime = time
    };

    [Fact]
    public async Task SearchMatchesKeywordsResultTextsAndConditions()
    {
        using var db = new TestDatabase();
        var service = new BatteryTestResultService(db.Context);
        await service.Insert(new[]
        {
            Battery(TestResult.GoodAndPass, "front shop", "2024/01/01 08:00:00"),
            Battery(TestResult.BadAndReplace, "back yard", "2024/01/02 08:00:00"),
            Battery(TestResult.Caution, "", "2024/01/03 08:00:00"),
        });

        // A plain keyword matches text in the Note column.
        Assert.Equal("back yard", Assert.Single(await service.SearchTestResultsAsync("yard")).Note);
        // A result text matches the enum value it stands for.
        Assert.Equal("front shop", Assert.Single(await service.SearchTestResultsAsync("Good & Pass")).Note);
        // A "column = value" condition filters on the stored enum number.
        Assert.Equal(TestResult.Caution, Assert.Single(await service.SearchTestResultsAsync("TestResult = 4")).TestResult);
        // The condition compares TestTime as text and keeps the later two rows, newest first.
        Assert.Equal(new[] { "2024/01/03 08:00:00", "2024/01/02 08:00:00" },
            (await service.SearchTestResultsAsync("TestTime >= '2024/01/02'")).Select(x => x.TestTime));
        // An empty search returns every row.
        Assert.Equal(3, (await service.SearchTestResultsAsync("")).Count());
        // An unknown column yields null, not an empty list.
        Assert.Null(await service.SearchTestResultsAsync("NoSuchColumn = 1"));
        // a condition's value is taken as text, quoted or not; a keyword's own % is a wildcard
        Assert.Equal("back yard", Assert.Single(await service.SearchTestResultsAsync("Note = back yard")).Note);
        Assert.Equal("back yard", Assert.Single(await service.SearchTestResultsAsync("%yard")).Note);
    }

    [Fact]
    public async Task DeletedRowsAreGoneAndNotesAreUpdated()
    {
        using var db = new TestDatabase();
        var service = new BatteryTestResultService(db.Context);
        await service.Insert(new[]
        {
            Battery(TestResult.GoodAndPass, "", "2024/01/01 08:00:00"),
            Battery(TestResult.Caution, "", "2024/01/02 08:00:00"),
        });
        // The rows read back carry the Ids that the database generated, which Update and Delete
        // use.
        var results = (await service.GetAllAsync()).Select(x => new BatteryTestResult(x)).ToList();
        results[0].Note = "recheck";

        Assert.True(await service.Update(new[] { results[0].ConvertToDto() }));
        Assert.True(await service.Delete(new[] { results[1].ConvertToDto() }));

        var left = Assert.Single(await service.GetAllAsync());
        // The remaining row keeps the first row's Id and now carries the new note.
        Assert.Equal((results[0].ID, "recheck"), (left.Id, left.Note));
    }
}
