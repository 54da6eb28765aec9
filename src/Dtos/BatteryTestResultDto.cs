/*
 * One stored battery test. Coded fields use the BT910Protocol enums, while measured values and the
 * test time are plain strings, so SQL comparisons on them compare text.
 */
using static BT910.Models.BT910Protocol;

namespace BT910.Dtos
{
    public class BatteryTestResultDto
    {
        /// <summary>
        /// By EF Core convention an int property named Id is the primary key, generated by SQLite
        /// on insert.
        /// </summary>
        public int Id { get; set; }
        public string Note { get; set; }
        public TestType TestType { get; set; }
        public TestResult TestResult { get; set; }
        public VoltageChannel VoltageChannel { get; set; }
        public BatteryType BatteryType { get; set; }
        public Rating Rating { get; set; }
        public string Capacity { get; set; }
        public IsBatteryInVehicle IsBatteryInVehicle { get; set; }
        public IsBatteryCharged IsBatteryCharged { get; set; }
        public string MeasuredVoltage { get; set; }
        public string SOC { get; set; }
        public string MeasuredCapacity { get; set; }
        public string SOH { get; set; }
        public string IR { get; set; }
        public Temperature Temperature { get; set; }
        public string TestTime { get; set; }
    }
}
