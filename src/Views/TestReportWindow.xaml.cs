/*
 * Hosts a grid of test results in a window that hides instead of closing, so the same instance can
 * be shown again. Two hand-built columns sit in front of the generated ones: a select column whose
 * header checkbox sets IsSelected on every row, and an editable note column whose text box passes
 * its row to DataGridTestNoteUpdate when it loses focus. Generated columns for ID, Note and
 * IsSelected are dropped, and the rest become read-only. Resizing, activation and result-count
 * changes refresh the grid and spread spare width over the columns.
 */
using BT910.Extensions;
using BT910.Services;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DataGrid = System.Windows.Controls.DataGrid;

namespace BT910.Views
{
    /// <summary>
    /// TestReportWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TestReportWindow : Window
    {
        /// <summary>
        /// Receives the row object whose note text box just lost focus; the subscriber decides what
        /// to do with the edited note.
        /// </summary>
        public Action<object> DataGridTestNoteUpdate { get; set; }

        public TestReportWindow()
        {
            InitializeComponent();
            SetupDataGrid(TestResultDataGrid);
            SetTexts();

            // Rebuilding the columns gives the headers and the select-all label the new language,
            // and it also replaces the header checkbox with a new, unchecked one.
            DQAService.CultureInfoChanged += () =>
            {
                SetupDataGrid(TestResultDataGrid);
                SetTexts();
            };
        }

        private void SetTexts()
        {
            Btn_Print.Content = Translator.getCurrentValue("resReport_Print");
            Btn_Export.Content = Translator.getCurrentValue("resReport_Export");
            Btn_Delete.Content = Translator.getCurrentValue("resReport_Delete");
            Txt_KeywordHit.Text = Translator.getCurrentValue("resReport_Search");
        }

        private void SetupDataGrid(DataGrid dataGrid)
        {
            // Clearing first stops repeated calls from stacking duplicate select and note columns.
            dataGrid.Columns.Clear();

            DataGridTemplateColumn checkBoxColumn = new DataGridTemplateColumn
            {
                Header = CreateHeaderCheckBox(dataGrid)
            };

            var cellCheckBoxTemplate = new FrameworkElementFactory(typeof(CheckBox));

            // The PropertyChanged trigger writes IsSelected on every click rather than when focus
            // leaves the checkbox.
            cellCheckBoxTemplate.SetBinding(
                CheckBox.IsCheckedProperty,
                new Binding("IsSelected") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
            );

            checkBoxColumn.CellTemplate = new DataTemplate { VisualTree = cellCheckBoxTemplate };

            // SetHeaderCheckBox expects the select-all checkbox in the header of column 0.
            dataGrid.Columns.Insert(0, checkBoxColumn);

            //Remark 欄位可編輯
            DataGridTemplateColumn noteColumn = new DataGridTemplateColumn
            {
                Header = Translator.getCurrentValue("resReportColumn_TestInfo")
            };

            var cellTextBoxTemplate = new FrameworkElementFactory(typeof(TextBox));
            cellTextBoxTemplate.SetBinding(
                TextBox.TextProperty,
                new Binding("Note") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
            );

            cellTextBoxTemplate.SetValue(
                TextBox.StyleProperty,
                Application.Current.Resources["TestNoteTextBoxStyle"]
            );

            // Only the display template reports focus loss; the editing template built below has
            // no such handler.
            cellTextBoxTemplate.AddHandler(
                TextBox.LostFocusEvent,
                new RoutedEventHandler((s, e) =>
                {
                    var textbox = s as TextBox;
                    DataGridTestNoteUpdate?.Invoke(textbox.DataContext);
                })
            );

            noteColumn.CellTemplate = new DataTemplate { VisualTree = cellTextBoxTemplate };

            var cellEditingTextBoxTemplate = new FrameworkElementFactory(typeof(TextBox));
            cellEditingTextBoxTemplate.SetBinding(
                TextBox.TextProperty,
                new Binding("Note") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }
            );

            cellEditingTextBoxTemplate.SetValue(
                TextBox.StyleProperty,
                Application.Current.Resources["TestNoteTextBoxStyle"]
            );

            noteColumn.CellEditingTemplate = new DataTemplate { VisualTree = cellEditingTextBoxTemplate };

            dataGrid.Columns.Insert(1, noteColumn);
        }

        private void DataGrid_TestDataList_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            var propertyDescriptor = e.PropertyDescriptor as PropertyDescriptor;
            if (propertyDescriptor != null)
            {
                // Note and IsSelected already have hand-built columns, and ID is kept out of the
                // grid.
                if (propertyDescriptor.Name == "ID" || propertyDescriptor.Name == "Note" || propertyDescriptor.Name == "IsSelected")
                {
                    e.Cancel = true;
                    return;
                }

                var descriptionAttribute = propertyDescriptor.Attributes.OfType<LocalizationDescriptionAttribute>().FirstOrDefault();
                if (descriptionAttribute != null)
                {
                    string key = descriptionAttribute.Description;
                    // The header becomes the attribute's Description value as it stands;
                    // properties without the attribute keep the default header.
                    e.Column.Header = key;
                }
                e.Column.IsReadOnly = true;
            }
        }

        private CheckBox CreateHeaderCheckBox(DataGrid dataGrid)
        {
            CheckBox allCheckBox = new CheckBox();
            allCheckBox.Foreground = new SolidColorBrush(Colors.White);
            allCheckBox.Content = Translator.getCurrentValue("resReportColumn_SelectAll");

            allCheckBox.Checked += (s, e) => SetAllCheckBoxes(dataGrid, true);
            allCheckBox.Unchecked += (s, e) => SetAllCheckBoxes(dataGrid, false);

            return allCheckBox;
        }

        private void SetAllCheckBoxes(DataGrid dataGrid, bool isChecked)
        {
            foreach (var item in dataGrid.Items)
            {
                // Every row object must expose a public IsSelected property; reflection lets this
                // work for any row type. The refresh that follows re-renders the rows so their
                // checkboxes show the new values.
                item.GetType().GetProperty("IsSelected").SetValue(item, isChecked);
            }

            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Searches depth-first below the parent, which is itself not tested, and returns the first
        /// descendant of type T, or null when there is none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T) return (T)child;

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null) return childOfChild;
            }
            return null;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close and hiding keeps the window object alive, with its grid and
            // handlers, so it can be shown again.
            e.Cancel = true;
            Hide();
        }

        internal void SetHeaderCheckBox(bool isChecked)
        {
            // Setting IsChecked raises Checked or Unchecked when the value changes, which also
            // selects or clears every row through SetAllCheckBoxes.
            CheckBox headerCheckBox = TestResultDataGrid.Columns[0].Header as CheckBox;

            headerCheckBox.IsChecked = isChecked;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReloadDataGrid();
        }

        private void AdjustDataGridColumnWidths()
        {
            double availableWidth = TestResultDataGrid.ActualWidth;

            if (TestResultDataGrid.Columns.Count > 0 && TestResultDataGrid.Items.Count > 0)
            {
                double totalColumnWidth = TestResultDataGrid.Columns.Sum(c => c.ActualWidth);

                if (totalColumnWidth < availableWidth)
                {
                    // Spare width is shared equally: a grid 1000 px wide with 5 columns totalling
                    // 700 px gives each column 60 px more. Columns only grow here and are never
                    // narrowed.
                    double additionalWidthPerColumn = (availableWidth - totalColumnWidth) / TestResultDataGrid.Columns.Count;
                    foreach (var column in TestResultDataGrid.Columns)
                    {
                        column.Width = new DataGridLength(column.ActualWidth + additionalWidthPerColumn, DataGridLengthUnitType.Pixel);
                    }
                }
            }

            TestResultDataGrid.Items.Refresh();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            ReloadDataGrid();
        }

        internal async void TestResultsChanged(int count)
        {
            // A positive count reloads after a 250 ms pause, and zero or less hides the window.
            // Dispatcher.Invoke runs either action on the window's thread, whichever thread the
            // method resumes on.
            if (count > 0)
            {
                await Task.Delay(250);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ReloadDataGrid();
                }));

            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    Hide();
                }));

            }

        }

        private void ReloadDataGrid()
        {
            // Updating layout first makes the ActualWidth values current before
            // AdjustDataGridColumnWidths reads them.
            TestResultDataGrid.UpdateLayout();
            TestResultDataGrid.Items.Refresh();

            AdjustDataGridColumnWidths();
        }
    }
}
