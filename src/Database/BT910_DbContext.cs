/*
 * EF Core context with one table each for battery and system test results; the caller supplies the
 * database options.
 */
using BT910.Dtos;
using Microsoft.EntityFrameworkCore;

namespace BT910.Database
{
    public class BT910_DbContext : DbContext
    {
        public DbSet<BatteryTestResultDto> BatteryTestResults { get; set; }
        public DbSet<SystemTestResultDto> SystemTestResults { get; set; }

        public BT910_DbContext(DbContextOptions<BT910_DbContext> options) : base(options)
        {
        }
    }
}
