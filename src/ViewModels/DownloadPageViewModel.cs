/*
 * Pulls stored test results from a connected tester, decodes them and saves them to the database,
 * while a progress window runs and subscribers are told to block other use. Download drives the
 * path: it fetches the raw text and splits it into records. DecodeDataAndSaveToDb turns each
 * comma-separated record into a DTO grouped by DTO type, then saves each group through the data
 * service resolved for that type. A group that would push its table past the result limit is
 * refused with a message. Connection state and the tester instance come from device status reports
 * queued on the UI dispatcher.
 */
using BT910.Command;
using BT910.Database;
using BT910.Dtos;
using BT910.Models;
using BT910.Services;
using BT910.Views;
using Microsoft.Extensions.DependencyInjection;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace BT910.ViewModels
{
    internal class DownloadPageViewModel : ViewModelBase
    {
        private bool _isTesterConnected;
        private BitmapImage _downloadImage;

        public bool IsTesterConnected
        {
            set
            {
                _isTesterConnected = value;
                OnPropertyChanged(nameof(IsTesterConnected));
            }
            get
            {
                return _isTesterConnected;
            }
        }

        public BitmapImage DownloadImage
        {
            set
            {
                _downloadImage = value;
                OnPropertyChanged(nameof(DownloadImage));
            }
            get
            {
                return _downloadImage;
            }
        }

        public ICommand DownloadCommand { get; }
        private readonly TesterFactory _testerFactory;
        private BT910Tester _bt910Tester { set; get; }
        /// <summary>
        /// Invoked with false before a transfer starts and with true when it ends, so a subscriber
        /// can block and then restore other use of the window.
        /// </summary>
        public Action<bool> AllowUseChanged { get; set; }

        public IServiceProvider _serviceProvider { get; }

        /// <summary>
        /// One progress window serves every download; the culture handler below rebuilds it so its
        /// caption uses the new language.
        /// </summary>
        private BackgroundWorkerWindow backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"));

        public DownloadPageViewModel(ScanTesterService scanTesterService, TesterFactory testerFactory, IServiceProvider serviceProvider)
        {
            _testerFactory = testerFactory;
            _serviceProvider = serviceProvider;

            scanTesterService.DeviceStatusChangedEvent += DeviceStatusChanged;
            // Handling the current device info right after subscribing sets the starting state for
            // a tester that is already attached.
            DeviceStatusChanged(scanTesterService.currentDeviceInfo);

            DownloadCommand = new RelayCommand(Download);

            DQAService.CultureInfoChanged += () =>
            {
                backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"));
            };
        }


        /// <summary>
        /// Errors are caught here, and the finally block runs on every path, including the early
        /// returns and the disconnected case. It re-reports ReadWrite to the tester's status
        /// handler and closes the progress window.
        /// </summary>
        private async void Download()
        {
            try
            {
                if (IsTesterConnected)
                {
                    ChangeAllowUseStatus(false);

                    string testResult = await _bt910Tester.DownloadTestResult();

                    // The bar jumps to 100 once the transfer returns, with a half-second pause so
                    // that state is visible before decoding restarts the count.
                    backgroundWorkerWindow.Worker_ProgressChanged(100);
                    await Task.Delay(500);

                    if (string.IsNullOrEmpty(testResult))
                    {
                        backgroundWorkerWindow.Close();
                        return;
                    }

                    // Records are separated by carriage returns, and the first segment is dropped:
                    // "H\r1,a\r2,b" leaves ["1,a", "2,b"]. A reply with a single segment leaves an
                    // empty list and shows the no-data message.
                    List<string> testDataList = testResult.Trim().Split('\r').ToList();
                    testDataList.RemoveAt(0);

                    if (testDataList.Count() == 0)
                    {
                        MessageBox.Show(Translator.getCurrentValue("resDownload_NoData"), Translator.getCurrentValue("resInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }

                    await DecodeDataAndSaveToDb(testDataList);
                    backgroundWorkerWindow.Worker_ProgressChanged(100);
                    await Task.Delay(500);
                }
            }
            catch (Exception e)
            {
                LogService.Error(e.Message);
                MessageBox.Show(Translator.getCurrentValue("resDownload_Failed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                _bt910Tester?.TesterStatusChanged?.Invoke(DEVICE_STATUS.ReadWrite);
                ChangeAllowUseStatus(true);
            }
        }

        private async Task DecodeDataAndSaveToDb(List<string> testDataList)
        {
            int totalCount = testDataList.Count;
            int currentCount = 0;

            Dictionary<Type, IList> dtosByType = new Dictionary<Type, IList>();

            foreach (var testData in testDataList)
            {
                currentCount += 1;
                // Progress is counted before the blank check, so skipped empty segments still
                // advance the bar and the last segment reaches 100.
                UpdateProgress(currentCount, totalCount);

                if (string.IsNullOrEmpty(testData))
                {
                    continue;
                }

                List<string> testResult = testData.Split(',').ToList();
                // The first field is parsed as an integer to pick the test type and is then
                // removed, so the decoders get only the remaining fields. A non-numeric first
                // field throws and ends the download in Download's catch.
                var testType = (BT910Protocol.TestType)Convert.ToInt32(testResult.First());
                testResult.RemoveAt(0);

                ProcessDataByType(testType, testResult, dtosByType);
                // Each await yields to the dispatcher so the progress window can repaint; at 100
                // ms per record, 50 records add about 5 seconds.
                await Task.Delay(100);
            }

            await SaveAllDtosToDatabase(dtosByType);
        }

        /// <summary>
        /// Groups are saved one after another, and a group refused for being full does not stop the
        /// next one. Only the two DTO types checked below are written.
        /// </summary>
        private async Task SaveAllDtosToDatabase(Dictionary<Type, IList> dtosByType)
        {
            foreach (var entry in dtosByType)
            {
                if (entry.Value.Count == 0)
                    continue;

                if (entry.Key == typeof(BatteryTestResultDto))
                {
                    await InsertDataToDatabase((List<BatteryTestResultDto>)entry.Value);
                }
                if (entry.Key == typeof(SystemTestResultDto))
                {
                    await InsertDataToDatabase((List<SystemTestResultDto>)entry.Value);
                }
            }
        }

        private async Task<bool> InsertDataToDatabase<T>(List<T> dataList, bool skipChcekCount = false) where T : class
        {
            // A null or empty list counts as success without resolving a service.
            if (dataList == null || dataList.Count == 0)
                return true;

            var service = _serviceProvider.GetRequiredService<IDataService<T>>();
            // The check covers the stored count plus the whole batch, so a batch that would cross
            // the limit by even one row is refused entirely rather than partly saved. Passing true
            // for skipChcekCount bypasses the check.
            if (!skipChcekCount && service.GetCount() + dataList.Count > LandarenTesterConstants.MAX_TEST_RESULT_COUNT)
            {
                ShowDataBaseFullMessage<T>();
                return false;
            }

            // a failed save goes to Download's catch and its failure message
            if (!await service.Insert(dataList))
                throw new InvalidOperationException($"Saving {typeof(T).Name} failed.");
            return true;
        }


        private void ShowDataBaseFullMessage<T>() where T : class
        {
            // The message is chosen by the DTO type's name; any other type gets an empty message
            // text.
            string message = typeof(T).Name switch
            {
                nameof(BatteryTestResultDto) => Translator.getCurrentValue("resDownload_BTFull"),
                nameof(SystemTestResultDto) => Translator.getCurrentValue("resDownload_STFull"),
                _ => string.Empty
            };

            MessageBox.Show(message, Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void ProcessDataByType(BT910Protocol.TestType testType, List<string> data, Dictionary<Type, IList> dtosByType)
        {
            // Test types other than these two cases match no branch, so their records are not
            // collected or saved.
            switch (testType)
            {
                case BT910Protocol.TestType.BatteryTest:
                    var batteryTestResult = BatteryTestResult.DecodeBatteryTestResult(data);
                    var batteryResultDto = batteryTestResult.ConvertToDto();
                    AddDtoToCollection(dtosByType, batteryResultDto);
                    break;

                case BT910Protocol.TestType.SystemTest:
                    var systemTestResult = SystemTestResult.DecodeSystemTestResult(data);
                    var systemResultDto = systemTestResult.ConvertToDto();
                    AddDtoToCollection(dtosByType, systemResultDto);
                    break;
            }
        }

        /// <summary>
        /// Lists are keyed by the compile-time type T and created as List&lt;T&gt;, which is what
        /// lets SaveAllDtosToDatabase cast each list back to its concrete type.
        /// </summary>
        private void AddDtoToCollection<T>(Dictionary<Type, IList> dtosByType, T dto) where T : class
        {
            var dtoType = typeof(T);
            if (!dtosByType.ContainsKey(dtoType))
            {
                dtosByType[dtoType] = new List<T>();
            }
            ((List<T>)dtosByType[dtoType]).Add(dto);
        }

        private void UpdateProgress(int currentCount, int totalCount)
        {
            // The percentage is truncated to an integer: record 2 of 3 gives 66 and 3 of 3 gives
            // 100. totalCount is not zero here, because Download returns before decoding when the
            // list is empty.
            backgroundWorkerWindow.Worker_ProgressChanged((int)((double)currentCount / totalCount * 100));
        }


        private void DeviceStatusChanged(Models.DeviceInfo info)
        {
            // InvokeAsync queues the body, so the bound properties and the stored tester are
            // updated on the UI thread.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (info.DEVICE_STATUS == DEVICE_STATUS.ReadWrite)
                {
                    IsTesterConnected = true;
                    _testerFactory.CreateTester(info);
                    _bt910Tester = _testerFactory.GetTester();
                }
                else
                {
                    IsTesterConnected = false;
                }

                doUIRefresh();
            });
        }

        private void doUIRefresh()
        {
            if (IsTesterConnected)
            {
                DownloadImage = (BitmapImage)Application.Current.Resources["DownloadImage"];
            }
            else
            {
                DownloadImage = (BitmapImage)Application.Current.Resources["TesterDisconnectedImage"];
            }
        }

        /// <summary>
        /// False shows the progress window and tells subscribers to block; true tells them to allow
        /// use again and closes the window.
        /// </summary>
        private void ChangeAllowUseStatus(bool isAllow)
        {
            if (isAllow)
            {
                AllowUseChanged?.Invoke(true);
                backgroundWorkerWindow.Close();
            }
            else
            {
                AllowUseChanged?.Invoke(false);
                backgroundWorkerWindow.Show();
            }
        }
    }
}
