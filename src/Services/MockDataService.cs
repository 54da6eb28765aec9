/*
 * Tops up the battery-test and system-test stores with randomly generated results until each holds
 * MAX_TEST_RESULT_COUNT records. SeedAllDataAsync seeds both stores in turn, and each generator
 * builds a list that is inserted in one call. Enum fields are filled by casting random integers.
 */
using BT910.Database;
using BT910.Dtos;
using static BT910.Models.BT910Protocol;
using System.Globalization;
using TestResult = BT910.Models.BT910Protocol.TestResult;

namespace BT910.Services
{
    internal class MockDataService
    {
        private readonly IDataService<BatteryTestResultDto> _batteryService;
        private readonly IDataService<SystemTestResultDto> _systemService;
        private readonly Random _rand = new Random();

        public MockDataService(IDataService<BatteryTestResultDto> batteryService, IDataService<SystemTestResultDto> systemService)
        {
            _batteryService = batteryService;
            _systemService = systemService;
        }


        public async Task SeedAllDataAsync()
        {
            await SeedSpecificDataAsync<BatteryTestResultDto>();
            await SeedSpecificDataAsync<SystemTestResultDto>();
        }

        /// <summary>
        /// Inserts only the shortfall: with a maximum of 500 and 120 existing rows, 380 are added.
        /// A store already at or above the maximum, or any other T, gets nothing.
        /// </summary>
        public async Task SeedSpecificDataAsync<T>() where T : class
        {
            var type = typeof(T);

            if (type == typeof(BatteryTestResultDto))
            {
                int count = LandarenTesterConstants.MAX_TEST_RESULT_COUNT - _batteryService.GetCount();
                if (count > 0)
                {
                    await _batteryService.Insert(GenerateBatteryTestDummy(count));
                }
            }
            else if (type == typeof(SystemTestResultDto))
            {
                int count = LandarenTesterConstants.MAX_TEST_RESULT_COUNT - _systemService.GetCount();
                if (count > 0)
                {
                    await _systemService.Insert(GenerateSystemStandardDummy(count));
                }
            }
        }

        /// <summary>
        /// Random upper bounds are exclusive, so (1, 6) yields 1 to 5 and voltages come from 800 to
        /// 1498 / 100, 8.00 to 14.98 V. Numbers are formatted with the current culture, but test
        /// times use an invariant yyyy/MM/dd format.
        /// </summary>
        private IEnumerable<BatteryTestResultDto> GenerateBatteryTestDummy(int count)
        {
            List<BatteryTestResultDto> dummies = new List<BatteryTestResultDto>();
            for (int i = 0; i < count; i++)
            {
                dummies.Add(new BatteryTestResultDto
                {
                    TestType = TestType.BatteryTest,
                    TestResult = (TestResult)GetRandomNumber(1, 6),
                    VoltageChannel = (VoltageChannel)GetRandomNumber(1, 3),
                    BatteryType = (BatteryType)GetRandomNumber(0, 4),
                    Rating = (Rating)GetRandomNumber(0, 6),
                    Capacity = GetRandomNumber(20, 1000).ToString(),
                    IsBatteryInVehicle = (IsBatteryInVehicle)GetRandomNumber(0, 2),
                    IsBatteryCharged = (IsBatteryCharged)GetRandomNumber(0, 2),
                    TestTime = DateTime.Now.AddDays(GetRandomNumber(-500, 500)).AddMinutes(GetRandomNumber(-60, 60)).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture),
                    MeasuredVoltage = (GetRandomNumber(800, 1499) / 100.0).ToString() + "V",
                    SOC = GetRandomNumber(1, 100).ToString() + "%",
                    MeasuredCapacity = GetRandomNumber(20, 1000).ToString(),
                    SOH = GetRandomNumber(1, 100).ToString() + "%",
                    IR = (GetRandomNumber(100, 9999) / 100.0).ToString() + "mΩ",
                    Temperature = (Temperature)GetRandomNumber(0, 2)
                });
            }
            return dummies;
        }

        /// <summary>
        /// Uses the same exclusive ranges, with cranking times from 1 to 199 seconds and ripple
        /// voltages from 0.10 to 9.99 V.
        /// </summary>
        private IEnumerable<SystemTestResultDto> GenerateSystemStandardDummy(int count)
        {
            List<SystemTestResultDto> dummies = new List<SystemTestResultDto>();
            for (int i = 0; i < count; i++)
            {
                dummies.Add(new SystemTestResultDto
                {
                    TestType = TestType.SystemTest,
                    DieselCheck = (DieselCheck)GetRandomNumber(0, 2),
                    VoltageChannel = (VoltageChannel)GetRandomNumber(1, 3),
                    TestTime = DateTime.Now.AddDays(GetRandomNumber(-500, 500)).AddMinutes(GetRandomNumber(-60, 60)).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture),
                    CrankingResult = (CrankingResult)GetRandomNumber(0, 2),
                    CrankingVoltage = (GetRandomNumber(800, 1499) / 100.0).ToString() + "V",
                    CrankingTime = GetRandomNumber(1, 200).ToString() + "(s)",
                    IdleResult = (IdleResult)GetRandomNumber(1, 3),
                    IdleVoltage = (GetRandomNumber(800, 1499) / 100.0).ToString() + "V",
                    LoadResult = (LoadResult)GetRandomNumber(1, 3),
                    LoadVoltage = (GetRandomNumber(800, 1499) / 100.0).ToString() + "V",
                    RippleResult = (RippleResult)GetRandomNumber(0, 3),
                    RippleVoltage = (GetRandomNumber(10, 1000) / 100.0).ToString() + "V"
                });
            }
            return dummies;
        }

        /// <summary>
        /// Builds a new Random on every call instead of using _rand.
        /// </summary>
        private int GetRandomNumber(int min, int max)
        {
            return new Random().Next(min, max);
        }
    }
}
