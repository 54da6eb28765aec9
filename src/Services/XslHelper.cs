/*
 * Exports lists of objects to an XLSX sheet or a CSV file and reads them back. One column maps to
 * each public property in reflection order, skipping properties named ID and IsSelected. Headers
 * use a DescriptionAttribute when present, and each exported value is written as text prefixed
 * with an apostrophe. The static workbook is shared: Export adds a sheet and saves it, GetSheet
 * replaces it with a loaded file, and CreateNewWorkBook empties it, so a save holds every sheet
 * added since the last reset. Loops report whole-number percentages through ProgressChanged.
 */
using BT910.Extensions;
using ClosedXML.Excel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace BT910.Services
{
    public static class XslHelper
    {
        #region  Export csv and xlsx
        /// <summary>
        /// Sheets added by Export stay here until GetSheet or CreateNewWorkBook replaces the
        /// workbook.
        /// </summary>
        public static XLWorkbook workbook { get; set; } = new XLWorkbook();

        public static Action<int> ProgressChanged { get; set; }
        /// <summary>
        /// Logs and returns false when anything throws, such as a sheet name ClosedXML rejects or a
        /// file that cannot be written.
        /// </summary>
        public static bool Export<T>(List<T> data, string SheetName, string filePath)
        {
            //重點：因為Excel不支援開頭為0的數值，所以先在字串開頭加上'
            //CSV用Excel開啟，沒有CELL FORMAT的設定，會造成科學記號的問題。
            //故改為使用XLSX格式
            try
            {
                var worksheet = workbook.Worksheets.Add(SheetName);
                int columnIndex = 1;

                #region Creating header row
                int progressCount = 1;
                int totalDataCount = typeof(T).GetProperties().Length;
                int lastReportedProgress = 0;

                foreach (PropertyInfo prop in typeof(T).GetProperties())
                {
                    if (prop.Name == "ID" || prop.Name == "IsSelected") continue;
                    if (prop.GetCustomAttribute(typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute desc)
                    {
                        worksheet.Cell(1, columnIndex++).Value = desc.Description;
                    }
                    else
                    {
                        worksheet.Cell(1, columnIndex++).Value = prop.Name;

                        int progressFileWriting = (int)(progressCount / (double)totalDataCount * 100);
                        if (progressFileWriting != lastReportedProgress)
                        {
                            ProgressChanged?.Invoke(progressFileWriting);
                            lastReportedProgress = progressFileWriting;
                        }
                        progressCount++;
                    }
                }
                #endregion

                #region Creating data rows
                int rowIndex = 2;
                progressCount = 1;
                totalDataCount = data.Count;
                // Data starts on row 2, and its columns follow the same order and skips as the
                // header row; progress for 4 items is 25, 50, 75 and 100.
                foreach (T item in data)
                {
                    int colIndex = 1;
                    foreach (PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name == "ID" || prop.Name == "IsSelected") continue;
                        // A null value becomes an empty string, so the cell holds only the
                        // apostrophe; the value 007 is stored as '007.
                        string val = "'" + Convert.ToString(prop.GetValue(item, null));
                        worksheet.Cell(rowIndex, colIndex).Value = val;//If a cell in Excel is formatted to General (default), the text is straightened.
                        colIndex++;
                    }
                    int progressFileWriting = (int)(progressCount / (double)totalDataCount * 100);
                    if (progressFileWriting != lastReportedProgress)
                    {
                        ProgressChanged?.Invoke(progressFileWriting);
                        lastReportedProgress = progressFileWriting;
                    }
                    progressCount++;
                    rowIndex++;
                }
                #endregion

                #region Worksheet Formatting
                worksheet.Style.Font.FontName = "Arial";
                worksheet.Style.Font.FontSize = 12;
                // Font and widths are set after the data is written, so the autofit measures the
                // final content.
                worksheet.Columns().AdjustToContents();
                #endregion

                workbook.SaveAs(filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Loading replaces whatever sheets the shared workbook held, so a later Export adds to the
        /// loaded file's sheets.
        /// </summary>
        public static List<IXLWorksheet> GetSheet(string filePath)
        {
            workbook = new XLWorkbook(filePath);
            return workbook.Worksheets.ToList();
        }

        /// <summary>
        /// Row 1 is treated as the header, and each later row fills a new T whose properties match
        /// columns by position. Values are converted from the cell text with Convert.ChangeType.
        /// Any failure, such as text that does not parse as the property type or T lacking a
        /// parameterless constructor, logs and returns null for the whole sheet.
        /// </summary>
        public static List<T> ReadSheet<T>(IXLWorksheet worksheet)
        {
            try
            {
                List<T> data = new List<T>();
                IXLRows rows = worksheet.RowsUsed();
                IXLColumns columns = worksheet.ColumnsUsed();
                var properties = typeof(T).GetProperties();

                int totalCount = rows.Count();
                int progressCount = 1;
                int lastReportedProgress = 0;

                for (int i = 2; i <= rows.Count(); i++)
                {
                    T instance = Activator.CreateInstance<T>();

                    int propertyIndex = 1;
                    foreach (var property in properties)
                    {
                        if (property.Name == "ID" || property.Name == "IsSelected") continue;
                        string cellValue = worksheet.Cell(i, propertyIndex).Value.ToString();
                        property.SetValue(instance, Convert.ChangeType(cellValue, property.PropertyType));
                        propertyIndex++;
                    }
                    data.Add(instance);

                    int progressFileWriting = (int)(progressCount / (double)totalCount * 100);
                    if (progressFileWriting != lastReportedProgress)
                    {
                        ProgressChanged?.Invoke(progressFileWriting);
                        lastReportedProgress = progressFileWriting;
                    }
                    progressCount++;
                }

                return data;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return null;
            }

        }
        /// <summary>
        /// Resets the shared workbook so the next Export starts from an empty file.
        /// </summary>
        internal static void CreateNewWorkBook()
        {
            workbook = new XLWorkbook();
        }

        /// <summary>
        /// Builds the whole file in memory and writes it once as UTF-8, which Encoding.UTF8
        /// prefixes with a byte-order mark. Every header and value is followed by a comma, so each
        /// line ends with one, and splitting a line yields an extra empty last field.
        /// </summary>
        internal static bool ExportToCsv<T>(List<T> data, string fileName)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();

                int progressCount = 1;
                PropertyInfo[] fieldList = typeof(T).GetProperties();
                int totalDataCount = fieldList.Length;
                int lastReportedProgress = 0;

                foreach (PropertyInfo prop in typeof(T).GetProperties())
                {
                    if (prop.Name == "ID" || prop.Name == "IsSelected") continue;
                    if (prop.GetCustomAttribute(typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute desc)
                    {
                        stringBuilder.Append(desc.Description);
                        stringBuilder.Append(",");
                    }
                    else
                    {
                        stringBuilder.Append(prop.Name);
                        stringBuilder.Append(",");

                        int progressVariation = (int)(progressCount / (double)totalDataCount * 100);
                        if (progressVariation != lastReportedProgress)
                        {
                            ProgressChanged?.Invoke(progressVariation);
                            lastReportedProgress = progressVariation;
                        }
                        progressCount++;
                    }

                }

                stringBuilder.AppendLine();

                progressCount = 1;
                totalDataCount = data.Count;

                foreach (T item in data)
                {
                    foreach (PropertyInfo prop in item.GetType().GetProperties())
                    {
                        if (prop.Name == "ID" || prop.Name == "IsSelected") continue;
                        string val = "'" + Convert.ToString(prop.GetValue(item, null));
                        // Fields containing a comma or a quote are wrapped in quotes with inner
                        // quotes doubled; for example, the value 1,5 is written as the quoted
                        // field '1,5.
                        stringBuilder.Append(val.Contains(',') || val.Contains('"') ? "\"" + val.Replace("\"", "\"\"") + "\"" : val);
                        stringBuilder.Append(",");
                    }
                    stringBuilder.AppendLine();

                    int progressVariation = (int)(progressCount / (double)totalDataCount * 100);
                    if (progressVariation != lastReportedProgress)
                    {
                        ProgressChanged?.Invoke(progressVariation);
                        lastReportedProgress = progressVariation;
                    }
                    progressCount++;
                }

                File.WriteAllText(fileName, stringBuilder.ToString(), Encoding.UTF8);
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Skips the first line as the header, then fills a new T per line, taking fields in order
        /// for the properties left after skipping ID and IsSelected. The trailing empty field is
        /// never read. There is no catch, so a value that does not convert, or a line with too few
        /// fields, throws to the caller.
        /// </summary>
        internal static List<T> ConvertCsVDataToTestResult<T>(string[] lines)
        {
            List<T> dataList = new List<T>();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] values = SplitCsvLine(lines[i]);
                T entity = Activator.CreateInstance<T>();

                PropertyInfo[] properties = typeof(T).GetProperties();
                int valueIndex = 0;
                foreach (var prop in properties)
                {
                    if (prop.Name == "ID" || prop.Name == "IsSelected") continue;
                    prop.SetValue(entity, Convert.ChangeType(values[valueIndex], prop.PropertyType), null);
                    valueIndex++;
                }
                dataList.Add(entity);
            }
            return dataList;
        }

        // a line's fields as ExportToCsv writes them: a quoted field keeps its commas, and each field loses its leading '
        internal static string[] SplitCsvLine(string line) =>
            Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)")
                .Select(x => x.Length > 1 && x.StartsWith('"') && x.EndsWith('"') ? x[1..^1].Replace("\"\"", "\"") : x)
                .Select(x => x.StartsWith('\'') ? x[1..] : x).ToArray();
        #endregion
    }
}
