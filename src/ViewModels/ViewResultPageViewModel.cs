/*
 * View model for the results page: it imports test results from .xlsx or .csv files into the
 * battery and system data services. It exposes HasXResult flags and ShowXReportCommand commands as
 * properties added at runtime through TypeDescriptor, so XAML can bind to names derived from each
 * model type. RegisterServices, called from the constructor, registers both result types; each
 * registration wires the service's count event to PropertyChanged. During an import the page is
 * disabled through AllowUseChanged, and the work runs on a background task. A progress window
 * stays up until the import finishes.
 */
using BT910.Attributes;
using BT910.Command;
using BT910.Database;
using BT910.Dtos;
using BT910.Models;
using static BT910.Models.BT910Protocol;
using BT910.Services;
using BT910.Views;
using ClosedXML.Excel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace BT910.ViewModels
{
    class ViewResultPageViewModel : ViewModelBase
    {
        // 實作 WPF 的 Command 功能
        public ICommand ImportListCommand { get; }
        public NavigationService _navigationService { get; }
        /// <summary>
        /// Its title is localized at creation, so the field is replaced whenever the culture
        /// changes; the handlers below reach the window through this field and always hit the
        /// current instance.
        /// </summary>
        private BackgroundWorkerWindow backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"));
        private IDataService<BatteryTestResultDto> _batteryTestResultService { get; set; }
        private IDataService<SystemTestResultDto> _systemTestResultService { get; set; }

        /// <summary>
        /// One entry per model type; Dictionary.Add throws on a duplicate, so each type can be
        /// registered only once per instance.
        /// </summary>
        private readonly Dictionary<Type, TestResultInfo> _testResults = new();

        public Action<bool> AllowUseChanged { get; set; }

        public ViewResultPageViewModel(NavigationService navigationService, IDataService<BatteryTestResultDto> battteryTestResultService,
            IDataService<SystemTestResultDto> systemTestResultService)
        {
            ImportListCommand = new RelayCommand(ImportTestResult);

            _navigationService = navigationService;

            _batteryTestResultService = battteryTestResultService;
            _systemTestResultService = systemTestResultService;
            RegisterServices(battteryTestResultService, systemTestResultService);

            // The lambda reads backgroundWorkerWindow each time it runs, so progress still reaches
            // the window created after a culture change.
            XslHelper.ProgressChanged += percent => backgroundWorkerWindow.Worker_ProgressChanged(percent);
            DQAService.CultureInfoChanged += () =>
            {
                backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"));
            };
        }

        /// <summary>
        /// Stores the services again (the constructor already did) and then registers the battery
        /// type before the system type.
        /// </summary>
        public void RegisterServices(IDataService<BatteryTestResultDto> batteryTestResultService, IDataService<SystemTestResultDto> systemTestResultService)
        {
            _batteryTestResultService = batteryTestResultService;
            _systemTestResultService = systemTestResultService;

            RegisterTestResultType<BatteryTestResult, BatteryTestResultDto>(
                TestType.BatteryTest,
                batteryTestResultService
            );

            RegisterTestResultType<SystemTestResult, SystemTestResultDto>(
                TestType.SystemTest,
                systemTestResultService
            );
        }

        private void RegisterTestResultType<TModel, TDto>(TestType dataType, IDataService<TDto> service)
            where TModel : TestResultBase<TDto>
        {
            var modelType = typeof(TModel);
            // For BatteryTestResult this gives "BatteryTest", so the properties become
            // HasBatteryTestResult and ShowBatteryTestReportCommand.
            string modelName = modelType.Name.Replace("Result", "");

            var info = new TestResultInfo
            {
                DataType = dataType,
                ServiceInstance = service,
                ModelType = modelType,
                HasResults = service.GetCount() > 0,
                PropertyName = $"Has{modelName}Result",
                ImportHandler = RegisterImportHandler<TModel, TDto>(dataType, service)
            };

            // 動態生成 handler
            service.ResultCountChanged += (count) =>
            {
                // The dynamic property reads info.HasResults through a closure, so updating the
                // field and raising PropertyChanged with the same name is enough for bindings to
                // refresh.
                info.HasResults = count > 0;
                OnPropertyChanged(info.PropertyName);
            };

            // 設置命令
            info.ShowReportCommand = new RelayCommand(() => showTestReport<TModel, TDto>());

            // 註冊
            _testResults.Add(modelType, info);

            // 動態註冊屬性
            string propertyName = info.PropertyName;
            // The initial HasResults value comes from service.GetCount() at registration time;
            // later changes arrive only through ResultCountChanged.
            AddDynamicProperty(propertyName, () => info.HasResults);
            AddDynamicProperty("Show" + modelName + "ReportCommand", () => info.ShowReportCommand);
        }

        private void showTestReport<TModel, TDto>() where TModel : TestResultBase<TDto>
        {
            _navigationService.ShowTestReportWindow<TModel, TDto>();
        }

        private Func<object, Task<bool>> RegisterImportHandler<TModel, TDto>(TestType dataType, IDataService<TDto> service)
                    where TModel : TestResultBase<TDto>
        {
            // The handler accepts either a worksheet or already split CSV fields; any other input,
            // or a read that yields null or no rows, returns false without inserting.
            return async (data) =>
            {
                if (data is IXLWorksheet sheet)
                {
                    List<TModel>? datas = XslHelper.ReadSheet<TModel>(sheet);

                    if (datas == null || datas.Count == 0)
                        return false;

                    return await service.Insert(datas.Select(x => x.ConvertToDto()));
                }
                else if (data is string[] strData)
                {
                    List<TModel>? datas = XslHelper.ConvertCsVDataToTestResult<TModel>(strData);

                    if (datas == null || datas.Count == 0)
                        return false;

                    return await service.Insert(datas.Select(x => x.ConvertToDto()));
                }

                return false;
            };
        }

        /// <summary>
        /// Each added property wraps the provider currently registered for this instance, so
        /// providers chain and GetProperties returns the class properties plus every dynamic one;
        /// the name check keeps a second registration from adding a duplicate.
        /// </summary>
        private void AddDynamicProperty(string propertyName, Func<object> getter)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                var descriptor = new DynamicPropertyDescriptor(propertyName, getter, this);
                var provider = new DynamicPropertyProvider(TypeDescriptor.GetProvider(this), descriptor);
                TypeDescriptor.AddProvider(provider, this);
            }
        }

        // 動態屬性提供器
        private class DynamicPropertyProvider : TypeDescriptionProvider
        {
            private readonly TypeDescriptionProvider _baseProvider;
            private readonly DynamicPropertyDescriptor _property;

            public DynamicPropertyProvider(TypeDescriptionProvider baseProvider, DynamicPropertyDescriptor property)
            {
                _baseProvider = baseProvider;
                _property = property;
            }

            public override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
            {
                // Wraps the descriptor of the previous provider, which keeps earlier dynamic
                // properties visible through the chain.
                return new DynamicPropertyTypeDescriptor(
                    _baseProvider.GetTypeDescriptor(objectType, instance),
                    _property);
            }
        }

        // 動態屬性類型描述符
        private class DynamicPropertyTypeDescriptor : CustomTypeDescriptor
        {
            private readonly PropertyDescriptor _property;

            public DynamicPropertyTypeDescriptor(
                ICustomTypeDescriptor parent,
                PropertyDescriptor property) : base(parent)
            {
                _property = property;
            }

            public override PropertyDescriptorCollection GetProperties()
            {
                var baseProps = base.GetProperties();
                // Copies the parent's properties into an array one slot larger and appends this
                // descriptor as the last entry.
                var props = new PropertyDescriptor[baseProps.Count + 1];
                baseProps.CopyTo(props, 0);
                props[baseProps.Count] = _property;
                return new PropertyDescriptorCollection(props);
            }

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
            {
                var baseProps = base.GetProperties(attributes);
                var props = new PropertyDescriptor[baseProps.Count + 1];
                baseProps.CopyTo(props, 0);
                props[baseProps.Count] = _property;
                return new PropertyDescriptorCollection(props);
            }
        }

        // 動態屬性描述符
        private class DynamicPropertyDescriptor : PropertyDescriptor
        {
            private readonly Func<object> _getter;
            private readonly object _component;

            public DynamicPropertyDescriptor(string name, Func<object> getter, object component)
                : base(name, [])
            {
                _getter = getter;
                _component = component;
            }

            public override bool CanResetValue(object component) => false;
            public override Type ComponentType => _component.GetType();
            /// <summary>
            /// Ignores the component argument and returns the closure's current value, which was
            /// bound to this view model when it was registered.
            /// </summary>
            public override object GetValue(object component) => _getter();
            public override bool IsReadOnly => true;
            /// <summary>
            /// The type is taken from the current value, so a getter returning null would throw
            /// here; the registered getters return a boxed bool or the command.
            /// </summary>
            public override Type PropertyType => _getter().GetType();
            public override void ResetValue(object component) { }
            /// <summary>
            /// Read-only: writes from bindings are dropped.
            /// </summary>
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component) => false;
        }

        // 匯入函數
        private async void ImportTestResult()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = Translator.getCurrentValue("resViewResult_ChooseFile");
            // Filter index 1 is .xlsx and index 2 is .csv; the branch below is chosen by the file
            // extension, and any other extension leaves importCheck false, so a format error is
            // shown.
            dialog.Filter = "Excel files (*.xlsx)|*.xlsx|CSV files (*.csv)|*.csv";
            dialog.DefaultExt = "xlsx";
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    // Disables the page and shows the progress window before any work starts; the
                    // finally block reverses this on every path.
                    ChangeAllowUseStatus(false);
                    string filePath = dialog.FileName;
                    bool importCheck = false;
                    if (filePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
                    {
                        // The localized type labels are read here and passed in, so each CSV row
                        // is matched against the labels of the current language.
                        string batteryTestType = Translator.getCurrentValue("resReport_BatteryTest");
                        string systemTestType = Translator.getCurrentValue("resReport_SystemTest");
                        importCheck = await Task.Run(() => ImportFromCSV(filePath, batteryTestType, systemTestType));

                    }
                    else if (filePath.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
                    {
                        importCheck = await Task.Run(() => ImportFromExcel(filePath));
                    }
                    
                    // The import methods return false for format problems, but exceptions that
                    // escape them go to the catch below and show the import-failed message.
                    if (importCheck)
                    {
                        MessageBox.Show(Translator.getCurrentValue("resViewResult_ImportSuccess"), Translator.getCurrentValue("resInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    else
                    {
                        MessageBox.Show(Translator.getCurrentValue("resViewResult_FormatError"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.Message);
                    MessageBox.Show(Translator.getCurrentValue("resViewResult_ImportFailed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    ChangeAllowUseStatus(true);
                }
            }
        }

        private async Task<bool> ImportFromExcel(string filePath)
        {
            try
            {
                var batteryDatas = new List<BatteryTestResult>();
                var systemDatas = new List<SystemTestResult>();

                foreach (var sheet in XslHelper.GetSheet(filePath))
                {

                    // A sheet must be named exactly like one of the two localized report labels; a
                    // sheet with any other name, or one that reads as null, rejects the whole
                    // file.
                    if (Translator.getCurrentValue("resReport_BatteryTest").Equals(sheet.Name))
                    {
                        List<BatteryTestResult>? datas = XslHelper.ReadSheet<BatteryTestResult>(sheet);

                        if (datas == null)
                            return false;

                        batteryDatas.AddRange(datas);
                    }
                    else if (Translator.getCurrentValue("resReport_SystemTest").Equals(sheet.Name))
                    {
                        List<SystemTestResult>? datas = XslHelper.ReadSheet<SystemTestResult>(sheet);

                        if (datas == null)
                            return false;

                        systemDatas.AddRange(datas);
                    }
                    else
                        return false;

                }

                // every sheet is read before any is saved
                if (batteryDatas.Count > 0 && !await _batteryTestResultService.Insert(batteryDatas.Select(x => x.ConvertToDto())))
                    return false;
                // Battery rows are inserted before system rows; if the second insert fails, the
                // method returns false after the first has already been submitted.
                if (systemDatas.Count > 0 && !await _systemTestResultService.Insert(systemDatas.Select(x => x.ConvertToDto())))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                LogService.Error(e.Message);
                return false;
            }
        }

        private async Task<bool> ImportFromCSV(string filePath, string batteryTestType, string systemTestType)
        {
            // Read outside the try, so a file that cannot be opened throws to ImportTestResult and
            // shows import-failed rather than a format error.
            string[] csvData = File.ReadAllLines(filePath);

            try
            {
                var batteryTestData = new List<BatteryTestResultDto>();
                var systemTestDatas = new List<SystemTestResultDto>();
                var dataCount = csvData.Length;
                var percentage = 0;
                // Starts at 1 to skip the header row; column 1 of each row holds the localized
                // test-type label.
                for (int index = 1; index < csvData.Length; index++)
                {
                    var stringData = XslHelper.SplitCsvLine(csvData[index]);
                    // A row with fewer than two fields throws here and the catch turns the whole
                    // import into false.
                    var field = stringData[1];

                    if(field.Equals(batteryTestType))
                    {
                        var data = ConvertCsVDataToTestResult<BatteryTestResult>(stringData);
                        batteryTestData.Add(data.ConvertToDto());
                    }                        
                    else if (field.Equals(systemTestType))
                    {
                        var data = ConvertCsVDataToTestResult<SystemTestResult>(stringData);
                        systemTestDatas.Add(data.ConvertToDto());
                    }
                    else
                        continue;
                    // Progress is reported only when the whole percent changes; with 201 lines,
                    // row 100 gives (int)(100 / 201.0 * 100) = 49. The last row gives 200/201,
                    // which is 99, so this loop never reports 100.
                    var updatePercentage = (int)((index / (double)dataCount) * 100);
                    if (updatePercentage != percentage)
                    {
                        backgroundWorkerWindow.Worker_ProgressChanged(updatePercentage);
                        percentage = updatePercentage;
                    }
                }

                if (batteryTestData.Count > 0 && !await _batteryTestResultService.Insert(batteryTestData))
                    return false;
                if (systemTestDatas.Count > 0 && !await _systemTestResultService.Insert(systemTestDatas))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                LogService.Error(e.Message);
                return false;
            }
        }

        private T ConvertCsVDataToTestResult<T>(string[] data)
        {
            // Fills public properties in the order reflection returns them, skipping ID and
            // IsSelected; data[0] goes to the first remaining property, so the CSV columns must
            // follow that order exactly.
            var result = Activator.CreateInstance<T>();
            var properties = typeof(T).GetProperties();
            int count = 0;
            foreach (var property in properties)
            {
                if(property.Name != "ID" && property.Name != "IsSelected")
                {
                    // Convert.ChangeType parses with the current culture, which ChangeCulture
                    // sets; a value that does not parse, or a row shorter than the property list,
                    // throws to the caller's catch.
                    property.SetValue(result, Convert.ChangeType(data[count], property.PropertyType), null);
                    count++;
                }                
            }
            return result;
        }
        private void ChangeAllowUseStatus(bool isAllow)
        {
            // The page state is notified before the progress window is shown or closed.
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

        /// <summary>
        /// Registration record for one model type, holding the service, the flag and command
        /// exposed as dynamic properties, and the import handler.
        /// </summary>
        private class TestResultInfo
        {
            public TestType DataType { get; set; }
            public object ServiceInstance { get; set; }
            public Type ModelType { get; set; }
            public bool HasResults { get; set; }
            public string PropertyName { get; set; }
            public ICommand ShowReportCommand { get; set; }
            public Func<object, Task<bool>> ImportHandler { get; set; }
        }
    }
}
