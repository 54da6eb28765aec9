/*
 * Builds the dependency-injection container at startup, creates the SQLite database under the
 * application data folder, then starts the navigation and tester-scan services. Every window,
 * page, view model and service is registered as a singleton, so each resolve returns the same
 * instance for the whole run, and the two data services share one DbContext. The order of steps
 * matters: the folder must exist before SQLite opens the file, and the tables are created before
 * DQAService gets the provider and the services start.
 */
using BT910.Database;
using BT910.Dtos;
using BT910.Models;
using BT910.Services;
using BT910.ViewModels;
using BT910.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.Windows;

namespace BT910
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Directory.CreateDirectory(LandarenTesterConstants.APPLICATION_DATA_PATH);
            var databasePath = Path.Combine(LandarenTesterConstants.APPLICATION_DATA_PATH, "BT910.db");

            var services = new ServiceCollection();
            services.AddSingleton<NavigationService>();
            services.AddSingleton<ScanTesterService>();
            services.AddSingleton<TesterFactory>();
            services.AddSingleton<MainWindow>();
            services.AddSingleton<LaunchWindow>();
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<DownloadTestResultPage>();
            services.AddSingleton<DownloadPageViewModel>();
            services.AddSingleton<ViewTestResultPage>();
            services.AddSingleton<ViewResultPageViewModel>();
            services.AddSingleton<DeleteTestResultPage>();
            services.AddSingleton<DeletePageViewModel>();
            services.AddSingleton<FirmwareUpdatePage>();
            services.AddSingleton<FirmwareUpdateViewModel>();
            services.AddSingleton<MockDataService>();
            services.AddDbContext<BT910_DbContext>(options => options.UseSqlite($"Data Source={databasePath}"),
                ServiceLifetime.Singleton, ServiceLifetime.Singleton);
            services.AddSingleton<IDataService<BatteryTestResultDto>, BatteryTestResultService>();
            services.AddSingleton<IDataService<SystemTestResultDto>, SystemTestResultService>();
            var provider = services.BuildServiceProvider();

            // EnsureCreated creates the database and its tables only when the file is missing; it
            // does not change the schema of a database that already exists.
            provider.GetRequiredService<BT910_DbContext>().Database.EnsureCreated();

            DQAService.Initialize(provider);
            provider.GetRequiredService<NavigationService>().Start();
            provider.GetRequiredService<ScanTesterService>().Start();
        }
    }
}
