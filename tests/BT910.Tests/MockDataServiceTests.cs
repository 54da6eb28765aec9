/*
 * Seeds a fresh test database twice through MockDataService and checks that each table ends at
 * exactly MAX_TEST_RESULT_COUNT rows, 1000.
 */
using BT910.Database;
using BT910.Services;

namespace BT910.Tests;

public class MockDataServiceTests
{
    [Fact]
    public async Task SeedAllFillsBothTablesUpToTheLimit()
    {
        using var db = new TestDatabase();
        var batteryService = new BatteryTestResultService(db.Context);
        var systemService = new SystemTestResultService(db.Context);
        var mockDataService = new MockDataService(batteryService, systemService);

        await mockDataService.SeedAllDataAsync();
        // The second call must not add rows beyond the limit.
        await mockDataService.SeedAllDataAsync();

        Assert.Equal(LandarenTesterConstants.MAX_TEST_RESULT_COUNT, batteryService.GetCount());
        Assert.Equal(LandarenTesterConstants.MAX_TEST_RESULT_COUNT, systemService.GetCount());
    }
}
