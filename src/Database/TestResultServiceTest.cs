/*
 * Keeps results in an in-memory sequence instead of a database, seeded with two sample records
 * when T is BatteryTestResult or SystemTestResult. Insert and Delete replace the sequence, Update
 * leaves it alone, and search looks for the key inside the text of each property; every call
 * reports success.
 */
using BT910.Dtos;
using BT910.Models;
using static BT910.Models.BT910Protocol;

namespace BT910.Database
{
    public partial class TestResultServiceTest<T> : IDataService<T> where T : class
    {
        /// <summary>
        /// Holds whatever the last Insert or Delete produced; null when T is neither of the two
        /// sample types.
        /// </summary>
        private IEnumerable<T> values;

        public Action<int> ResultCountChanged { get; set; }
        public Action<int> ProgressChanged { get; set; }

        public TestResultServiceTest()
        {
            values = GenerateDummyList();
        }

        public int GetCount()
        {
            return values.Count();
        }

        public async Task<IEnumerable<T>> GetAllAsync()
        {
            if (values == null)
            {
                values = GenerateDummyList();
            }
            // Waits half a second, then returns the stored sequence itself rather than a copy.
            await Task.Delay(500);
            return values;
        }

        public Task<bool> Insert(IEnumerable<T> values)
        {
            // Concat is deferred: the stored sequence now reads through the previous one and the
            // caller's collection, so later changes to that collection show up here.
            this.values = this.values.Concat(values);
            return Task.FromResult(true);
        }

        public Task<bool> Delete(IEnumerable<T> values)
        {
            // Except compares with the element type's Equals and also drops duplicates among the
            // remaining items; ToList fixes the result at this point.
            this.values = this.values.Except(values).ToList();
            return Task.FromResult(true);
        }

        public Task<bool> Update(IEnumerable<T> values)
        {
            // Reports success without touching the stored sequence.
            return Task.FromResult(true);
        }

        public Task<IEnumerable<T>> SearchTestResultsAsync(string searchKey)
        {
            // An empty key returns the stored sequence. Otherwise each item's public properties,
            // read by reflection on its runtime type, are turned into strings and searched with
            // the ordinal, case-sensitive Contains, so "note" does not find "Note".
            return Task.FromResult(string.IsNullOrEmpty(searchKey) ? values :
                values.Where(x => x.GetType().GetProperties().Any(p => Convert.ToString(p.GetValue(x))?.Contains(searchKey) == true)).ToList());
        }

        private IEnumerable<T> GenerateDummyList()
        {
            if (typeof(T) == typeof(BatteryTestResult))
            {
                // The list is built as List<BatteryTestResult> and cast with as, which yields the
                // list only because T is that same type here; both records take the current time
                // as a culture-formatted string.
                return new List<BatteryTestResult>
                {
                    new BatteryTestResult(new BatteryTestResultDto{ Note = "Note",
                        TestType = TestType.BatteryTest,
                        TestResult = TestResult.GoodAndPass,
                        VoltageChannel = VoltageChannel.Twelve,
                        BatteryType = BatteryType.FLOODED,
                        Rating = Rating.SAE,
                        Capacity = "500",
                        IsBatteryInVehicle = IsBatteryInVehicle.Yes,
                        IsBatteryCharged = IsBatteryCharged.Yes,
                        MeasuredVoltage = "12.6", SOC = "100",
                        MeasuredCapacity = "500", SOH = "100",
                        IR = "0.1", Temperature = Temperature.AboveZero,
                        TestTime = DateTime.Now.ToString() }),
                     new BatteryTestResult(new BatteryTestResultDto{ Note = "Test Note 2",
                        TestType = TestType.BatteryTest,
                        TestResult = TestResult.GoodAndPass,
                        VoltageChannel = VoltageChannel.Twelve,
                        BatteryType = BatteryType.FLOODED,
                        Rating = Rating.SAE,
                        Capacity = "500",
                        IsBatteryInVehicle = IsBatteryInVehicle.Yes,
                        IsBatteryCharged = IsBatteryCharged.Yes,
                        MeasuredVoltage = "12.6", SOC = "100",
                        MeasuredCapacity = "500", SOH = "100",
                        IR = "0.1", Temperature = Temperature.AboveZero,
                        TestTime = DateTime.Now.ToString()}),
                } as IEnumerable<T>;
            }
            else if (typeof(T) == typeof(SystemTestResult))
            {
                return new List<SystemTestResult>
                {
                    new SystemTestResult(new SystemTestResultDto{
                        Note = "Test Note 1",
                        TestType = TestType.SystemTest,
                        VoltageChannel = VoltageChannel.Twelve,
                        DieselCheck = DieselCheck.Yes,
                        CrankingResult = CrankingResult.Normal,
                        CrankingVoltage = "12.6",
                        CrankingTime = "5",
                        IdleResult = IdleResult.Normal,
                        IdleVoltage = "12.6",
                        LoadResult = LoadResult.Normal,
                        LoadVoltage = "12.6",
                        RippleResult = RippleResult.Normal,
                        RippleVoltage = "12.6",
                        TestTime = DateTime.Now.ToString()}),
                    new SystemTestResult(new SystemTestResultDto
                    {
                        Note = "Test Note 2",
                        TestType = TestType.SystemTest,
                        VoltageChannel = VoltageChannel.Twelve,
                        DieselCheck = DieselCheck.Yes,
                        CrankingResult = CrankingResult.Normal,
                        CrankingVoltage = "12.6",
                        CrankingTime = "5",
                        IdleResult = IdleResult.Normal,
                        IdleVoltage = "12.6",
                        LoadResult = LoadResult.Normal,
                        LoadVoltage = "12.6",
                        RippleResult = RippleResult.Normal,
                        RippleVoltage = "12.6",
                        TestTime = DateTime.Now.ToString()})
                } as IEnumerable<T>;
            }
            // Any other T gets no sample data.
            return null;
        }
    }
}
