namespace BT910.Resources.Locale
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResTexts
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResTexts()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BT910.Resources.Locale.ResTexts", typeof(ResTexts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        
        internal static string resBatteryResult_BADCELL {
            get {
                return ResourceManager.GetString("resBatteryResult_BADCELL", resourceCulture);
            }
        }
        
        internal static string resBatteryResult_BADREPLACE {
            get {
                return ResourceManager.GetString("resBatteryResult_BADREPLACE", resourceCulture);
            }
        }
        
        internal static string resBatteryResult_CAUTION {
            get {
                return ResourceManager.GetString("resBatteryResult_CAUTION", resourceCulture);
            }
        }
        
        internal static string resBatteryResult_GOODPASS {
            get {
                return ResourceManager.GetString("resBatteryResult_GOODPASS", resourceCulture);
            }
        }
        
        internal static string resBatteryResult_GOODRECHARGE {
            get {
                return ResourceManager.GetString("resBatteryResult_GOODRECHARGE", resourceCulture);
            }
        }
        
        internal static string resBatteryResult_RECHARGERETEST {
            get {
                return ResourceManager.GetString("resBatteryResult_RECHARGERETEST", resourceCulture);
            }
        }
        
        internal static string resBatteryType_AGMFLATPLATE {
            get {
                return ResourceManager.GetString("resBatteryType_AGMFLATPLATE", resourceCulture);
            }
        }
        
        internal static string resBatteryType_AGMSPIRAL {
            get {
                return ResourceManager.GetString("resBatteryType_AGMSPIRAL", resourceCulture);
            }
        }
        
        internal static string resBatteryType_Calcium {
            get {
                return ResourceManager.GetString("resBatteryType_Calcium", resourceCulture);
            }
        }
        
        internal static string resBatteryType_EFB {
            get {
                return ResourceManager.GetString("resBatteryType_EFB", resourceCulture);
            }
        }
        
        internal static string resBatteryType_FLOODED {
            get {
                return ResourceManager.GetString("resBatteryType_FLOODED", resourceCulture);
            }
        }
        
        internal static string resBatteryType_GEL {
            get {
                return ResourceManager.GetString("resBatteryType_GEL", resourceCulture);
            }
        }
        
        internal static string resDelete {
            get {
                return ResourceManager.GetString("resDelete", resourceCulture);
            }
        }
        
        internal static string resDelete_Button {
            get {
                return ResourceManager.GetString("resDelete_Button", resourceCulture);
            }
        }
        
        internal static string resDelete_Confirm {
            get {
                return ResourceManager.GetString("resDelete_Confirm", resourceCulture);
            }
        }
        
        internal static string resDelete_ErrorMessage {
            get {
                return ResourceManager.GetString("resDelete_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string resDelete_ErrorTitle {
            get {
                return ResourceManager.GetString("resDelete_ErrorTitle", resourceCulture);
            }
        }
        
        internal static string resDelete_FinalConfirm {
            get {
                return ResourceManager.GetString("resDelete_FinalConfirm", resourceCulture);
            }
        }
        
        internal static string resDelete_Info {
            get {
                return ResourceManager.GetString("resDelete_Info", resourceCulture);
            }
        }
        
        internal static string resDelete_SuccessMessage {
            get {
                return ResourceManager.GetString("resDelete_SuccessMessage", resourceCulture);
            }
        }
        
        internal static string resDelete_SuccessTitle {
            get {
                return ResourceManager.GetString("resDelete_SuccessTitle", resourceCulture);
            }
        }
        
        internal static string resDeleteTestResult_ErrorConnectionMessage {
            get {
                return ResourceManager.GetString("resDeleteTestResult_ErrorConnectionMessage", resourceCulture);
            }
        }
        
        internal static string resDownload {
            get {
                return ResourceManager.GetString("resDownload", resourceCulture);
            }
        }
        
        internal static string resDownload_BTFull {
            get {
                return ResourceManager.GetString("resDownload_BTFull", resourceCulture);
            }
        }
        
        internal static string resDownload_Button {
            get {
                return ResourceManager.GetString("resDownload_Button", resourceCulture);
            }
        }
        
        internal static string resDownload_ErrorMessage {
            get {
                return ResourceManager.GetString("resDownload_ErrorMessage", resourceCulture);
            }
        }
        
        internal static string resDownload_Failed {
            get {
                return ResourceManager.GetString("resDownload_Failed", resourceCulture);
            }
        }
        
        internal static string resDownload_Info {
            get {
                return ResourceManager.GetString("resDownload_Info", resourceCulture);
            }
        }
        
        internal static string resDownload_NoData {
            get {
                return ResourceManager.GetString("resDownload_NoData", resourceCulture);
            }
        }
        
        internal static string resDownload_STFull {
            get {
                return ResourceManager.GetString("resDownload_STFull", resourceCulture);
            }
        }
        
        internal static string resDownload_Transferring {
            get {
                return ResourceManager.GetString("resDownload_Transferring", resourceCulture);
            }
        }
        
        internal static string resError {
            get {
                return ResourceManager.GetString("resError", resourceCulture);
            }
        }
        
        internal static string resFWUpdate {
            get {
                return ResourceManager.GetString("resFWUpdate", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_Button {
            get {
                return ResourceManager.GetString("resFWUpdate_Button", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_ChooseFile {
            get {
                return ResourceManager.GetString("resFWUpdate_ChooseFile", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_CurrentVersion {
            get {
                return ResourceManager.GetString("resFWUpdate_CurrentVersion", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_Failed {
            get {
                return ResourceManager.GetString("resFWUpdate_Failed", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_FileInvalid {
            get {
                return ResourceManager.GetString("resFWUpdate_FileInvalid", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_FileNotMatch {
            get {
                return ResourceManager.GetString("resFWUpdate_FileNotMatch", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_Info {
            get {
                return ResourceManager.GetString("resFWUpdate_Info", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_Processing {
            get {
                return ResourceManager.GetString("resFWUpdate_Processing", resourceCulture);
            }
        }
        
        internal static string resFWUpdate_Success {
            get {
                return ResourceManager.GetString("resFWUpdate_Success", resourceCulture);
            }
        }
        
        internal static string resInfo {
            get {
                return ResourceManager.GetString("resInfo", resourceCulture);
            }
        }
        
        internal static string resLaunch_Title {
            get {
                return ResourceManager.GetString("resLaunch_Title", resourceCulture);
            }
        }
        
        internal static string resLoading {
            get {
                return ResourceManager.GetString("resLoading", resourceCulture);
            }
        }
        
        internal static string resNO {
            get {
                return ResourceManager.GetString("resNO", resourceCulture);
            }
        }
        
        internal static string resNotice {
            get {
                return ResourceManager.GetString("resNotice", resourceCulture);
            }
        }
        
        internal static string resRating_CAMCA {
            get {
                return ResourceManager.GetString("resRating_CAMCA", resourceCulture);
            }
        }
        
        internal static string resRating_DIN {
            get {
                return ResourceManager.GetString("resRating_DIN", resourceCulture);
            }
        }
        
        internal static string resRating_EN {
            get {
                return ResourceManager.GetString("resRating_EN", resourceCulture);
            }
        }
        
        internal static string resRating_EN2 {
            get {
                return ResourceManager.GetString("resRating_EN2", resourceCulture);
            }
        }
        
        internal static string resRating_IEC {
            get {
                return ResourceManager.GetString("resRating_IEC", resourceCulture);
            }
        }
        
        internal static string resRating_JIS {
            get {
                return ResourceManager.GetString("resRating_JIS", resourceCulture);
            }
        }
        
        internal static string resRating_SAE {
            get {
                return ResourceManager.GetString("resRating_SAE", resourceCulture);
            }
        }
        
        internal static string resReport_BatteryTest {
            get {
                return ResourceManager.GetString("resReport_BatteryTest", resourceCulture);
            }
        }
        
        internal static string resReport_Delete {
            get {
                return ResourceManager.GetString("resReport_Delete", resourceCulture);
            }
        }
        
        internal static string resReport_DeleteConfirm {
            get {
                return ResourceManager.GetString("resReport_DeleteConfirm", resourceCulture);
            }
        }
        
        internal static string resReport_Export {
            get {
                return ResourceManager.GetString("resReport_Export", resourceCulture);
            }
        }
        
        internal static string resReport_ExportFailed {
            get {
                return ResourceManager.GetString("resReport_ExportFailed", resourceCulture);
            }
        }
        
        internal static string resReport_Finished {
            get {
                return ResourceManager.GetString("resReport_Finished", resourceCulture);
            }
        }
        
        internal static string resReport_NoSelected {
            get {
                return ResourceManager.GetString("resReport_NoSelected", resourceCulture);
            }
        }
        
        internal static string resReport_Print {
            get {
                return ResourceManager.GetString("resReport_Print", resourceCulture);
            }
        }
        
        internal static string resReport_PrintFailed {
            get {
                return ResourceManager.GetString("resReport_PrintFailed", resourceCulture);
            }
        }
        
        internal static string resReport_SaveAs {
            get {
                return ResourceManager.GetString("resReport_SaveAs", resourceCulture);
            }
        }
        
        internal static string resReport_SaveAsTitle {
            get {
                return ResourceManager.GetString("resReport_SaveAsTitle", resourceCulture);
            }
        }
        
        internal static string resReport_Search {
            get {
                return ResourceManager.GetString("resReport_Search", resourceCulture);
            }
        }
        
        internal static string resReport_SystemTest {
            get {
                return ResourceManager.GetString("resReport_SystemTest", resourceCulture);
            }
        }
        
        internal static string resReportColumn_BatteryCharged {
            get {
                return ResourceManager.GetString("resReportColumn_BatteryCharged", resourceCulture);
            }
        }
        
        internal static string resReportColumn_BatteryInVehicle {
            get {
                return ResourceManager.GetString("resReportColumn_BatteryInVehicle", resourceCulture);
            }
        }
        
        internal static string resReportColumn_BatteryType {
            get {
                return ResourceManager.GetString("resReportColumn_BatteryType", resourceCulture);
            }
        }
        
        internal static string resReportColumn_Capacity {
            get {
                return ResourceManager.GetString("resReportColumn_Capacity", resourceCulture);
            }
        }
        
        internal static string resReportColumn_CrankingResult {
            get {
                return ResourceManager.GetString("resReportColumn_CrankingResult", resourceCulture);
            }
        }
        
        internal static string resReportColumn_CrankingTime {
            get {
                return ResourceManager.GetString("resReportColumn_CrankingTime", resourceCulture);
            }
        }
        
        internal static string resReportColumn_CrankingVoltage {
            get {
                return ResourceManager.GetString("resReportColumn_CrankingVoltage", resourceCulture);
            }
        }
        
        internal static string resReportColumn_DieselCheck {
            get {
                return ResourceManager.GetString("resReportColumn_DieselCheck", resourceCulture);
            }
        }
        
        internal static string resReportColumn_IdleResult {
            get {
                return ResourceManager.GetString("resReportColumn_IdleResult", resourceCulture);
            }
        }
        
        internal static string resReportColumn_IdleVoltage {
            get {
                return ResourceManager.GetString("resReportColumn_IdleVoltage", resourceCulture);
            }
        }
        
        internal static string resReportColumn_IR {
            get {
                return ResourceManager.GetString("resReportColumn_IR", resourceCulture);
            }
        }
        
        internal static string resReportColumn_LoadResult {
            get {
                return ResourceManager.GetString("resReportColumn_LoadResult", resourceCulture);
            }
        }
        
        internal static string resReportColumn_LoadVoltage {
            get {
                return ResourceManager.GetString("resReportColumn_LoadVoltage", resourceCulture);
            }
        }
        
        internal static string resReportColumn_MeasuredCapacity {
            get {
                return ResourceManager.GetString("resReportColumn_MeasuredCapacity", resourceCulture);
            }
        }
        
        internal static string resReportColumn_MeasuredVoltage {
            get {
                return ResourceManager.GetString("resReportColumn_MeasuredVoltage", resourceCulture);
            }
        }
        
        internal static string resReportColumn_Number {
            get {
                return ResourceManager.GetString("resReportColumn_Number", resourceCulture);
            }
        }
        
        internal static string resReportColumn_Rating {
            get {
                return ResourceManager.GetString("resReportColumn_Rating", resourceCulture);
            }
        }
        
        internal static string resReportColumn_Result {
            get {
                return ResourceManager.GetString("resReportColumn_Result", resourceCulture);
            }
        }
        
        internal static string resReportColumn_RippleResult {
            get {
                return ResourceManager.GetString("resReportColumn_RippleResult", resourceCulture);
            }
        }
        
        internal static string resReportColumn_RippleVoltage {
            get {
                return ResourceManager.GetString("resReportColumn_RippleVoltage", resourceCulture);
            }
        }
        
        internal static string resReportColumn_SelectAll {
            get {
                return ResourceManager.GetString("resReportColumn_SelectAll", resourceCulture);
            }
        }
        
        internal static string resReportColumn_SOC {
            get {
                return ResourceManager.GetString("resReportColumn_SOC", resourceCulture);
            }
        }
        
        internal static string resReportColumn_SOH {
            get {
                return ResourceManager.GetString("resReportColumn_SOH", resourceCulture);
            }
        }
        
        internal static string resReportColumn_Temp {
            get {
                return ResourceManager.GetString("resReportColumn_Temp", resourceCulture);
            }
        }
        
        internal static string resReportColumn_TestInfo {
            get {
                return ResourceManager.GetString("resReportColumn_TestInfo", resourceCulture);
            }
        }
        
        internal static string resReportColumn_TestTime {
            get {
                return ResourceManager.GetString("resReportColumn_TestTime", resourceCulture);
            }
        }
        
        internal static string resReportColumn_TestType {
            get {
                return ResourceManager.GetString("resReportColumn_TestType", resourceCulture);
            }
        }
        
        internal static string resReportColumn_VoltageChannel {
            get {
                return ResourceManager.GetString("resReportColumn_VoltageChannel", resourceCulture);
            }
        }
        
        internal static string resSystemTestResult_High {
            get {
                return ResourceManager.GetString("resSystemTestResult_High", resourceCulture);
            }
        }
        
        internal static string resSystemTestResult_Low {
            get {
                return ResourceManager.GetString("resSystemTestResult_Low", resourceCulture);
            }
        }
        
        internal static string resSystemTestResult_NoDetected {
            get {
                return ResourceManager.GetString("resSystemTestResult_NoDetected", resourceCulture);
            }
        }
        
        internal static string resSystemTestResult_Normal {
            get {
                return ResourceManager.GetString("resSystemTestResult_Normal", resourceCulture);
            }
        }
        
        internal static string resTempAbove0 {
            get {
                return ResourceManager.GetString("resTempAbove0", resourceCulture);
            }
        }
        
        internal static string resTempBelow0 {
            get {
                return ResourceManager.GetString("resTempBelow0", resourceCulture);
            }
        }
        
        internal static string resTesterNotConnected {
            get {
                return ResourceManager.GetString("resTesterNotConnected", resourceCulture);
            }
        }
        
        internal static string resViewResult {
            get {
                return ResourceManager.GetString("resViewResult", resourceCulture);
            }
        }
        
        internal static string resViewResult_ChooseFile {
            get {
                return ResourceManager.GetString("resViewResult_ChooseFile", resourceCulture);
            }
        }
        
        internal static string resViewResult_FormatError {
            get {
                return ResourceManager.GetString("resViewResult_FormatError", resourceCulture);
            }
        }
        
        internal static string resViewResult_Import {
            get {
                return ResourceManager.GetString("resViewResult_Import", resourceCulture);
            }
        }
        
        internal static string resViewResult_ImportFailed {
            get {
                return ResourceManager.GetString("resViewResult_ImportFailed", resourceCulture);
            }
        }
        
        internal static string resViewResult_ImportSuccess {
            get {
                return ResourceManager.GetString("resViewResult_ImportSuccess", resourceCulture);
            }
        }
        
        internal static string resWarning {
            get {
                return ResourceManager.GetString("resWarning", resourceCulture);
            }
        }
        
        internal static string resYES {
            get {
                return ResourceManager.GetString("resYES", resourceCulture);
            }
        }
    }
}
