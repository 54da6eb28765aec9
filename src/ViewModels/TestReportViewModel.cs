/*
 * Provides a generic report page for test results of type TModel, stored by an IDataService as
 * TDto. Results are loaded from the service, each DTO is wrapped in a TModel, the list is sorted
 * by TestTime newest first, and it is exposed as TestResults; Search replaces that collection with
 * matching rows. Print, Export and Delete act on the rows whose IsSelected is true. Each locks the
 * UI and shows a progress window while the work runs on a background task, then unlocks in a
 * finally block. A service count change reloads the list and raises TestResultsChanged. A culture
 * change rebuilds the title and progress window and reloads. The owner supplies the
 * AllowUseChanged, SetHeaderCheckBox and TestResultsChanged delegates.
 */
using BT910.Command;
using BT910.Database;
using BT910.Models;
using BT910.Services;
using BT910.Views;
using ClosedXML.Excel;
using Microsoft.Win32;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using PageOrientation = System.Printing.PageOrientation;

namespace BT910.ViewModels;

internal class TestReportViewModel<TModel, TDto> : TestReportViewModelBase<TModel, TDto>
    where TModel : TestResultBase<TDto>
{
    public ICommand PrintCommand { get; }
    public ICommand ExportCommand { get; }
    public ICommand DeleteCommand { get; }
    public ICommand SearchCommand { get; }
    


    public TestReportViewModel(IDataService<TDto> testResultService
                    )
    {
        _testResultService = testResultService;
        // A change in the stored count reloads the list first, then reports the count, so
        // listeners see the new rows when TestResultsChanged fires.
        testResultService.ResultCountChanged += async (count) =>
        {
            await LoadTestResults();
            TestResultsChanged?.Invoke(count);
        };
        testResultService.ProgressChanged += percent => backgroundWorkerWindow.Worker_ProgressChanged(percent);
        // An empty collection gives bindings a list before the first load completes.
        TestResults = new System.Collections.ObjectModel.ObservableCollection<TModel>();

        PrintCommand = new RelayCommand(Print);
        ExportCommand = new RelayCommand(Export);
        DeleteCommand = new RelayCommand(Delete);
        SearchCommand = new RelayCommand<string>(Search);

        // initializeView is async void, so the constructor returns before the results have loaded.
        initializeView();
    }
}

internal abstract class TestReportViewModelBase<TModel, TDto> : ViewModelBase
where TModel : TestResultBase<TDto>
{
    private string _testResultType;
    private System.Collections.ObjectModel.ObservableCollection<TModel> _testResults;
    private Visibility _loadingMaskVisibility;
    private Cursor _cursorStyle;

    public string MainWindowTitle { get; set; } = LandarenTesterConstants.APPLICATION_NAME;
    public string AppName => LandarenTesterConstants.APPLICATION_NAME;
    public string TestResultType
    {
        get => _testResultType;
        set
        {
            _testResultType = value;
            OnPropertyChanged(nameof(TestResultType));
        }
    }
    public System.Collections.ObjectModel.ObservableCollection<TModel> TestResults
    {
        get => _testResults;
        set
        {
            _testResults = value;
            OnPropertyChanged(nameof(TestResults));
        }
    }

    public Visibility LoadingMaskVisibility
    {
        get => _loadingMaskVisibility;
        set
        {
            _loadingMaskVisibility = value;
            OnPropertyChanged(nameof(LoadingMaskVisibility));
        }
    }

    public Cursor CursorStyle
    {
        get => _cursorStyle;
        set
        {
            _cursorStyle = value;
            OnPropertyChanged(nameof(CursorStyle));
        }
    }


    internal IDataService<TDto> _testResultService { get; set; }
    /// <summary>
    /// Full sorted list from the last LoadTestResults; Search does not change it. It stays a
    /// deferred query, so each enumeration builds new TModel objects.
    /// </summary>
    internal IEnumerable<TModel>? AllResults { get; set; }
    internal IServiceProvider _serviceProvider;
    internal NavigationService _navigationService { get; set; }
    /// <summary>
    /// Set by the owner; called with false when a long operation starts and true when it ends.
    /// </summary>
    internal Action<bool> AllowUseChanged { get; set; }
    internal Action<bool> SetHeaderCheckBox { get; set; }
    internal Action<int>? TestResultsChanged { get; set; }
    internal BackgroundWorkerWindow backgroundWorkerWindow { get; set; } = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"))!;
    internal string _defaultFileName { get; set; } = "Report";

    internal TestReportViewModelBase()
    {
        // A language change re-runs initializeView so the title, file name and progress window
        // text use the new language.
        DQAService.CultureInfoChanged += () =>
        {
            initializeView();
        };
        // through the field: initializeView replaces the window
        XslHelper.ProgressChanged += percent => backgroundWorkerWindow.Worker_ProgressChanged(percent);
        PrintService.ProgressChanged += percent => backgroundWorkerWindow.Worker_ProgressChanged(percent);
    }

    /// <summary>
    /// The window and title are set before the first await; callers cannot await the reload that
    /// follows.
    /// </summary>
    internal async void initializeView()
    {
        backgroundWorkerWindow = new BackgroundWorkerWindow(Translator.getCurrentValue("resDownload_Transferring"))!;
        TestResultType = GetLocalizedTestType();
        MainWindowTitle = AppName + " - " + TestResultType;
        _defaultFileName = TestResultType;
        await LoadTestResults();
    }

    /// <summary>
    /// The result feeds both the window title and the default file name.
    /// </summary>
    private string GetLocalizedTestType()
    {
        //取得 TModel 的 Description屬性
        var description = typeof(TModel).GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;

        // 如果有設置Description，返回其內容；否則返回類型名稱
        return description?.Description ?? typeof(TModel).Name;
    }

    internal async Task LoadTestResults()
    {
        LoadingMaskVisibility = Visibility.Visible;

        AllResults = ConvertToModelList(await _testResultService.GetAllAsync());
        // Sorting uses reflection, so every TModel must have a public TestTime property; values
        // are compared as objects, newest first.
        AllResults = AllResults.OrderByDescending(x => x.GetType().GetProperty("TestTime").GetValue(x, null));
        TestResults = new System.Collections.ObjectModel.ObservableCollection<TModel>(AllResults);

        LoadingMaskVisibility = Visibility.Collapsed;
    }

    internal IEnumerable<TDto> ConvertToDtoList(IEnumerable<TModel> values) =>
         values.Select(x => x.ConvertToDto());
    /// <summary>
    /// Each DTO becomes a TModel through a public constructor that takes the DTO as its only
    /// argument; Select is lazy, so this runs when the sequence is enumerated.
    /// </summary>
    internal IEnumerable<TModel> ConvertToModelList(IEnumerable<TDto> values) =>
        values.Select(x => Activator.CreateInstance(typeof(TModel), [x]) as TModel);

    /// <summary>
    /// The printable area from the chosen printer is truncated to whole device units and used both
    /// to render pages and to size each page visual.
    /// </summary>
    internal async void Print()
    {
        var dataSelected = GetSelectedData();
        // GetSelectedData has already shown a message when nothing is selected.
        if (dataSelected == null) return;
        var datas = dataSelected!.Cast<object>().ToList();

        int printAbleAreaWidth;
        int printAbleAreaHeight;
        PrintDialog printDialog = new PrintDialog();

        printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
        if (printDialog.ShowDialog() == true)
        {
            printAbleAreaWidth = (int)printDialog.PrintableAreaWidth;
            printAbleAreaHeight = (int)printDialog.PrintableAreaHeight;

            ChangeAllowUseStatus(false);
            try
            {
                // 在背景線程中生成並凍結列印內容
                var printSources = await Task.Run(() =>
                {
                    var sources = PrintService.Print(datas, printAbleAreaWidth, printAbleAreaHeight);
                    
                    // 凍結所有 BitmapSource 以便跨線程使用
                    foreach (var source in sources)
                    {
                        // A frozen BitmapSource can be used from the UI thread even though it was
                        // created on a pool thread.
                        if (source.CanFreeze)
                        {
                            source.Freeze();
                        }
                    }
                    
                    return sources;
                });

                // 在 UI 線程中啟動列印
                int current = 1;
                int total = printSources.Count;
                int lastPercent = 0;

                foreach (var bitmapSource in printSources)
                {
                    var image = new System.Windows.Controls.Image { Source = bitmapSource };
                    image.Measure(new Size(printAbleAreaWidth, printAbleAreaHeight));
                    image.Arrange(new Rect(0, 0, printAbleAreaWidth, printAbleAreaHeight));
                    // Each page is sent as its own print job.
                    printDialog.PrintVisual(image, "Print");

                    // Progress is reported only when the whole percent changes: with 3 pages it
                    // reports 33, 66 and 100; with 300 pages the first page gives 0 and is
                    // skipped.
                    int currentPercent = (int)((current / (double)total) * 100);
                    if (currentPercent != lastPercent)
                    {
                        backgroundWorkerWindow.Worker_ProgressChanged(currentPercent);
                        lastPercent = currentPercent;
                    }
                    current++;
                }
            }
            catch (Exception exc)
            {
                LogService.Error(exc.Message);
                MessageBox.Show(Translator.getCurrentValue("resReport_PrintFailed"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                ChangeAllowUseStatus(true);
            }
        }
    }

    internal async void Export()
    {
        var DataSelected = GetSelectedData();
        if (DataSelected == null) return;
        // The suggested file name comes from the first selected row's TestType property; an empty
        // value falls back to "Report".
        string typeName = DataSelected.First<TModel>().GetType().GetProperty("TestType").GetValue(DataSelected.First<TModel>()).ToString();
        typeName = string.IsNullOrEmpty(typeName) ? "Report" : typeName;

        FileDialog saveFileDialog = new SaveFileDialog()
        {
            Title = Translator.getCurrentValue("resReport_SaveAsTitle"),
            Filter = "Excel files (*.xlsx)|*.xlsx|CSV files (*.csv)|*.csv",
            DefaultExt = "xlsx",
            FileName = typeName

        };
        if (saveFileDialog.ShowDialog() == true)
        {
            try
            {
                ChangeAllowUseStatus(false);
                bool isSuccess = false;
                // The format is chosen by the file name's ending; a name ending in neither ".csv"
                // nor ".xlsx" leaves isSuccess false and shows the failure message.
                if (saveFileDialog.FileName.EndsWith(".csv"))
                {
                    isSuccess = await Task.Run(() =>
                    {
                        return XslHelper.ExportToCsv(DataSelected.ToList<TModel>(), saveFileDialog.FileName);
                    });
                }
                else if (saveFileDialog.FileName.EndsWith(".xlsx"))
                {
                    // The workbook is created on the calling thread before the background export
                    // starts.
                    XslHelper.CreateNewWorkBook();
                    isSuccess = await Task.Run(() =>
                    {
                        return XslHelper.Export(DataSelected.ToList<TModel>(), typeName, saveFileDialog.FileName);
                    });
                }


                if (isSuccess)
                {
                    MessageBox.Show(Translator.getCurrentValue("resReport_Finished"), Translator.getCurrentValue("resReport_Export"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                else
                {
                    MessageBox.Show(Translator.getCurrentValue("resReport_ExportFailed"), Translator.getCurrentValue("resReport_Export"), MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
            catch (Exception exc)
            {
                LogService.Error(exc.Message);
                MessageBox.Show(Translator.getCurrentValue("resReport_ExportFailed"), Translator.getCurrentValue("resReport_Export"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                ChangeAllowUseStatus(true);
            }
        }
    }

    /// <summary>
    /// Locking notifies the owner, shows the mask, then shows the progress window; unlocking
    /// notifies the owner, closes the window and hides the mask.
    /// </summary>
    private void ChangeAllowUseStatus(bool isAllow)
    {
        if (isAllow)
        {
            AllowUseChanged?.Invoke(true);
            backgroundWorkerWindow.Close();
            LoadingMaskVisibility = Visibility.Collapsed;
        }
        else
        {
            AllowUseChanged?.Invoke(false);
            LoadingMaskVisibility = Visibility.Visible;
            backgroundWorkerWindow.Show();
        }
    }


    /// <summary>
    /// The list is not reloaded here; reloads on service changes happen in the ResultCountChanged
    /// handler set in the constructor.
    /// </summary>
    internal async void Delete()
    {

        var DataSelected = GetSelectedData();
        if (DataSelected == null) return;
        if (MessageBox.Show(Translator.getCurrentValue("resReport_DeleteConfirm"), Translator.getCurrentValue("resInfo"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
        {
            return;
        }
        try
        {
            ChangeAllowUseStatus(false);
            var success = await Task.Run(
                () => _testResultService.Delete(ConvertToDtoList(DataSelected)));
            if (!success)
            {
                MessageBox.Show(Translator.getCurrentValue("resDelete_ErrorMessage"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception exc)
        {
            LogService.Error(exc.Message);
            MessageBox.Show(Translator.getCurrentValue("resDelete_ErrorMessage"), Translator.getCurrentValue("resError"), MessageBoxButton.OK, MessageBoxImage.Error);

        }
        finally
        {
            ChangeAllowUseStatus(true);
            // Clears the header select-all box whatever the outcome.
            SetHeaderCheckBox?.Invoke(false);
        }


    }
    /// <summary>
    /// 取得選取的TestResults
    /// </summary>
    /// <returns></returns>
    private IEnumerable<TModel>? GetSelectedData()
    {
        // Returns a lazy query over TestResults that is evaluated again each time the caller
        // enumerates it. Both the empty case (with a message) and any reflection error (logged, no
        // message) return null.
        try
        {


            // bool.ToString() gives "True", so this keeps rows whose IsSelected property is true;
            // a TModel without that property throws and is caught below.
            var DataSelected = TestResults.Where(x => x.GetType().GetProperty("IsSelected").GetValue(x).ToString() == "True");
            if (DataSelected.Count() == 0)
            {
                MessageBox.Show(Translator.getCurrentValue("resReport_NoSelected"), Translator.getCurrentValue("resInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }
            return DataSelected;
        }
        catch (Exception exc)
        {
            LogService.Error(exc.Message);
            return null;
        }
    }
    internal async void Search(string keyword)
    {

        LoadingMaskVisibility = Visibility.Visible;
        // A keyword with this prefix is passed to DQAService as a command, and the list is left
        // unchanged.
        if (keyword.StartsWith("*@DHCDQA@*"))
        {
            DQAService.DoCommand(keyword);
        }
        else
        {
            // A null search result counts as empty; matches are sorted the same way as in
            // LoadTestResults.
            var results = ConvertToModelList(await _testResultService.SearchTestResultsAsync(keyword) ?? []);
            results = results.OrderByDescending(x => x.GetType().GetProperty("TestTime").GetValue(x, null));
            TestResults = new System.Collections.ObjectModel.ObservableCollection<TModel>(results);
        }
        LoadingMaskVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// dataContext must be a TModel, or the cast throws. The row is saved through Update on a
    /// background task, and any failure is only logged.
    /// </summary>
    internal async void SavingTestNote(object dataContext)
    {
        try
        {
            IEnumerable<TModel> DataSelected = new List<TModel>() { (TModel)dataContext };
            await Task.Run(() =>
            {
                _testResultService.Update(ConvertToDtoList(DataSelected));
            });
        }
        catch (Exception exc)
        {
            LogService.Error("SavingTestNote: " + exc.Message);
        }


    }
}
