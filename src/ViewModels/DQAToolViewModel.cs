/*
 * Drives a tool view with three features: a list of cultures to switch the UI language to, a
 * catalogue of localized error messages that can be shown as message boxes, and test-result data
 * types found by reflection that can be seeded through MockDataService. The constructor builds all
 * commands and then fills the three lists, and each initializer also picks a default selection.
 * Changing SelectedMessageGroup rebuilds MessageItems. The checked TestDataTypeItem entries drive
 * GenerateTestData, which reports progress through one BackgroundWorkerWindow created in the
 * constructor and shared with HideDialogCommand. Most commands catch their failures and show them
 * in a message box rather than rethrowing.
 */
using BT910.Attributes;
using BT910.Dtos;
using BT910.Services;
using BT910.Views;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace BT910.ViewModels
{
    public class DQAToolViewModel : ViewModelBase
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly MockDataService _mockDataService;
        /// <summary>
        /// Created once per view model instance with the resLoading text; GenerateTestData feeds it
        /// progress and closes it, and HideDialogCommand hides it.
        /// </summary>
        private readonly BackgroundWorkerWindow _backgroundWorkerWindow;

        /// <summary>
        /// CultureCode is passed unchanged to DQAService.ChangeCulture; DisplayName is only the
        /// label shown in the list.
        /// </summary>
        public class LanguageItem
        {
            public string CultureCode { get; set; }
            public string DisplayName { get; set; }
        }

        private System.Collections.ObjectModel.ObservableCollection<LanguageItem> _availableLanguages;
        public System.Collections.ObjectModel.ObservableCollection<LanguageItem> AvailableLanguages
        {
            get { return _availableLanguages; }
            set { _availableLanguages = value; OnPropertyChanged(nameof(AvailableLanguages)); }
        }

        private LanguageItem _selectedLanguage;
        public LanguageItem SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { _selectedLanguage = value; OnPropertyChanged(nameof(SelectedLanguage)); }
        }

        public ICommand ChangeLanguageCommand { get; }

        /// <summary>
        /// LoadMessageItems compares Name as an exact string to decide which items to build, so
        /// renaming a group changes what it shows.
        /// </summary>
        public class MessageGroup
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        private System.Collections.ObjectModel.ObservableCollection<MessageGroup> _messageGroups;
        public System.Collections.ObjectModel.ObservableCollection<MessageGroup> MessageGroups
        {
            get { return _messageGroups; }
            set { _messageGroups = value; OnPropertyChanged(nameof(MessageGroups)); }
        }

        private MessageGroup _selectedMessageGroup;
        public MessageGroup SelectedMessageGroup
        {
            get { return _selectedMessageGroup; }
            set
            {
                _selectedMessageGroup = value;
                OnPropertyChanged(nameof(SelectedMessageGroup));
                // Setting the group rebuilds MessageItems at once and resets SelectedMessageItem
                // to the first entry, or to null when the group has no items.
                LoadMessageItems();
            }
        }

        /// <summary>
        /// TitleKey and MessageKey are resource keys resolved through Translator only when the
        /// message is shown; DisplayName labels the entry in the list.
        /// </summary>
        public class MessageItem
        {
            /// <summary>
            /// ShowMessage acts only on Error; items of the other kinds produce no message box.
            /// </summary>
            public enum MessageType
            {
                Error,
                Warning,
                Toast,
                BackgroundWorker_Download,
                BackgroundWorker_FWUpdate,
                BackgroundWorker_Loading,
                BackgroundWorker_Importing,
                BackgroundWorker_Printing
            }

            public MessageType Type { get; set; }
            public string TitleKey { get; set; } = string.Empty;
            public string MessageKey { get; set; } = string.Empty;
            public string DisplayName { get; set; } = string.Empty;
        }

        private System.Collections.ObjectModel.ObservableCollection<MessageItem> _messageItems;
        public System.Collections.ObjectModel.ObservableCollection<MessageItem> MessageItems
        {
            get { return _messageItems; }
            set { _messageItems = value; OnPropertyChanged(nameof(MessageItems)); }
        }

        private MessageItem _selectedMessageItem;
        public MessageItem SelectedMessageItem
        {
            get { return _selectedMessageItem; }
            set { _selectedMessageItem = value; OnPropertyChanged(nameof(SelectedMessageItem)); }
        }

        public ICommand ShowMessageCommand { get; }
        public ICommand HideDialogCommand { get; }

        /// <summary>
        /// DtoType is the type argument used when seeding data or showing the database-full message
        /// for this entry. IsSelected raises its own PropertyChanged, so check boxes bound to an
        /// item update without the list being replaced.
        /// </summary>
        public class TestDataTypeItem
        {
            private bool _isSelected;
            public Type DtoType { get; set; }
            public string DisplayName { get; set; }
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Returns DisplayName so the item shows its label when it is rendered as plain text.
            /// </summary>
            public override string ToString()
            {
                return DisplayName;
            }
        }

        private TestDataTypeItem _selectedTestResultType;
        public TestDataTypeItem SelectedTestResultType
        {
            get { return _selectedTestResultType; }
            set { _selectedTestResultType = value; OnPropertyChanged(nameof(SelectedTestResultType)); }
        }

        public ICommand ShowDatabaseFullMessageCommand { get; }

        private System.Collections.ObjectModel.ObservableCollection<TestDataTypeItem> _testDataTypes;
        public System.Collections.ObjectModel.ObservableCollection<TestDataTypeItem> TestDataTypes
        {
            get { return _testDataTypes; }
            set { _testDataTypes = value; OnPropertyChanged(nameof(TestDataTypes)); }
        }

        public ICommand GenerateTestDataCommand { get; }
        public ICommand SelectAllDataTypesCommand { get; }

        /// <summary>
        /// Also holds the toggle state for SelectAllDataTypes, which compares it with the literal
        /// "Select All", so the two strings must stay in step.
        /// </summary>
        private string _selectAllButtonText = "Select All";
        public string SelectAllButtonText
        {
            get { return _selectAllButtonText; }
            set { _selectAllButtonText = value; OnPropertyChanged(nameof(SelectAllButtonText)); }
        }

        public DQAToolViewModel(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            _mockDataService = _serviceProvider.GetRequiredService<MockDataService>();
            // The loading text is resolved once, here, in whatever culture is active when the view
            // model is built.
            _backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resLoading"));

            ChangeLanguageCommand = new Command.RelayCommand(ChangeLanguage);
            ShowMessageCommand = new Command.RelayCommand(ShowMessage);
            HideDialogCommand = new Command.RelayCommand(() => _backgroundWorkerWindow.Hide());
            ShowDatabaseFullMessageCommand = new Command.RelayCommand(ShowDatabaseFullMessage);
            GenerateTestDataCommand = new Command.RelayCommand(GenerateTestData);
            SelectAllDataTypesCommand = new Command.RelayCommand(SelectAllDataTypes);

            // Each initializer replaces its collection and picks a default selection, so bindings
            // see populated lists once construction ends.
            InitializeLanguages();
            InitializeMessageGroups();
            InitializeTestDataTypes();
        }

        private void InitializeLanguages()
        {
            AvailableLanguages = new System.Collections.ObjectModel.ObservableCollection<LanguageItem>
            {
                new LanguageItem { CultureCode = "en", DisplayName = "英文" },
                new LanguageItem { CultureCode = "de", DisplayName = "德文" },
                new LanguageItem { CultureCode = "fr", DisplayName = "法文" },
                new LanguageItem { CultureCode = "es", DisplayName = "西班牙文" },
                new LanguageItem { CultureCode = "it-IT", DisplayName = "義大利文" },
                new LanguageItem { CultureCode = "nl-NL", DisplayName = "荷蘭文" },
                new LanguageItem { CultureCode = "pl-PL", DisplayName = "波蘭文" },
                new LanguageItem { CultureCode = "pt-PT", DisplayName = "葡萄牙文" },
                new LanguageItem { CultureCode = "tr-TR", DisplayName = "土耳其文" },
                new LanguageItem { CultureCode = "ro", DisplayName = "羅馬尼亞文" },
                new LanguageItem { CultureCode = "zh-CN", DisplayName = "簡體中文" },
                new LanguageItem { CultureCode = "zh-TW", DisplayName = "繁體中文" }
            };

            // 设置当前选中的语言
            var currentCulture = CultureInfo.CurrentUICulture.Name;
            // Matching uses the exact culture name. A UI culture of "de-DE" does not match "de",
            // so it falls back to the first entry, English.
            SelectedLanguage = AvailableLanguages.FirstOrDefault(l => l.CultureCode == currentCulture)
                ?? AvailableLanguages.FirstOrDefault();
        }

        private void InitializeMessageGroups()
        {
            MessageGroups = new System.Collections.ObjectModel.ObservableCollection<MessageGroup>
            {
                new MessageGroup { Name = "Error Messages", Description = "Error messages displayed to users" }
            };

            // Assigning through the property triggers LoadMessageItems in its setter.
            SelectedMessageGroup = MessageGroups.FirstOrDefault();
            LoadMessageItems();
        }

        /// <summary>
        /// Rebuilds MessageItems from scratch for the current group. A null group gives an empty
        /// list, "Error Messages" gives the fixed error entries, and any other name gives an empty
        /// list. Each call replaces the collection instead of editing it, so the view rebinds to
        /// the new instance.
        /// </summary>
        private void LoadMessageItems()
        {
            if (SelectedMessageGroup == null)
            {
                MessageItems = new System.Collections.ObjectModel.ObservableCollection<MessageItem>();
                return;
            }

            if (SelectedMessageGroup.Name == "Error Messages")
            {
                MessageItems = new System.Collections.ObjectModel.ObservableCollection<MessageItem>
                {
                    new MessageItem { MessageKey = "resReport_PrintFailed", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "列印失敗" },
                    new MessageItem { MessageKey = "resReport_ExportFailed", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "匯出失敗" },
                    new MessageItem { MessageKey = "resViewResult_ImportFailed", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "匯入失敗" },
                    new MessageItem { MessageKey = "resDownload_Failed", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "下載失敗" },
                    new MessageItem { MessageKey = "resDownload_ErrorMessage", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "失去連線，下載失敗" },
                    new MessageItem { MessageKey = "resDelete_ErrorMessage", TitleKey = "resDelete_ErrorTitle", Type = MessageItem.MessageType.Error, DisplayName = "刪除失敗" },
                    new MessageItem { MessageKey = "resDeleteTestResult_ErrorConnectionMessage", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "失去連線，刪除失敗" },
                    new MessageItem { MessageKey = "resFWUpdate_Failed", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "韌體更新失敗" },
                    new MessageItem { MessageKey = "resFWUpdate_FileInvalid", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "韌體檔案無效" },
                    new MessageItem { MessageKey = "resFWUpdate_FileNotMatch", TitleKey = "resError", Type = MessageItem.MessageType.Error, DisplayName = "韌體檔案不匹配" }
                };
            }
            else
            {
                MessageItems = new System.Collections.ObjectModel.ObservableCollection<MessageItem>();
            }

            // The selection is null when the list is empty, and ShowMessage then returns without
            // doing anything.
            SelectedMessageItem = MessageItems.FirstOrDefault();
        }

        /// <summary>
        /// Scans every type in the executing assembly for test-result classes. For each one that
        /// carries a TestResultConfigAttribute with a DtoType, it adds an entry whose DtoType comes
        /// from the attribute, not from the scanned class itself.
        /// </summary>
        private void InitializeTestDataTypes()
        {
            // 使用反射动态获取所有TestResultDto类型
            var testResultDtoTypes = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Models.TestResultBase<>).GetGenericTypeDefinition()) ||
                           IsTestResultType(t))
                .ToList();

            TestDataTypes = new System.Collections.ObjectModel.ObservableCollection<TestDataTypeItem>();

            foreach (var type in testResultDtoTypes)
            {
                var attribute = type.GetCustomAttribute<TestResultConfigAttribute>();
                // Classes without the attribute, or whose attribute has a null DtoType, are
                // skipped silently. The label is the translated DisplayNameKey, or the class name
                // when the lookup returns null.
                if (attribute?.DtoType != null)
                {
                    // 根据资源键获取显示名称
                    var displayName = Translator.getCurrentValue(attribute.DisplayNameKey) ?? type.Name;
                    TestDataTypes.Add(new TestDataTypeItem
                    {
                        DtoType = attribute.DtoType,
                        DisplayName = displayName,
                        IsSelected = false // 默认不选中任何
                    });
                }
            }

            // When nothing is found, two hard-coded entries for the battery and system DTOs
            // replace the collection, so the list is never left empty.
            if (TestDataTypes.Count == 0)
            {
                // 如果没有找到任何类型，使用默认的硬编码类型
                TestDataTypes = new System.Collections.ObjectModel.ObservableCollection<TestDataTypeItem>
            {
                new TestDataTypeItem { DtoType = typeof(BatteryTestResultDto), DisplayName = "Battery Test", IsSelected = false },
                new TestDataTypeItem { DtoType = typeof(SystemTestResultDto), DisplayName = "System Test", IsSelected = false }
            };
            }

            // Defaults SelectedTestResultType to the first entry so ShowDatabaseFullMessage works
            // before the user picks one. This selection is separate from the IsSelected check
            // boxes that GenerateTestData reads.
            SelectedTestResultType = TestDataTypes.FirstOrDefault();
        }

        /// <summary>
        /// Walks the base-class chain from the immediate base and returns true when any ancestor is
        /// a constructed form of TestResultBase&lt;&gt;. For example, it matches a class deriving
        /// from TestResultBase&lt;X&gt;, or from another class that does. The open generic itself
        /// is not matched because the walk starts at its base, and interfaces are not examined.
        /// </summary>
        private bool IsTestResultType(Type type)
        {
            // 检查是否继承自TestResultBase<>
            Type currentType = type.BaseType;
            // The chain ends at object, whose BaseType is null, so the loop always terminates.
            while (currentType != null)
            {
                if (currentType.IsGenericType && currentType.GetGenericTypeDefinition() == typeof(Models.TestResultBase<>))
                {
                    return true;
                }
                currentType = currentType.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Hands the chosen culture code to DQAService.ChangeCulture and reports the outcome; with
        /// no selection it does nothing.
        /// </summary>
        private void ChangeLanguage()
        {
            if (SelectedLanguage == null) return;

            try
            {
                DQAService.ChangeCulture(SelectedLanguage.CultureCode);
                MessageBox.Show("Language changed successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to change language: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resolves the selected item's title and message keys through Translator, using an empty
        /// string for an empty key. It shows an error box only when the item's Type is Error.
        /// </summary>
        private void ShowMessage()
        {
            if (SelectedMessageItem == null) return;

            try
            {
                var messageType = SelectedMessageItem.Type;
                var titleKey = SelectedMessageItem.TitleKey;
                var messageKey = SelectedMessageItem.MessageKey;

                string title = string.IsNullOrEmpty(titleKey) ? string.Empty : Translator.getCurrentValue(titleKey);
                string message = string.IsNullOrEmpty(messageKey) ? string.Empty : Translator.getCurrentValue(messageKey);

                if (messageType == MessageItem.MessageType.Error)
                {
                    MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to show message: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Looks up the private generic ShowDatabaseFullMessageGeneric by name and closes it over
        /// the selected entry's DtoType, so the type chosen at runtime becomes T. Exceptions thrown
        /// inside the invoked method arrive wrapped in a TargetInvocationException and are caught
        /// below along with reflection errors.
        /// </summary>
        private void ShowDatabaseFullMessage()
        {
            if (SelectedTestResultType == null) return;

            try
            {
                // 根据选中的测试结果类型显示相应的数据库空间不足消息
                var method = typeof(DQAToolViewModel).GetMethod(nameof(ShowDatabaseFullMessageGeneric),
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

                var genericMethod = method.MakeGenericMethod(SelectedTestResultType.DtoType);
                genericMethod.Invoke(this, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to show database full message: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chooses the message by the simple name of T, not its full name. BatteryTestResultDto
        /// maps to resDownload_BTFull and SystemTestResultDto to resDownload_STFull; any other type
        /// shows an empty message under the resError title.
        /// </summary>
        private void ShowDatabaseFullMessageGeneric<T>()
        {
            // 根据DTO类型显示相应的资源消息
            string fullMessage;

            switch (typeof(T).Name)
            {
                case nameof(BatteryTestResultDto):
                    fullMessage = Translator.getCurrentValue("resDownload_BTFull");
                    break;
                case nameof(SystemTestResultDto):
                    fullMessage = Translator.getCurrentValue("resDownload_STFull");
                    break;
                default:
                    fullMessage = string.Empty;
                    break;
            }

            MessageBox.Show(fullMessage, Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Seeds mock data for every checked entry in TestDataTypes. When all entries are checked
        /// it calls SeedAllDataAsync once. Otherwise it seeds each checked type in turn and
        /// advances progress by 100 divided by the number checked. Because it is async void, it
        /// catches its own exceptions, closing the progress window and showing the error.
        /// </summary>
        private async void GenerateTestData()
        {
            var selectedTypes = TestDataTypes.Where(t => t.IsSelected).ToList();
            if (selectedTypes.Count == 0)
            {
                MessageBox.Show("Please select at least one test data type to generate.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                _backgroundWorkerWindow.Worker_ProgressChanged(0);

                // 生成数据 - 使用实际的MockDataService方法
                if (selectedTypes.Count == TestDataTypes.Count)
                {
                    // 如果选择了所有类型，使用全量数据生成
                    await _mockDataService.SeedAllDataAsync();
                }
                else
                {
                    // 如果只选择了部分类型，根据选择的类型生成相应数据
                    int progress = 0;
                    foreach (var type in selectedTypes)
                    {
                        await GenerateDataForType(type.DtoType);
                        // This is integer division. With 3 types each step adds 33, giving 33, 66
                        // and 99; with 7 types each step adds 14, reaching 98. The call after the
                        // loop sets 100 in every case.
                        progress += (100 / selectedTypes.Count);
                        _backgroundWorkerWindow.Worker_ProgressChanged(Math.Min(progress, 100));
                    }
                }

                _backgroundWorkerWindow.Worker_ProgressChanged(100);
                // Waits half a second at 100 before closing the window and announcing success.
                await Task.Delay(500);
                _backgroundWorkerWindow.Close();
                MessageBox.Show("Test data generation completed successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                _backgroundWorkerWindow.Close();
                MessageBox.Show($"Failed to generate test data: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Finds SeedSpecificDataAsync on MockDataService by name, at any visibility, and closes it
        /// over dtoType. That method must be a generic definition with one type parameter that
        /// returns a Task; otherwise MakeGenericMethod or the cast throws and the caller reports
        /// the failure. If the method is missing, it seeds all data instead, so with several types
        /// checked the full seed runs once per type.
        /// </summary>
        private async Task GenerateDataForType(Type dtoType)
        {
            // 根据 DTO 类型调用特定的数据生成方法
            var seedMethod = typeof(MockDataService).GetMethod(
                "SeedSpecificDataAsync",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            if (seedMethod != null)
            {
                var genericMethod = seedMethod.MakeGenericMethod(dtoType);
                await(Task)genericMethod.Invoke(_mockDataService, null);
            }
            else
            {
                // 备用方案：使用全量数据生成
                await _mockDataService.SeedAllDataAsync();
            }
        }

        /// <summary>
        /// Toggles between checking and unchecking every entry, and flips the button text that
        /// holds the state. It then replaces the collection with a new one over the same items,
        /// which raises PropertyChanged for TestDataTypes so views bound to the list refresh too.
        /// </summary>
        private void SelectAllDataTypes()
        {
            bool selectAll = SelectAllButtonText == "Select All";
            SelectAllButtonText = selectAll ? "Deselect All" : "Select All";

            foreach (var dataType in TestDataTypes)
            {
                dataType.IsSelected = selectAll;
            }

            TestDataTypes = new System.Collections.ObjectModel.ObservableCollection<TestDataTypeItem>(TestDataTypes);
        }
    }
}
