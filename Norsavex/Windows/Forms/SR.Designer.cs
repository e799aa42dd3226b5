namespace Norsavex.Windows.Forms {
    /// <summary>
    ///   厳密に型指定されたリソースなどを検索するためのメソッドが用意されたクラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    internal partial class SR {
        
        /// <summary>
        /// All のページ設定に対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string AllPageCaption {
            get {
                return ResourceManager.GetString("AllPageCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Collate に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string CollateCaption {
            get {
                return ResourceManager.GetString("CollateCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// CopyCount に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string CopyCountCaption {
            get {
                return ResourceManager.GetString("CopyCountCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Copies グループに対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string CopyGroupCaption {
            get {
                return ResourceManager.GetString("CopyGroupCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// CurrentPage のページ設定に対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string CurrentPageCaption {
            get {
                return ResourceManager.GetString("CurrentPageCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Load に対するコマンドキャプションを検索します。
        /// </summary>
        internal static string LoadOptionCommand {
            get {
                return ResourceManager.GetString("LoadOptionCommand", resourceCulture);
            }
        }
        
        internal static string MessageTimesFormat {
            get {
                return ResourceManager.GetString("MessageTimesFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   戻り値は文字列型
        /// </summary>
        internal static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon OptionForm {
            get {
                object obj = ResourceManager.GetObject("OptionForm", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static string OptionFormCaption {
            get {
                return ResourceManager.GetString("OptionFormCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// PageRange グループに対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string PageRangeGroupCaption {
            get {
                return ResourceManager.GetString("PageRangeGroupCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// ダイアログのキャプション（タイトル）に対する表示文字列です。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrintDialogCaption {
            get {
                return ResourceManager.GetString("PrintDialogCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrinterComment に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterCommentCaption {
            get {
                return ResourceManager.GetString("PrinterCommentCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// Printer グループに対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterGroupCaption {
            get {
                return ResourceManager.GetString("PrinterGroupCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrinterLocation に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterLocationCaption {
            get {
                return ResourceManager.GetString("PrinterLocationCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrinterName に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterNameCaption {
            get {
                return ResourceManager.GetString("PrinterNameCaption", resourceCulture);
            }
        }
        
        internal static string PrinterStatus {
            get {
                return ResourceManager.GetString("PrinterStatus", resourceCulture);
            }
        }
        
        /// <summary>
        /// Busy に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusBusy {
            get {
                return ResourceManager.GetString("PrinterStatusBusy", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrinterStatus に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusCaption {
            get {
                return ResourceManager.GetString("PrinterStatusCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// DoorOpen に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusDoorOpen {
            get {
                return ResourceManager.GetString("PrinterStatusDoorOpen", resourceCulture);
            }
        }
        
        /// <summary>
        /// Error に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusError {
            get {
                return ResourceManager.GetString("PrinterStatusError", resourceCulture);
            }
        }
        
        /// <summary>
        /// Initializing に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusInitializing {
            get {
                return ResourceManager.GetString("PrinterStatusInitializing", resourceCulture);
            }
        }
        
        /// <summary>
        /// IOActive に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusIOActive {
            get {
                return ResourceManager.GetString("PrinterStatusIOActive", resourceCulture);
            }
        }
        
        /// <summary>
        /// ManualFeed に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusManualFeed {
            get {
                return ResourceManager.GetString("PrinterStatusManualFeed", resourceCulture);
            }
        }
        
        /// <summary>
        /// NotAvailable に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusNotAvailable {
            get {
                return ResourceManager.GetString("PrinterStatusNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        /// NoToner に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusNoToner {
            get {
                return ResourceManager.GetString("PrinterStatusNoToner", resourceCulture);
            }
        }
        
        /// <summary>
        /// Offline に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusOffline {
            get {
                return ResourceManager.GetString("PrinterStatusOffline", resourceCulture);
            }
        }
        
        /// <summary>
        /// OutOfMemory に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusOutOfMemory {
            get {
                return ResourceManager.GetString("PrinterStatusOutOfMemory", resourceCulture);
            }
        }
        
        /// <summary>
        /// OutputBinFull に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusOutputBinFull {
            get {
                return ResourceManager.GetString("PrinterStatusOutputBinFull", resourceCulture);
            }
        }
        
        /// <summary>
        /// PagePunt に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPagePunt {
            get {
                return ResourceManager.GetString("PrinterStatusPagePunt", resourceCulture);
            }
        }
        
        /// <summary>
        /// PaperJam に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPaperJam {
            get {
                return ResourceManager.GetString("PrinterStatusPaperJam", resourceCulture);
            }
        }
        
        /// <summary>
        /// PaperOut に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPaperOut {
            get {
                return ResourceManager.GetString("PrinterStatusPaperOut", resourceCulture);
            }
        }
        
        /// <summary>
        /// PaperProblem に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPaperProblem {
            get {
                return ResourceManager.GetString("PrinterStatusPaperProblem", resourceCulture);
            }
        }
        
        /// <summary>
        /// Paused に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPaused {
            get {
                return ResourceManager.GetString("PrinterStatusPaused", resourceCulture);
            }
        }
        
        /// <summary>
        /// PendingDeletion に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPendingDeletion {
            get {
                return ResourceManager.GetString("PrinterStatusPendingDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        /// Printing に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusPrinting {
            get {
                return ResourceManager.GetString("PrinterStatusPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        /// Processing に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusProcessing {
            get {
                return ResourceManager.GetString("PrinterStatusProcessing", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ready に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusReady {
            get {
                return ResourceManager.GetString("PrinterStatusReady", resourceCulture);
            }
        }
        
        /// <summary>
        /// TonerLow に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusTonerLow {
            get {
                return ResourceManager.GetString("PrinterStatusTonerLow", resourceCulture);
            }
        }
        
        /// <summary>
        /// UserIntervention に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusUserIntervention {
            get {
                return ResourceManager.GetString("PrinterStatusUserIntervention", resourceCulture);
            }
        }
        
        /// <summary>
        /// Waiting に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusWaiting {
            get {
                return ResourceManager.GetString("PrinterStatusWaiting", resourceCulture);
            }
        }
        
        /// <summary>
        /// WarmingUp に対するプリンタステータスです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterStatusWarmingUp {
            get {
                return ResourceManager.GetString("PrinterStatusWarmingUp", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrinterType に対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrinterTypeCaption {
            get {
                return ResourceManager.GetString("PrinterTypeCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// PrintToFile アイテムに対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string PrintToFileCaption {
            get {
                return ResourceManager.GetString("PrintToFileCaption", resourceCulture);
            }
        }

        /// <summary>
        /// Properties ボタンに対するキャプションです。
        ///　戻り値は文字列型
        /// </summary>
        internal static string PropertiesCommandCaption {
            get {
                return ResourceManager.GetString("PropertiesCommandCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Reset に対するコマンドキャプションを検索します。
        /// </summary>
        internal static string ResetOptionCommand {
            get {
                return ResourceManager.GetString("ResetOptionCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Save に対するコマンドキャプションを検索します。
        /// </summary>
        internal static string SaveOptionCommand {
            get {
                return ResourceManager.GetString("SaveOptionCommand", resourceCulture);
            }
        }
        
        /// <summary>
        /// 戻り値は文字列型
        /// </summary>
        internal static string Seconds {
            get {
                return ResourceManager.GetString("Seconds", resourceCulture);
            }
        }
        
        /// <summary>
        /// SelectionPage に対するキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string SelectionPageCaption {
            get {
                return ResourceManager.GetString("SelectionPageCaption", resourceCulture);
            }
        }
        
        /// <summary>
        /// ページ範囲を指定するラジオボタンのキャプションです
        ///　戻り値は文字列型
        /// </summary>
        internal static string SomePageCaption {
            get {
                return ResourceManager.GetString("SomePageCaption", resourceCulture);
            }
        }
    }
}
