/*
 * Runs the main catalogue browser window. A background worker loads groups, filter values and
 * articles from the catalogue database into paired full and filtered collections, and FillUi then
 * rebuilds every search list, picture view and count from the filtered products. Two search modes
 * feed FilterProducts: the panoramic search narrows by per-criterion selections in
 * SearchContainer, while the quick search matches each typed word against names, groups and
 * numbers. Selecting a product loads its datasheet from the repository, and the selected articles
 * can then be exported as photometry files or sent to a project on cancellable background workers,
 * whose buttons swap between start and cancel handlers. Culture, labels and manufacturer text are
 * set from command-line language ids before the repository is created, and unhandled dispatcher
 * exceptions are logged to a text file before the application shuts down.
 */
using EvreZa.Controls;
using EvreZa.Properties;
using NewDatabaseSupport;
using PhotometryExport;
using Structure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using ListViewItem = System.Windows.Controls.ListViewItem;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace EvreZa
{
    public partial class MainWindow
    {
        #region DATAMEMBERS
        #region BASEDICTIONARIES
        /// <summary>
        /// Every product read at startup, never narrowed afterwards; the panoramic and quick
        /// searches both start from this dictionary. Its keys are the values passed to
        /// GetDataSheet.
        /// </summary>
        private Dictionary<int, ArticleItem> _products = new Dictionary<int, ArticleItem>();
        /// <summary>
        /// Products that passed the current search. FillUi binds both article lists to this
        /// dictionary and builds every search list and picture view from its values, so it is the
        /// single source for what the window shows.
        /// </summary>
        private Dictionary<int, ArticleItem> _filteredProducts = new Dictionary<int, ArticleItem>();
        /// <summary>
        /// Each criterion is kept as a full and filtered pair. A filtered set equal in size to its
        /// full set means the criterion is inactive. A smaller one, usually a single entry, means a
        /// value was picked, and that is how FilterProductsUsingPanoramicSearch tells which
        /// criteria to test.
        /// </summary>
        private Dictionary<int, GroupItem> _catalogues = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _cataloguesFiltered = new Dictionary<int, GroupItem>();
        /// <summary>
        /// Typology groups by id. FillUi looks up names here for every product with a positive
        /// TypologyIndex, so such ids must be present as keys.
        /// </summary>
        private Dictionary<int, GroupItem> _typologyIndices = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _typologyIndicesFiltered = new Dictionary<int, GroupItem>();
        /// <summary>
        /// Family groups by id. FillUi indexes this dictionary with every product's Family without
        /// a positive-id check, so each product's family id must be a key here.
        /// </summary>
        private Dictionary<int, GroupItem> _familyItems = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _familyItemsFiltered = new Dictionary<int, GroupItem>();
        /// <summary>
        /// Sub-family groups by id. FillUi also compares their names with the datasheet's SubFamily
        /// text to collect the other articles of the same sub-family.
        /// </summary>
        private Dictionary<int, GroupItem> _subFamilyItems = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _subFamilyItemsFiltered = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _mountingLocations = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _mountingLocationsFiltered = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _mountingTypes = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _mountingTypesFiltered = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _lightDistributions = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _lightDistributionsFiltered = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _lampTypes = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _lampTypesFiltered = new Dictionary<int, GroupItem>();
        /// <summary>
        /// Luminous flux values kept as text. The panoramic filter parses each one with the
        /// invariant culture, and the quick search turns commas into dots before matching.
        /// </summary>
        private List<string> _luminousFluxes = new List<string>();
        private List<string> _luminousFluxesFiltered = new List<string>();
        /// <summary>
        /// Dimension triples. Filtering compares X, Y and Z by exact equality, so values picked
        /// from the dimension list are rounded before the comparison.
        /// </summary>
        private List<Vector3> _dimensions = new List<Vector3>();
        private List<Vector3> _dimensionsFiltered = new List<Vector3>();
        /// <summary>
        /// Lamp powers as numbers. A picked wattage text is parsed with commas turned into dots and
        /// is kept in the filtered list only once.
        /// </summary>
        private List<double> _lampWattages = new List<double>();
        private List<double> _lampWattagesFiltered = new List<double>();
        /// <summary>
        /// Colour groups by id. Unlike the other groups, FillUi skips product colour ids that are
        /// not keys here instead of looking them up.
        /// </summary>
        private Dictionary<int, GroupItem> _colours = new Dictionary<int, GroupItem>();
        private Dictionary<int, GroupItem> _coloursFiltered = new Dictionary<int, GroupItem>();
        /// <summary>
        /// Beam angles kept exactly as stored. Selections match them by string equality, while
        /// FillUi lists the numeric ones in number order.
        /// </summary>
        private List<string> _beamAngles = new List<string>();
        private List<string> _beamAnglesFiltered = new List<string>();
        #endregion
        #region BACKGROUNDWORKER
        /// <summary>
        /// Runs GetDataFromDatabase once, from the constructor. Its progress feeds the splash
        /// screen, and its completion either fills the UI or ends the application.
        /// </summary>
        private readonly BackgroundWorker _bwStartup = new BackgroundWorker();
        /// <summary>
        /// Worker for photometry export. It supports cancellation, and ExportPhotometry polls for
        /// it between ids only when more than five ids are exported.
        /// </summary>
        private readonly BackgroundWorker _bwExportPhotometries = new BackgroundWorker();
        /// <summary>
        /// Worker that sends articles to a project. It supports cancellation, which is checked
        /// before each article.
        /// </summary>
        private readonly BackgroundWorker _bwSendArticlesToDx = new BackgroundWorker();
        #endregion
        #region GLOBALVARIABLES
        private readonly SplashScreen _splashScreen = new SplashScreen();
        /// <summary>
        /// Catalogue file under the common application data folder. The same path is handed to the
        /// repository, the photometry exporter, the per-send database helper and the updater
        /// arguments.
        /// </summary>
        private string _dbPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"DIALux Plugins\Draderex"), "Catalogue.dxb");
        /// <summary>
        /// The 750 ms delay between the pointer landing on a picture and the preview fading in. It
        /// starts when a preview is prepared and stops on its first tick or when the pointer
        /// leaves.
        /// </summary>
        private DispatcherTimer _mouseWaitTimer;
        /// <summary>
        /// Debounce for typed filter text: each keystroke restarts its 800 ms interval, and the
        /// filter runs only when it ticks.
        /// </summary>
        private DispatcherTimer _filterArticleNumberTimer;
        /// <summary>
        /// Most recent margin animation used to move the preview; a new one is created for each
        /// move that needs animating.
        /// </summary>
        private ThicknessAnimation _aniPreview;
        /// <summary>
        /// Created in WindowLoaded. It ticks once a second at Background priority to enable or
        /// disable the send button.
        /// </summary>
        private DispatcherTimer _checkDialuxTimer;
        /// <summary>
        /// False while a preview move animation runs. MoveProductPreview ignores pointer moves
        /// until the animation's Completed handler sets it back.
        /// </summary>
        private bool _allowPreviewAnimation = true;
        /// <summary>
        /// Set once a hover over an image has prepared the preview, so later moves only reposition
        /// it; cleared when the pointer leaves the view.
        /// </summary>
        private bool _isPreviewVisible;
        #endregion
        #region DIALUX SETTINGS
        /// <summary>
        /// Loaded first in GetDataFromDatabase and passed to every later repository query,
        /// including each GetDataSheet call.
        /// </summary>
        private DataTable _searchTable;
        /// <summary>
        /// Copy of the article-number text box, refreshed by each filter run. The panoramic filter
        /// treats a non-empty value as an active criterion.
        /// </summary>
        private string _articleNumberFilter;
        /// <summary>
        /// -1 means not yet chosen. SetLanguage replaces it with a command-line value or with the
        /// current UI culture's LCID.
        /// </summary>
        private int _languageGui = -1;
        private int _languageDb = -1;
        /// <summary>
        /// Created in the constructor after SetLanguage, because it receives the database language
        /// id. Its connection is opened on the startup worker.
        /// </summary>
        private DataBaseRepository _dbHandler;
        #endregion
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Builds the window in a fixed order. Language comes first, since resource lookups and the
        /// repository depend on it. Then come the repository, then the startup worker (which runs
        /// in the background while the splash screen is shown), and finally the handler wiring for
        /// views, timers and preview.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            // Registered before anything else can fail, so exceptions raised on the UI thread
            // during startup are logged and end the application instead of reaching the default
            // crash handling.
            Application.Current.DispatcherUnhandledException += HandleUnhandledException;

            #region LANGUAGE SETUP
            // GetCommandLineArgs puts the executable path at index 0, so SetLanguage reads the GUI
            // language from index 1 and the database language from index 2.
            string[] args = Environment.GetCommandLineArgs();
            SetLanguage(args);
            #endregion

            #region DATABASE REPOSITORY
            // A missing catalogue file is reported with its path inserted into the resource
            // messages, and shutdown is then requested.
            if (!System.IO.File.Exists(_dbPath))
            {
                MessageBox.Show(
                    string.Format(Properties.Resources.msgErrLoad, string.Format(Properties.Resources.strFileNotFoundExceptionMessage, _dbPath)),
                    "Error occured.",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error,
                    MessageBoxResult.OK);

                // Application.Current is null when no WPF Application object exists, so it is
                // checked before Shutdown is called.
                if (Application.Current != null)
                    Application.Current.Shutdown();
            }

            // The database language id chosen by SetLanguage is fixed into the repository when it
            // is built, so it has to be set before this line.
            _dbHandler = new DataBaseRepository(_dbPath, String.Empty, Properties.Resources.SearchTableProfile, _languageDb);
            #endregion

            #region BACKGROUNDWORKER
            // The splash screen is shown before the worker starts so the first progress report has
            // a target; UpdateSplashScreen and BwStartupCompleted both act on it.
            _splashScreen.Show();
            // Handlers are attached before RunWorkerAsync. WorkerReportsProgress must be true
            // before the first ReportProgress call, which happens on the worker thread as soon as
            // it starts, or that call throws.
            _bwStartup.DoWork += GetDataFromDatabase;
            _bwStartup.ProgressChanged += UpdateSplashScreen;
            _bwStartup.RunWorkerCompleted += BwStartupCompleted;
            _bwStartup.WorkerReportsProgress = true;
            _bwStartup.RunWorkerAsync();
            // ExportPhotometry and SendArticleToDx each have two overloads. The DoWork signature
            // chosen here runs on the worker thread, while the RoutedEventArgs one attached to the
            // datasheet buttons below runs on the UI thread and starts the worker.
            _bwExportPhotometries.DoWork += ExportPhotometry;
            _bwExportPhotometries.ProgressChanged += UpdatePhotometryExportProgress;
            _bwExportPhotometries.RunWorkerCompleted += PhotometryExportCompleted;
            _bwExportPhotometries.WorkerReportsProgress = true;
            _bwExportPhotometries.WorkerSupportsCancellation = true;
            _bwSendArticlesToDx.DoWork += SendArticleToDx;
            _bwSendArticlesToDx.ProgressChanged += UpdateSendToDxProgress;
            _bwSendArticlesToDx.RunWorkerCompleted += SendToDxCompleted;
            _bwSendArticlesToDx.WorkerReportsProgress = true;
            _bwSendArticlesToDx.WorkerSupportsCancellation = true;
            #endregion


            #region EVENT HANDLING
            // Both article lists open a product's datasheet when the selection changes. FillUi and
            // FilterProductsByProduct detach this handler while they replace the source or clear
            // the selection, so those changes do not re-enter it.
            ProductView.ArticleList.SelectionChanged += FilterProductsByProduct;
            QuickSearchContainer.ArticleList.SelectionChanged += FilterProductsByProduct;
            // These button handlers are swapped for their cancel counterparts while a worker runs
            // and are restored by the completion handlers.
            ProductDatasheet.btnSendToDx.Click += SendArticleToDx;
            ProductDatasheet.btnExportPhotometry.Click += ExportPhotometry;
            //Preview
            _mouseWaitTimer = new DispatcherTimer();
            // ShowProductPreview fires only after 750 ms have passed since the preview was
            // prepared over an image.
            _mouseWaitTimer.Interval = new TimeSpan(0, 0, 0, 0, 750);
            _mouseWaitTimer.Tick += ShowProductPreview;

            //Filter by article number
            _filterArticleNumberTimer = new DispatcherTimer();
            // The 800 ms quiet period after the last keystroke before the filter runs; see
            // PrepareArticleFilter.
            _filterArticleNumberTimer.Interval = new TimeSpan(0, 0, 0, 0, 800);
            _filterArticleNumberTimer.Tick += UseArticleNumberFilter;

            // The strip of other products scrolls horizontally only; vertical scrolling is
            // disabled.
            ProductDatasheet.PictureViewOtherProducts.List.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            ProductDatasheet.PictureViewOtherProducts.List.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            // Both search panels share SearchCriteriaChanged, which tells list picks from typed
            // text by the sender's type.
            SearchContainer.CriteriaChanged += SearchCriteriaChanged;
            SearchContainer.ResetSearch += ResetSearch;
            QuickSearchContainer.CriteriaChanged += SearchCriteriaChanged;
            // Picture clicks move down the hierarchy: a family image filters and opens its
            // sub-families, and a sub-family image filters and opens its products.
            PictureViewFamilyOverview.ImageChanged += ClickOnFamilyImage;
            PictureViewFamilyItems.ImageChanged += ClickOnSubFamilyImage;
            ProductDatasheet.ImageChanged += FilterProductsByProduct;
            PhotometryExporterControl.Hide += HideExporter;
            // All three picture views share the preview handlers. The preview appears only over an
            // Image hit inside a PictureView.
            PictureViewFamilyOverview.MouseMove += MoveProductPreview;
            PictureViewFamilyItems.MouseMove += MoveProductPreview;
            ProductDatasheet.PictureViewOtherProducts.MouseMove += MoveProductPreview;
            PictureViewFamilyOverview.MouseLeave += HideProductPreview;
            PictureViewFamilyItems.MouseLeave += HideProductPreview;
            ProductDatasheet.PictureViewOtherProducts.MouseLeave += HideProductPreview;
            // The logo is held as a GDI+ bitmap and converted for WPF; ConvertToBitmapSource
            // releases the intermediate handle.
            ImageLogo.Source = ConvertToBitmapSource(Properties.Resources.Logo);
            #endregion
            #region PHOTOMETRY
            // The exporter control receives the same catalogue path as the export worker.
            PhotometryExporterControl.DbPath = _dbPath;
            #endregion

            // Hyperlink.RequestNavigate bubbles, so one handler on the window catches links in
            // every hosted document, including the manufacturer text loaded in SetLanguage.
            AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(OnNavigationRequest));
        }

        /// <summary>
        /// Handle links in the ui.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnNavigationRequest(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the clicked Hyperlink and other sources are ignored. The URI is
            // handed to the shell, which opens it with the program registered for it.
            Hyperlink link = e.OriginalSource as Hyperlink;
            if (link != null) Process.Start(link.NavigateUri.ToString());
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call from the send worker.
        /// </summary>
        private void UpdateSendToDxProgress(object sender, ProgressChangedEventArgs e)
        {
            ProgressBarSendToDx.Value = e.ProgressPercentage;
        }
        /// <summary>
        /// Worker body; e.Argument is the id list built by the button handler. A new NewDbSupporter
        /// is created for each run, and its connection is opened and closed around each article
        /// rather than held for the whole run.
        /// </summary>
        private void SendArticleToDx(object sender, DoWorkEventArgs e)
        {
            List<int> articleNodeIds = (List<int>)e.Argument;
            //Creating database connection
            bool switchModus = articleNodeIds.Count > 5;
            // A helper separate from _dbHandler, used on this worker thread. It reads each
            // luminaire through GetLuminaireUsingFileCache with the database language id.
            NewDbSupporter dbToGetManufacturerData = new NewDbSupporter(_dbPath, "", Properties.Resources.SearchTableProfile);
            try
            {
                //read the luminaire data from the Database
                if (switchModus)
                    for (int index = 0; index < articleNodeIds.Count; index++)
                    {
                        // Cancellation is checked before each article, so an article already being
                        // sent finishes first; the helper is closed before returning.
                        if (_bwSendArticlesToDx.CancellationPending)
                        {
                            dbToGetManufacturerData.CloseCon();
                            return;
                        }
                        dbToGetManufacturerData.Dba.OpenDBConnection();
                        // Each luminaire is read and passed straight to
                        // ULDEngine.CreateULDAndSendToProject, with the same false argument in
                        // both branches.
                        ULDEngine.CreateULDAndSendToProject(dbToGetManufacturerData.Dba.GetLuminaireUsingFileCache(articleNodeIds[index], _languageDb), false);
                        dbToGetManufacturerData.Dba.CloseDBConnection();
                        // Progress is the share of articles done before this one, so it never
                        // reaches 100. Example: with 8 ids, index 0 reports 0 and index 7 reports
                        // 87. Only runs with more than five ids report progress.
                        _bwSendArticlesToDx.ReportProgress((int)(((double)index / articleNodeIds.Count) * 100));
                    }
                else
                {
                    // With five ids or fewer, the same per-article steps run without progress
                    // reports, so the bar stays at 0 until completion hides it.
                    foreach (int articleNodeId in articleNodeIds)
                    {
                        if (_bwSendArticlesToDx.CancellationPending)
                        {
                            dbToGetManufacturerData.CloseCon();
                            return;
                        }
                        dbToGetManufacturerData.Dba.OpenDBConnection();
                        ULDEngine.CreateULDAndSendToProject(dbToGetManufacturerData.Dba.GetLuminaireUsingFileCache(articleNodeId, _languageDb), false);
                        dbToGetManufacturerData.Dba.CloseDBConnection();
                    }
                }
            }
            finally
            {
                //close database connection, also when reading or sending a luminaire fails
                dbToGetManufacturerData.CloseCon();
            }
        }

        /// <summary>
        /// Runs on the UI thread when the worker ends. The click handler goes back to starting a
        /// send, and CancelSendArticleToDx is called only to restore the button label. Its
        /// CancelAsync on a finished worker has no lasting effect, because RunWorkerAsync clears
        /// the pending flag on the next start.
        /// </summary>
        private void SendToDxCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProductDatasheet.btnSendToDx.Click -= CancelSendArticleToDx;
            ProductDatasheet.btnSendToDx.Click += SendArticleToDx;
            CancelSendArticleToDx(null, null);
            GridSendToDxProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Appends one block per exception to a text file in a fixed subfolder of the user's
        /// Personal folder, creating the folder first. The StreamWriter is opened in append mode,
        /// so earlier entries remain.
        /// </summary>
        private static void WriteExceptionToLogFile(Exception e)
        {
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"DIALux")))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"DIALux"));
            }

            using (StreamWriter writer = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"DIALux\DIALux PlugIn Error Information.txt"), true))
            {
                // The whole entry is built in memory and written with a single WriteLine.
                StringBuilder txtLog = new StringBuilder();

                //Get Timestamp and Ids of the Process
                txtLog.AppendLine("#########################################################################################################################");
                txtLog.AppendLine("PlugIn Log for Catalogue");
                txtLog.AppendLine();
                // Date and time use the current culture's short date and long time formats.
                txtLog.Append("Date: " + DateTime.Now.ToShortDateString());
                txtLog.Append(" Time " + DateTime.Now.ToLongTimeString());
                txtLog.AppendLine();

                //Get Information about the System
                OperatingSystem os = Environment.OSVersion;
                txtLog.Append("System:       OS-Version: " + os.Version);
                // Adds a readable name next to the raw version number; for example, 5.1 on Win32NT
                // is followed by (Windows XP).
                txtLog.Append(" (" + GetWindowsVersion(os) + ")");
                txtLog.AppendLine();
                txtLog.Append("              Service Pack: " + os.ServicePack);
                txtLog.AppendLine();
                txtLog.AppendLine();

                //Get Information about the error
                txtLog.Append("Error in: " + Process.GetCurrentProcess().ProcessName);
                txtLog.AppendLine();
                txtLog.AppendLine();
                txtLog.AppendLine("Message: -----------------------------------------------------------------------");
                // Only the outer exception's message and stack trace are written; inner exceptions
                // are not.
                txtLog.AppendLine(e.Message);
                txtLog.AppendLine();
                txtLog.Append("Manufacturer: " + Properties.Resources.ManufName);
                txtLog.AppendLine();
                txtLog.AppendLine();
                txtLog.AppendLine("Stack Trace: -------------------------------------------------------------------");
                txtLog.AppendLine(e.StackTrace);
                txtLog.AppendLine();
                txtLog.AppendLine();

                writer.WriteLine(txtLog.ToString());
            }
        }

        /// <summary>
        /// Maps the platform and major/minor version to a name, and any pair not listed falls
        /// through to Unknown. Examples: Win32NT 6.1 gives Windows 7, Win32NT 6.2 or 10.0 gives
        /// Unknown, and Win32Windows with minor 90 gives Windows Me.
        /// </summary>
        private static string GetWindowsVersion(OperatingSystem os)
        {
            string version = "";

            if (os.Platform == PlatformID.Win32Windows)
            {
                //Windows 98 or Windows Me
                if (os.Version.Minor == 10)
                {
                    version = "Windows 98";
                }
                if (os.Version.Minor == 90)
                {
                    version = "Windows Me";
                }
            }

            // The checks are separate ifs rather than else-ifs, but at most one can match a given
            // version, so their order has no effect.
            if (os.Platform == PlatformID.Win32NT)
            {
                //Windows NT(4) or Windows 2000 or Windows XP or Windows Server 2003
                if (os.Version.Major == 4)
                {
                    version = "Windows NT 4.0";
                }

                if (os.Version.Major == 5)
                {
                    switch (os.Version.Minor)
                    {
                        case 0:
                            version = "Windows 2000";
                            break;
                        case 1:
                            version = "Windows XP";
                            break;
                        case 2:
                            version = "Windows Server 2003";
                            break;
                    }
                }

                //Windows Vista or Windows 7
                if (os.Version.Major == 6 && os.Version.Minor == 0)
                {
                    version = "Windows Vista";
                }

                if (os.Version.Major == 6 && os.Version.Minor == 1)
                {
                    version = "Windows 7";
                }
            }

            // An empty result means no case matched.
            if (version == "")
            {
                version = "Unknown";
            }

            return version;
        }

        /// <summary>
        /// Static handler for exceptions on the UI dispatcher. It logs the exception and shows its
        /// message, marks it handled so WPF skips its default processing, and then shuts the
        /// application down anyway.
        /// </summary>
        private static void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs args)
        {
            // Process unhandled exception
            Exception e = args.Exception;
            // Logging comes first, so the entry is written before the modal message box blocks
            // this handler.
            WriteExceptionToLogFile(e);
            System.Windows.MessageBox.Show(
                e.Message,
                "Error occured.",
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                MessageBoxResult.OK);

            // Prevent default unhandled exception processing
            args.Handled = true;

            // Shutdown runs only after the box is dismissed, since MessageBox.Show blocks until
            // then.
            if (Application.Current != null)
                Application.Current.Shutdown();
        }

        /// <summary>
        /// Timer tick: the send button is enabled only while at least one process with the checked
        /// name exists. This also applies while the button is acting as a cancel button.
        /// </summary>
        private void CheckIfDialuxIsRunning(object sender, EventArgs e)
        {
            ProductDatasheet.btnSendToDx.IsEnabled = Process.GetProcessesByName("dialux").Length != 0;
        }

        /// <summary>
        /// UI-thread half of sending. With the quick search shown and more than one row selected,
        /// all selected articles are sent; otherwise only the datasheet's article is sent. Example:
        /// three selected rows give three ids, while one selected row gives the datasheet's id.
        /// </summary>
        private void SendArticleToDx(object sender, RoutedEventArgs e)
        {
            List<int> articleNodeIds = new List<int>();
            if (QuickSearchContainer.Visibility == Visibility.Visible && QuickSearchContainer.ArticleList.SelectedItems.Count > 1)
            {
                foreach (object item in QuickSearchContainer.ArticleList.SelectedItems)
                {
                    // Selected items are the dictionary entries bound from _filteredProducts;
                    // anything else is skipped.
                    if (item is KeyValuePair<int, ArticleItem>)
                        articleNodeIds.Add(((KeyValuePair<int, ArticleItem>)item).Value.ArticleNodeId);
                }
            }
            else
            {
                articleNodeIds.Add(ProductDatasheet.DataSheet.ArticleNodeId);
            }

            // Reset before the worker starts, so the last value of an earlier run is not shown.
            ProgressBarSendToDx.Value = 0;

            // RunWorkerAsync throws if the worker is already running, so it is started only when
            // idle.
            if (!_bwSendArticlesToDx.IsBusy)
                _bwSendArticlesToDx.RunWorkerAsync(articleNodeIds);

            // The button turns into a cancel button. The start handler is removed before the
            // cancel handler is added, so one click never triggers both.
            ProductDatasheet.btnSendToDx.Click -= SendArticleToDx;
            ProductDatasheet.btnSendToDx.Click += CancelSendArticleToDx;
            ProductDatasheet.btnSendToDx.Content = $"{Properties.Resources.Cancel} ({Properties.Resources.labelAddToProjectText})";
            GridSendToDxProgressBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Restores the button label and asks the worker to stop. The worker sees the request at
        /// its next cancellation check, and SendToDxCompleted then restores the click handler.
        /// </summary>
        private void CancelSendArticleToDx(object sender, RoutedEventArgs e)
        {
            ProductDatasheet.btnSendToDx.Content = Properties.Resources.labelAddToProjectText;
            _bwSendArticlesToDx.CancelAsync();
        }

        /// <summary>
        /// Opens the export panel and disables the main grid while it is shown; nothing happens
        /// while an export is still running. HideExporter re-enables the grid and starts the
        /// export.
        /// </summary>
        private void ExportPhotometry(object sender, RoutedEventArgs e)
        {
            if (_bwExportPhotometries.IsBusy) return;

            PhotometryExporterControl.ShowExporter();
            GridMain.IsEnabled = false;
        }

        /// <summary>
        /// Called when the export panel closes. The grid is re-enabled first, so it is enabled
        /// again even on cancel, and a button with IsCancel set ends here without exporting.
        /// </summary>
        private void HideExporter(object sender, RoutedEventArgs e)
        {
            GridMain.IsEnabled = true;
            if (((Button)sender).IsCancel) return;

            List<int> articleNodeIds = new List<int>();
            // Ids are chosen exactly as in SendArticleToDx: all selected quick-search rows when
            // more than one is selected, otherwise the datasheet's article.
            if (QuickSearchContainer.Visibility == Visibility.Visible && QuickSearchContainer.ArticleList.SelectedItems.Count > 1)
            {
                foreach (object item in QuickSearchContainer.ArticleList.SelectedItems)
                {
                    if (item is KeyValuePair<int, ArticleItem>)
                    {
                        articleNodeIds.Add(((KeyValuePair<int, ArticleItem>)item).Value.ArticleNodeId);
                    }
                }
            }
            else
            {
                articleNodeIds.Add(ProductDatasheet.DataSheet.ArticleNodeId);
            }

            // The order of the argument array (path, format, ids) must match how the DoWork
            // overload of ExportPhotometry unpacks it.
            object[] args = new object[3];
            PhotometryType pt = PhotometryType.Eulumdat;
            // The e.Source text is read as a folder and a format separated by a '|'. A second part
            // of "1" selects IES, and any other value keeps Eulumdat. Example: "out|1" exports IES
            // files to "out", while "out|0" exports Eulumdat files.
            if (e.Source.ToString().Split('|')[1] == "1")
                pt = PhotometryType.Ies;

            args[0] = e.Source.ToString().Split('|')[0];
            args[1] = pt;
            args[2] = articleNodeIds;

            ProgressBarExporter.Value = 0;
            // ExportPhotometry does not open the panel while the worker is busy, which keeps this
            // call from reaching a running worker; RunWorkerAsync throws InvalidOperationException
            // in that case.
            _bwExportPhotometries.RunWorkerAsync(args);

            // Same swap as for sending: the export button cancels until PhotometryExportCompleted
            // restores it.
            ProductDatasheet.btnExportPhotometry.Click -= ExportPhotometry;
            ProductDatasheet.btnExportPhotometry.Click += CancelExportPhotometry;
            ProductDatasheet.btnExportPhotometry.Content = $"{Properties.Resources.Cancel} ({Properties.Resources.Export})";
            GridExportProgressBar.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Restores the label and requests cancellation. The worker sees the request only between
        /// ids, and only in batch mode.
        /// </summary>
        private void CancelExportPhotometry(object sender, RoutedEventArgs e)
        {
            ProductDatasheet.btnExportPhotometry.Content = Properties.Resources.Export;
            _bwExportPhotometries.CancelAsync();
        }

        /// <summary>
        /// Completion on the UI thread: restores the start handler and the label, and hides the
        /// progress bar.
        /// </summary>
        private void PhotometryExportCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProductDatasheet.btnExportPhotometry.Click -= CancelExportPhotometry;
            ProductDatasheet.btnExportPhotometry.Click += ExportPhotometry;
            CancelExportPhotometry(null, null);
            GridExportProgressBar.Visibility = Visibility.Collapsed;
        }
        private void UpdatePhotometryExportProgress(object sender, ProgressChangedEventArgs e)
        {
            ProgressBarExporter.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Worker body; the id list is copied before use. With more than five ids, the ids go out
        /// in batches with progress reports and cancellation checks. Otherwise a single
        /// ExportPhotometries call exports all ids, with no cancellation check and no progress.
        /// </summary>
        private void ExportPhotometry(object sender, DoWorkEventArgs e)
        {
            object[] args = (object[])e.Argument;
            string path = args[0].ToString();
            PhotometryType pt = (PhotometryType)args[1];
            var articleNodeIds = new List<int>((List<int>)args[2]);

            // The exporter opens its own connection to the catalogue file for this run and closes
            // it at the end or on cancellation.
            PhotometryExporter exporter = new PhotometryExporter(_dbPath);
            bool switchModus = articleNodeIds.Count > 5;
            exporter.OpenCon();

            #region MASS PRODUCTION
            if (switchModus)
            {
                // Holds the ids of the current batch. It is cleared after each export call, so
                // each id is exported once.
                List<int> workingList = new List<int>();
                for (int index = 0; index < articleNodeIds.Count; index++)
                {
                    if (_bwExportPhotometries.CancellationPending)
                    {
                        exporter.CloseCon();
                        return;
                    }

                    workingList.Add(articleNodeIds[index]);
                    // Ids are collected and exported in batches of five, or
                    // when the last id has been added. Progress uses the index before the step.
                    // Example: with 12 ids, index 4 reports 33 and index 11 reports 91.
                    if (workingList.Count % 5 == 0 || index + 1 == articleNodeIds.Count)
                    {
                        exporter.ExportPhotometries(workingList, 0, path, Properties.Resources.ManufName, pt, false);
                        workingList.Clear();
                        _bwExportPhotometries.ReportProgress((int)(((double)index / articleNodeIds.Count) * 100));
                    }
                }
            }
            #endregion
            #region SINGLE PRODUCT
            else
                exporter.ExportPhotometries(articleNodeIds, 0, path, Properties.Resources.ManufName, pt, false);
            #endregion

            exporter.CloseCon();
        }

        /// <summary>
        /// Mouse-button variant that forwards to the EventArgs overload with the same sender.
        /// </summary>
        private void FilterProductsByProduct(object sender, MouseButtonEventArgs e)
        {
            FilterProductsByProduct(sender, new EventArgs());
        }

        /// <summary>
        /// Runs GC.Collect on a thread-pool task. The method is async void and callers do not wait
        /// for it, so the collection may run while filtering continues.
        /// </summary>
        private static async void ForcedGarbageCollection()
        {
            await Task.Run(() => GC.Collect());
        }

        /// <summary>
        /// Opens a product's datasheet, choosing the product from the sender. A ListView gives its
        /// selected entry, and an Image gives the product whose ArticleNodeId equals the image
        /// tag's ParentId. In any other case, or when no product matches, the first filtered
        /// product is used. First throws InvalidOperationException when _filteredProducts is empty.
        /// </summary>
        private void FilterProductsByProduct(object sender, EventArgs e)
        {
            ForcedGarbageCollection();
            KeyValuePair<int, ArticleItem> product = _filteredProducts.First();
            if (sender is ListView)
            {
                ListView listView = (ListView)sender;
                // A selection that changes to nothing loads no datasheet.
                if (listView.SelectedItem == null) return;
                product = (KeyValuePair<int, ArticleItem>)listView.SelectedItem;
            }
            else if (sender is Image)
            {
                // This is a linear search over all products, not only the filtered ones, so an
                // image can open an article outside the current result.
                foreach (var item in _products)
                {
                    if (item.Value.ArticleNodeId == ((AdditionalPictureInfo)((Image)sender).Tag).ParentId)
                    {
                        product = new KeyValuePair<int, ArticleItem>(item.Key, item.Value);
                        break;
                    }
                }

            }

            // GetDataSheet receives the chosen product's dictionary key along with the search
            // table.
            ProductDatasheet.DataSheet = _dbHandler.GetDataSheet(_searchTable, product.Key);
            ShowDataSheet(null, null);

            // The selection is cleared with the handler detached; otherwise clearing it would
            // raise SelectionChanged and re-enter this method.
            ProductView.ArticleList.SelectionChanged -= FilterProductsByProduct;
            ProductView.ArticleList.SelectedItem = null;
            ProductView.ArticleList.SelectionChanged += FilterProductsByProduct;

            // FillUi runs last because it reads the new datasheet. It keeps the datasheet if its
            // product is still in the filtered set, and it collects sibling articles with the same
            // sub-family name.
            FillUi();
        }

        private void BwStartupCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load is logged and shown, and ends the application.
            if (e.Error != null)
            {
                WriteExceptionToLogFile(e.Error);
                _splashScreen.Close();
                MessageBox.Show(string.Format(Properties.Resources.msgErrLoad, e.Error.Message), "Error occured.", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                if (Application.Current != null)
                    Application.Current.Shutdown();
                return;
            }
            // On success, the lists are filled before the splash screen closes and the window is
            // made visible, so the window first appears already populated.
            FillUi();
            _splashScreen.Close();
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call; the user state passed along with 18
        /// is not read here.
        /// </summary>
        private void UpdateSplashScreen(object sender, ProgressChangedEventArgs e)
        {
            _splashScreen.PrgbLoading.Value = e.ProgressPercentage;
            _splashScreen.txtPercentageValue.Text = e.ProgressPercentage.ToString();

        }

        /// <summary>
        /// Worker body, run once at startup. The search table is loaded first because each later
        /// query reads it. Each group or value set is stored with a filtered copy of equal size,
        /// which the filters read as no selection. The progress steps of about six percent drive
        /// the splash bar.
        /// </summary>
        private void GetDataFromDatabase(object sender, DoWorkEventArgs e)
        {
            _dbHandler.OpenConnection();

            #region METADATA
            _bwStartup.ReportProgress(6);
            _searchTable = _dbHandler.GetSearchTable();
            _bwStartup.ReportProgress(12);
            // The number passed selects which group set is read, and each result goes into its own
            // field; the bool is true only for the family and sub-family calls.
            _familyItems = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 2, true);
            _familyItemsFiltered = new Dictionary<int, GroupItem>(_familyItems);
            _bwStartup.ReportProgress(18, true);
            _subFamilyItems = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 3, true);
            // Unlike the others, the sub-family filter starts as the same dictionary instance
            // rather than a copy. Every filter method later replaces it with a new dictionary
            // instead of editing it.
            _subFamilyItemsFiltered = _subFamilyItems;
            _bwStartup.ReportProgress(25);
            _mountingLocations = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 4, false);
            _mountingLocationsFiltered = new Dictionary<int, GroupItem>(_mountingLocations);
            _bwStartup.ReportProgress(31);
            _mountingTypes = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 5, false);
            _mountingTypesFiltered = new Dictionary<int, GroupItem>(_mountingTypes);
            _bwStartup.ReportProgress(37);
            _lightDistributions = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 6, false);
            _lightDistributionsFiltered = new Dictionary<int, GroupItem>(_lightDistributions);
            _bwStartup.ReportProgress(43);
            _typologyIndices = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 7, false);
            _typologyIndicesFiltered = new Dictionary<int, GroupItem>(_typologyIndices);
            _bwStartup.ReportProgress(50);
            _colours = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 8, false);
            _coloursFiltered = new Dictionary<int, GroupItem>(_colours);
            _bwStartup.ReportProgress(56);
            _lampTypes = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 9, false);
            _lampTypesFiltered = new Dictionary<int, GroupItem>(_lampTypes);
            _bwStartup.ReportProgress(62);
            _catalogues = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 1, false);
            _cataloguesFiltered = new Dictionary<int, GroupItem>(_catalogues);
            _bwStartup.ReportProgress(68);
            _dimensions = _dbHandler.GetDimensions(_searchTable);
            _dimensionsFiltered = new List<Vector3>(_dimensions);
            _bwStartup.ReportProgress(75);
            _beamAngles = _dbHandler.GetBeamAngles(_searchTable);
            _beamAnglesFiltered = new List<string>(_beamAngles);
            _bwStartup.ReportProgress(81);
            _luminousFluxes = _dbHandler.GetLuminousFlux(_searchTable);
            _luminousFluxesFiltered = new List<string>(_luminousFluxes);
            _bwStartup.ReportProgress(87);
            _lampWattages = _dbHandler.GetLampPowers(_searchTable);
            _lampWattagesFiltered = new List<double>(_lampWattages);
            _bwStartup.ReportProgress(93);
            // Products are read last, and the filtered copy starts with every product.
            _products = _dbHandler.GetArticlesUsingSearchTable(_searchTable);
            _filteredProducts = new Dictionary<int, ArticleItem>(_products);
            ProductView.Binding = _products;
            _bwStartup.ReportProgress(100);

            var familyItems = _dbHandler.GetGroupsUsingSearchTable(_searchTable, 2, true);
            e.Result = new Dictionary<int, GroupItem>(familyItems);
            #endregion
        }

        /// <summary>
        /// The website address comes from the resources and is opened by the shell's default
        /// handler.
        /// </summary>
        private void OpenManufacturerWebsite(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(Properties.Resources.Website);
        }

        /// <summary>
        /// Runs when the window has loaded. It binds the catalogue filter to all catalogues and
        /// starts the once-a-second process check, which then keeps running for the window's
        /// lifetime.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            CatalogueFilter.ItemsSource = _catalogues;

            _checkDialuxTimer = new DispatcherTimer(DispatcherPriority.Background);
            _checkDialuxTimer.Interval = new TimeSpan(0, 0, 1);
            _checkDialuxTimer.Tick += CheckIfDialuxIsRunning;
            _checkDialuxTimer.Start();
        }

        /// <summary>
        /// Takes the command-line array, whose index 0 is the executable. A missing or unparsable
        /// value leaves -1, which then falls back to the current UI culture's LCID. Example: the
        /// arguments app 1031 give GUI 1031, and with no third argument the database language is
        /// the current UI culture's LCID.
        /// </summary>
        private void SetLanguage(object[] args)
        {
            _languageGui = -1;
            _languageDb = -1;

            if (args.Length >= 2)
            {
                // Parse errors are swallowed, so a bad argument behaves like a missing one.
                try { _languageGui = int.Parse(args[1].ToString()); }
                catch { }
            }
            if (args.Length >= 3)
            {
                try { _languageDb = int.Parse(args[2].ToString()); }
                catch { }
            }

            if (_languageGui == -1)
                _languageGui = Thread.CurrentThread.CurrentUICulture.LCID;
            if (_languageDb == -1)
                _languageDb = Thread.CurrentThread.CurrentUICulture.LCID;

            // Both cultures are set before any label is read, because Properties.Resources looks
            // strings up for the current UI culture. An id that CultureInfo rejects falls back to
            // 2057, the same id used for the fallback manufacturer text below.
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(_languageGui);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(_languageGui);
            }
            catch
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(2057);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(2057);
            }

            // Each label is read from the resources after the culture change, so it uses the
            // selected language where a translation exists.
            SearchContainer.TextBlockResetSearch.Text = Properties.Resources.labelResetSearchText;
            SearchContainer.TextBlockTypologyIndex.Text = Properties.Resources.TypologyIndex;
            SearchContainer.TextBlockProductFamily.Text = Properties.Resources.Family;
            SearchContainer.TextBlockLightDistribution.Text = Properties.Resources.LightDistribution;
            SearchContainer.TextBlockLampType.Text = Properties.Resources.LampType;
            SearchContainer.TextBlockMountingLocation.Text = Properties.Resources.MountingLocation;
            SearchContainer.TextBlockMountingType.Text = Properties.Resources.MountingType;
            SearchContainer.TextBlockArticleNumber.Text = Properties.Resources.ArticleNumber;
            SearchContainer.TextBlockLampWattage.Text = Properties.Resources.LampPower;
            SearchContainer.TextBlockDimension.Text = Properties.Resources.Dimension;
            SearchContainer.TextBlockLuminousFlux.Text = Properties.Resources.LuminousFlux;
            SearchContainer.TextBlockColour.Text = Properties.Resources.Colour;
            SearchContainer.TextBlockBeamAngle.Text = Properties.Resources.labelSearchCrit11Text;

            ProductDatasheet.txtCharacteristics.Text = Properties.Resources.Characteristics;
            ProductDatasheet.txtArticleNumber.Text = Properties.Resources.ArticleNumber;
            ProductDatasheet.txtTypologyIndex.Text = Properties.Resources.TypologyIndex;
            ProductDatasheet.txtFamily.Text = Properties.Resources.Family;
            ProductDatasheet.txtSubFamily.Text = Properties.Resources.SubFamily;
            ProductDatasheet.txtMountingLocation.Text = Properties.Resources.MountingLocation;
            ProductDatasheet.txtMountingType.Text = Properties.Resources.MountingType;
            ProductDatasheet.txtColour.Text = Properties.Resources.Colour;
            ProductDatasheet.txtOptical.Text = Properties.Resources.Optical;
            ProductDatasheet.txtLightDistribution.Text = Properties.Resources.LightDistribution;
            ProductDatasheet.txtLuminousFlux.Text = Properties.Resources.LuminousFlux;
            ProductDatasheet.txtDimension.Text = Properties.Resources.Dimension;
            ProductDatasheet.txtLamps.Text = Properties.Resources.Lamps;
            ProductDatasheet.txtLampType.Text = Properties.Resources.LampType;
            ProductDatasheet.txtLampPower.Text = Properties.Resources.LampPower;
            ProductDatasheet.txtLength.Text = Properties.Resources.Length;
            ProductDatasheet.txtWidth.Text = Properties.Resources.Width;
            ProductDatasheet.txtHeight.Text = Properties.Resources.Height;
            ProductDatasheet.btnSendToDx.Content = Properties.Resources.labelAddToProjectText;
            ProductDatasheet.btnExportPhotometry.Content = Properties.Resources.Export;

            PhotometryExporterControl.TextBlockSelectFolder.Text = Properties.Resources.SelectFolder;
            PhotometryExporterControl.TextBlockExportFormat.Text = Properties.Resources.ExportFormat;
            PhotometryExporterControl.ButtonCancelExport.Content = Properties.Resources.Cancel;
            PhotometryExporterControl.ButtonExport.Content = Properties.Resources.Export;

            QuickSearchContainer.txtSearch.Text = Properties.Resources.Search;
            QuickSearchContainer.GridViewHeaderArticleNumber.Content = Properties.Resources.ArticleNumberQuicksearch;
            TextBlockManufacturer.Text = Properties.Resources.buttonTab2Text;
            TextBlockQuickSearch.Text = Properties.Resources.buttonTab1Text;
            TextBlockPanoramicSearch.Text = Properties.Resources.buttonTab0Text;
            TextBlockNoProducts.Text = Properties.Resources.NoProductsFound;
            Title = Properties.Resources.WindowTitle;

            //Manufacturer information xaml

            Uri resourceFileLocation = new Uri($"/ManufInfoText/{_languageGui}.xaml", UriKind.Relative);
            // The manufacturer text is a XAML FlowDocument stored per GUI language id.
            // GetResourceStream throws for a missing resource, and the catch then loads the 2057
            // file instead. Example: GUI 1031 requests /ManufInfoText/1031.xaml.
            StreamResourceInfo info;
            try
            {
                info = Application.GetResourceStream(resourceFileLocation);
            }
            catch
            {
                //English is default otherwise
                resourceFileLocation = new Uri($"/ManufInfoText/2057.xaml", UriKind.Relative);
                info = Application.GetResourceStream(resourceFileLocation);
            }
            // XamlReader.Load parses the stream at run time; its root element must be a
            // FlowDocument, or the cast throws.
            FlowDocument fd = (FlowDocument)XamlReader.Load(info.Stream);
            RichTextBoxManufInfo.Document = fd;
        }

        /// <summary>
        /// Rebuilds the visible state from the current filters. Each search list first gets a
        /// remove-selection entry at index 0 and a separator at index 1. FilterProducts then
        /// recomputes _filteredProducts (reset lets every product through), both article lists are
        /// rebound, and the distinct values of the filtered products fill the lists, picture views
        /// and counts. When no product is left, the no-products panel is shown.
        /// </summary>
        private void FillUi(bool reset = false)
        {
            //Reset ui
            SearchContainer.ListViewFamily.Items.Clear();
            // Index 0 must be the remove-selection entry, because ChangeSearchCriteria treats
            // SelectedIndex 0 as clearing the criterion.
            SearchContainer.ListViewFamily.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewFamily.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewTypology.Items.Clear();
            SearchContainer.ListViewTypology.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewTypology.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewMountingLocation.Items.Clear();
            SearchContainer.ListViewMountingLocation.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewMountingLocation.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewMountingType.Items.Clear();
            SearchContainer.ListViewMountingType.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewMountingType.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewLightDistribution.Items.Clear();
            SearchContainer.ListViewLightDistribution.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewLightDistribution.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewLampType.Items.Clear();
            SearchContainer.ListViewLampType.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewLampType.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewLampWattage.Items.Clear();
            SearchContainer.ListViewLampWattage.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewLampWattage.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewLuminousFlux.Items.Clear();
            SearchContainer.ListViewLuminousFlux.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewLuminousFlux.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewBeamAngle.Items.Clear();
            SearchContainer.ListViewBeamAngle.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewBeamAngle.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewDimension.Items.Clear();
            SearchContainer.ListViewDimension.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewDimension.Items.Add("- - - - - - - - - -");
            SearchContainer.ListViewColour.Items.Clear();
            SearchContainer.ListViewColour.Items.Add(Properties.Resources.RemoveSelection);
            SearchContainer.ListViewColour.Items.Add("- - - - - - - - - -");

            //Apply filter 
            FilterProducts(reset);

            // Item sources are replaced with the selection handlers detached, since a new source
            // can raise SelectionChanged, whose handler calls FillUi again.
            ProductView.ArticleList.SelectionChanged -= FilterProductsByProduct;
            ProductView.ArticleList.ItemsSource = _filteredProducts;
            ProductView.ArticleList.SelectionChanged += FilterProductsByProduct;

            QuickSearchContainer.ArticleList.SelectionChanged -= FilterProductsByProduct;
            QuickSearchContainer.ArticleList.ItemsSource = _filteredProducts;
            QuickSearchContainer.ArticleList.SelectionChanged += FilterProductsByProduct;

            // The distinct values are taken from the filtered products only, so each list offers
            // just the values that would still give results.
            if (_filteredProducts.Count > 0)
            {
                NoProductGrid.Visibility = Visibility.Collapsed;

                #region PREPARE UI
                List<int> filledFamilies = new List<int>();
                List<int> filledSubFamilies = new List<int>();
                List<int> filledMountingLocations = new List<int>();
                List<int> filledMountingTypes = new List<int>();
                List<int> filledLightDistributions = new List<int>();
                List<int> filledLampTypes = new List<int>();
                List<int> filledColours = new List<int>();
                List<int> filledTypologyIndices = new List<int>();
                List<double> filledLuminousFluxes = new List<double>();
                List<double> filledPowers = new List<double>();
                List<string> filledDimensions = new List<string>();
                Dictionary<string, bool> filledBeamAngles = new Dictionary<string, bool>();
                List<string> categoryBeamAngles = new List<string>();
                List<string> categoryFamilies = new List<string>();
                List<string> categoryMountingLocations = new List<string>();
                List<string> categoryMountingTypes = new List<string>();
                List<string> categoryLightDistributions = new List<string>();
                List<string> categoryLampTypes = new List<string>();
                List<string> categoryColours = new List<string>();
                List<string> categoryTypologyIndices = new List<string>();
                List<double> categoryLuminousFluxes = new List<double>();
                List<double> categoryPowers = new List<double>();

                //If the selected product is not in the list of available product(s), the selection is reset.
                if (ProductDatasheet.DataSheet == null || !_filteredProducts.ContainsKey(ProductDatasheet.DataSheet.ArticleNodeId))
                    ProductDatasheet.DataSheet = _dbHandler.GetDataSheet(_searchTable, _filteredProducts.FirstOrDefault().Key);

                // Other articles in the datasheet's sub-family, shown in the datasheet strip. The
                // entries are copies of the filtered articles, with their pictures loaded.
                Dictionary<int, ArticleItem> filteredArticles = new Dictionary<int, ArticleItem>();
                #region FILL FILLED PROPER
                // A single pass collects every distinct value. Ids of 0 or below are skipped for
                // every group except families. Names are looked up in the full dictionaries, so a
                // missing id throws KeyNotFoundException; colours are the exception, since their
                // ids are checked first.
                foreach (KeyValuePair<int, ArticleItem> articleItem in _filteredProducts)
                {
                    if (!filledFamilies.Contains(articleItem.Value.Family))
                    {
                        filledFamilies.Add(articleItem.Value.Family);
                        categoryFamilies.Add(_familyItems[articleItem.Value.Family].Name);
                    }
                    if (!filledSubFamilies.Contains(articleItem.Value.SubFamily) && articleItem.Value.SubFamily > 0)
                        filledSubFamilies.Add(articleItem.Value.SubFamily);
                    if (!filledMountingLocations.Contains(articleItem.Value.MountingLocation) && articleItem.Value.MountingLocation > 0)
                    {
                        filledMountingLocations.Add(articleItem.Value.MountingLocation);
                        categoryMountingLocations.Add(_mountingLocations[articleItem.Value.MountingLocation].Name);
                    }
                    if (!filledMountingTypes.Contains(articleItem.Value.MountingType) && articleItem.Value.MountingType > 0)
                    {
                        filledMountingTypes.Add(articleItem.Value.MountingType);
                        categoryMountingTypes.Add(_mountingTypes[articleItem.Value.MountingType].Name);
                    }
                    if (!filledLightDistributions.Contains(articleItem.Value.LightDistribution) && articleItem.Value.LightDistribution > 0)
                    {
                        filledLightDistributions.Add(articleItem.Value.LightDistribution);
                        categoryLightDistributions.Add(_lightDistributions[articleItem.Value.LightDistribution].Name);
                    }
                    if (!filledLampTypes.Contains(articleItem.Value.LampType) && articleItem.Value.LampType > 0)
                    {
                        filledLampTypes.Add(articleItem.Value.LampType);
                        categoryLampTypes.Add(_lampTypes[articleItem.Value.LampType].Name);
                    }
                    // Dimensions are deduplicated as "X;Y;Z" text. FillUi later shows this text
                    // with " x " between the parts, and ChangeSearchCriteria splits it on 'x'.
                    if (articleItem.Value.Dimension != null && !filledDimensions.Contains($"{articleItem.Value.Dimension.X};{articleItem.Value.Dimension.Y};{articleItem.Value.Dimension.Z}"))
                        filledDimensions.Add($"{articleItem.Value.Dimension.X};{articleItem.Value.Dimension.Y};{articleItem.Value.Dimension.Z}");
                    // Beam angles use a dictionary for the seen check, and a null angle is left
                    // out.
                    if (articleItem.Value.BeamAngle != null && !filledBeamAngles.ContainsKey(articleItem.Value.BeamAngle))
                    {
                        filledBeamAngles[articleItem.Value.BeamAngle] = true;
                        categoryBeamAngles.Add(articleItem.Value.BeamAngle);
                    }
                    if (!filledColours.Contains(articleItem.Value.Colour) && articleItem.Value.Colour > 0 && _colours.ContainsKey(articleItem.Value.Colour))
                    {
                        filledColours.Add(articleItem.Value.Colour);
                        categoryColours.Add(_colours[articleItem.Value.Colour].Name);
                    }
                    if (!filledTypologyIndices.Contains(articleItem.Value.TypologyIndex) && articleItem.Value.TypologyIndex > 0)
                    {
                        filledTypologyIndices.Add(articleItem.Value.TypologyIndex);
                        categoryTypologyIndices.Add(_typologyIndices[articleItem.Value.TypologyIndex].Name);
                    }
                    // Flux and power are kept as numbers for every product, zero included.
                    if (!filledLuminousFluxes.Contains(articleItem.Value.LuminousFlux))
                    {
                        filledLuminousFluxes.Add(articleItem.Value.LuminousFlux);
                        categoryLuminousFluxes.Add(articleItem.Value.LuminousFlux);
                    }
                    if (!filledPowers.Contains(articleItem.Value.Power))
                    {
                        filledPowers.Add(articleItem.Value.Power);
                        categoryPowers.Add(articleItem.Value.Power);
                    }
                    // The sibling test compares names, not ids: an article joins the strip when
                    // its sub-family's name equals the datasheet's SubFamily text.
                    if (articleItem.Value.SubFamily != 0 && _subFamilyItems[articleItem.Value.SubFamily].Name == ProductDatasheet.DataSheet.SubFamily && articleItem.Value.SubFamily > 0)
                    {
                        articleItem.Value.Picture = _dbHandler.GetPicture(articleItem.Value.PictureId);
                        var item = new ArticleItem(articleItem.Value);
                        filteredArticles.Add(item.ArticleNodeId, item);
                    }
                }
                #endregion

                #endregion

                #region LOAD VIEWS
                // The picture views get the group items for the ids seen in the filtered products,
                // in first-seen order.
                PictureViewFamilyOverview.GroupItems = filledFamilies.Select(filledFamily => _familyItems[filledFamily]);
                PictureViewFamilyItems.GroupItems = filledSubFamilies.Select(filledSubFamily => _subFamilyItems[filledSubFamily]);

                // Pictures are loaded for each sibling article before the strip is bound.
                foreach (KeyValuePair<int, ArticleItem> articleItem in filteredArticles)
                {
                    articleItem.Value.Picture = _dbHandler.GetPicture(articleItem.Value.PictureId);
                }

                ProductDatasheet.PictureViewOtherProducts.GroupItems = filteredArticles.Values;
                var articleWording = Properties.Resources.Luminaire;
                // The singular resource is used unless the strip has more than one item, so 0 and
                // 1 both use Luminaire, while 3 gives "(3" followed by the Luminaires text.
                if (ProductDatasheet.PictureViewOtherProducts.GroupItems.Count() > 1)
                    articleWording = Properties.Resources.Luminaires;
                ProductDatasheet.TextBlockNumberOfLuminaires.Text = $"{Properties.Resources.AllLuminairesInSubFamily} ({ProductDatasheet.PictureViewOtherProducts.GroupItems.Count()} {articleWording})";
                // The breadcrumb headers show counts: distinct families and sub-families, and the
                // filtered product total for both the product view and the datasheet view.
                TextBlockFamilyView.Text = $"{Properties.Resources.labelSelectFamilyViewText} > {filledFamilies.Count}";
                TextBlockSubFamilyView.Text = $"{Properties.Resources.labelSelectSubfamilyViewText} > {filledSubFamilies.Count}";
                TextBlockProductView.Text = $"{Properties.Resources.labelSelectProductViewText} > {_filteredProducts.Count}";
                TextBlockDataSheet.Text = $"{Properties.Resources.labelSelectDatasheetViewText} > {_filteredProducts.Count}";
                // Sorted by the current culture, then N/A and N/S are moved to the end in that
                // order. Example: Wall, N/S, Ceiling, N/A becomes Ceiling, Wall, N/A, N/S.
                // Families, mounting locations, mounting types and lamp types get this move; light
                // distributions, colours and typology indices are only sorted.
                categoryFamilies.Sort();
                if (categoryFamilies.Contains("N/A"))
                {
                    categoryFamilies.Remove("N/A");
                    categoryFamilies.Add("N/A");
                }
                if (categoryFamilies.Contains("N/S"))
                {
                    categoryFamilies.Remove("N/S");
                    categoryFamilies.Add("N/S");
                }
                categoryMountingLocations.Sort();
                if (categoryMountingLocations.Contains("N/A"))
                {
                    categoryMountingLocations.Remove("N/A");
                    categoryMountingLocations.Add("N/A");
                }
                if (categoryMountingLocations.Contains("N/S"))
                {
                    categoryMountingLocations.Remove("N/S");
                    categoryMountingLocations.Add("N/S");
                }
                categoryMountingTypes.Sort();
                if (categoryMountingTypes.Contains("N/A"))
                {
                    categoryMountingTypes.Remove("N/A");
                    categoryMountingTypes.Add("N/A");
                }
                if (categoryMountingTypes.Contains("N/S"))
                {
                    categoryMountingTypes.Remove("N/S");
                    categoryMountingTypes.Add("N/S");
                }
                categoryLightDistributions.Sort();

                categoryLampTypes.Sort();
                if (categoryLampTypes.Contains("N/A"))
                {
                    categoryLampTypes.Remove("N/A");
                    categoryLampTypes.Add("N/A");
                }
                if (categoryLampTypes.Contains("N/S"))
                {
                    categoryLampTypes.Remove("N/S");
                    categoryLampTypes.Add("N/S");
                }
                // Dimension strings sort as text, so "100;…" comes before "20;…".
                filledDimensions.Sort();

                categoryBeamAngles.Sort();

                // Beam angles are sorted by number, not as text, so "10" comes before "9" no
                // longer applies. Example: "24", "10", "wide" gives 10, 24, wide. Each text that
                // does not parse is shown once, as itself, after the numbers.
                List<double> beamAngleNumbers = new List<double>();
                List<string> beamAngleStrings = new List<string>();
                //bring beam angles into ascending order 
                foreach (string beamAngle in categoryBeamAngles)
                {
                    double angle;
                    if (double.TryParse(beamAngle, out angle)) beamAngleNumbers.Add(angle);
                    else beamAngleStrings.Add(beamAngle);
                }

                // The numbers are shown through double.ToString in the current culture, not as
                // their original text.
                beamAngleNumbers.Sort();

                categoryColours.Sort();
                categoryTypologyIndices.Sort();
                // Flux and power stay numbers, so they sort numerically and are added to the lists
                // as doubles. Their selected value later arrives as the double's current-culture
                // string.
                categoryLuminousFluxes.Sort();
                categoryPowers.Sort();

                foreach (string family in categoryFamilies) SearchContainer.ListViewFamily.Items.Add(family);
                foreach (string mountingLocation in categoryMountingLocations) SearchContainer.ListViewMountingLocation.Items.Add(mountingLocation);
                foreach (string mountingType in categoryMountingTypes) SearchContainer.ListViewMountingType.Items.Add(mountingType);
                foreach (string lightDistribution in categoryLightDistributions) SearchContainer.ListViewLightDistribution.Items.Add(lightDistribution);
                foreach (string categoryDimension in filledDimensions) SearchContainer.ListViewDimension.Items.Add(categoryDimension.Replace(";", " x "));
                foreach (double beamAngle in beamAngleNumbers) SearchContainer.ListViewBeamAngle.Items.Add(beamAngle.ToString());
                foreach (string beamAngle in beamAngleStrings) SearchContainer.ListViewBeamAngle.Items.Add(beamAngle);
                foreach (string categoryTypologyIndex in categoryTypologyIndices) SearchContainer.ListViewTypology.Items.Add(categoryTypologyIndex);
                foreach (string categoryColour in categoryColours) SearchContainer.ListViewColour.Items.Add(categoryColour);
                foreach (string categoryLampType in categoryLampTypes) SearchContainer.ListViewLampType.Items.Add(categoryLampType);
                foreach (double categoryLuminousFlux in categoryLuminousFluxes) SearchContainer.ListViewLuminousFlux.Items.Add(categoryLuminousFlux);
                foreach (double categoryPower in categoryPowers) SearchContainer.ListViewLampWattage.Items.Add(categoryPower);

                // Scrolling to the first item is queued at ApplicationIdle so it runs after the
                // list has laid out its new items. The checks are repeated inside because the list
                // can change before then, and any exception is swallowed.
                if (ProductView.ArticleList.Items.Count > 0)
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                    {
                        try
                        {
                            if (ProductView != null && ProductView.ArticleList != null && ProductView.ArticleList.Items != null && ProductView.ArticleList.Items.Count > 0 && ProductView.ArticleList.Items[0] != null)
                                ProductView.ArticleList.ScrollIntoView(ProductView.ArticleList.Items[0]);
                        }
                        catch { }
                    }));
                }
                #endregion
            }
            else
            {
                // With no products, the picture views and counts keep their previous content; only
                // the search lists were reset above.
                NoProductGrid.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Follows the pointer over a picture view. The first move over an image prepares the
        /// preview, and moves are ignored while a move animation runs. Near the right or bottom
        /// edge, the preview flips to the left of or above the pointer. The move is animated
        /// depending on where the current margin lies relative to the pointer; otherwise the margin
        /// is set directly.
        /// </summary>
        private void MoveProductPreview(object sender, MouseEventArgs e)
        {
            if (!_isPreviewVisible) PrepareToShowProductPreview(sender, e);
            if (!_allowPreviewAnimation) return;

            Point mousePosition = e.GetPosition(this);
            bool startAnimation = false;
            // The right-edge zone is the last 300 units of the window width, and there the preview
            // is placed 268 to the left. Example: with width 1000 and pointer X 800, the left
            // margin becomes 800 - 268 + 5 = 537, animated if the current left margin is 800 or
            // more.
            if (mousePosition.X > Width - 300)
            {
                if (productPreviewGrid.Margin.Left >= mousePosition.X)
                    startAnimation = true;
                mousePosition.X -= 268;
            }
            else
            {
                // Away from the edge, the move is animated whenever the current left margin is
                // left of the pointer. Example: with a previous margin of 395 and pointer X 400,
                // the preview animates to 405.
                if (productPreviewGrid.Margin.Left < mousePosition.X)
                    startAnimation = true;
            }

            // The bottom zone is the last 328 units of the height, and there the preview goes 292
            // above the pointer. Example: with height 800 and pointer Y 600, the top margin
            // becomes 600 - 292 + 5 = 313.
            if (mousePosition.Y > Height - 328)
            {
                if (productPreviewGrid.Margin.Top >= mousePosition.Y)
                    startAnimation = true;
                mousePosition.Y -= 292;
            }
            else
            {
                if (productPreviewGrid.Margin.Top < mousePosition.Y)
                    startAnimation = true;
            }

            if (startAnimation)
            {
                // Blocks further moves until Completed fires at the end of the 100 ms animation.
                _allowPreviewAnimation = false;
                _aniPreview = new ThicknessAnimation(
                    new Thickness(mousePosition.X + 5, mousePosition.Y + 5, 0, 0),
                    new Duration(new TimeSpan(0, 0, 0, 0, 100)));
                _aniPreview.Completed += AllowPreviewAnimation;
                productPreviewGrid.BeginAnimation(MarginProperty, _aniPreview);
            }
            else
            {
                // Passing null removes any margin animation; without this, an animated Margin
                // would keep overriding the local value set next.
                productPreviewGrid.BeginAnimation(MarginProperty, null);
                productPreviewGrid.Margin = new Thickness(mousePosition.X + 5, mousePosition.Y + 5, 0, 0);
            }
        }

        /// <summary>
        /// Completed handler of each move animation; it re-enables animated moves.
        /// </summary>
        private void AllowPreviewAnimation(object sender, EventArgs e)
        {
            _allowPreviewAnimation = true;
        }

        /// <summary>
        /// Only PictureView senders are handled. A hit test at the pointer finds the visual under
        /// it. If it is an Image, the preview copies its source and the name from its
        /// AdditionalPictureInfo tag, and the wait timer starts. Any other hit changes nothing, so
        /// the next move tries again.
        /// </summary>
        private void PrepareToShowProductPreview(object sender, MouseEventArgs e)
        {
            if (!(sender is PictureView))
                return;

            var result = VisualTreeHelper.HitTest((PictureView)sender, e.GetPosition((PictureView)sender));
            if (result.VisualHit is Image)
            {
                productPreviewGrid.Visibility = Visibility.Visible;
                Image image = (Image)result.VisualHit;
                PreviewImage.Source = image.Source;

                AdditionalPictureInfo additionalInfo = (AdditionalPictureInfo)image.Tag;
                PreviewText.Text = additionalInfo.Name;
                _mouseWaitTimer.Start();
                _isPreviewVisible = true;
            }
        }

        /// <summary>
        /// Stops a pending fade-in and hides the grid; the next move over an image prepares the
        /// preview again.
        /// </summary>
        private void HideProductPreview(object sender, MouseEventArgs e)
        {
            _mouseWaitTimer.Stop();
            _isPreviewVisible = false;
            productPreviewGrid.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Wait-timer tick that fades the preview in over 300 ms. Stopping the timer makes this a
        /// single tick per hover.
        /// </summary>
        private void ShowProductPreview(object sender, EventArgs e)
        {
            productPreviewGrid.Visibility = Visibility.Visible;
            productPreviewGrid.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, new Duration(new TimeSpan(0, 0, 0, 0, 300))));
            _mouseWaitTimer.Stop();
        }

        /// <summary>
        /// The image tag carries the family name. Filtering with showSubFamilyView set to true
        /// switches to the sub-family view, and then the overview is hidden and the sub-family
        /// picture view shown.
        /// </summary>
        private void ClickOnFamilyImage(object sender, MouseButtonEventArgs e)
        {
            Image image = (Image)sender;
            FilterProductsByFamily(((AdditionalPictureInfo)image.Tag).Name, true);
            PictureViewFamilyOverview.Hide();
            PictureViewFamilyItems.Show();
        }

        /// <summary>
        /// The sub-family filter already switches to the product view, and then the picture views
        /// are hidden and shown through their own methods.
        /// </summary>
        private void ClickOnSubFamilyImage(object sender, MouseButtonEventArgs e)
        {
            Image image = (Image)sender;
            FilterProductsBySubFamily(((AdditionalPictureInfo)image.Tag).Name);
            PictureViewFamilyItems.Hide();
            ProductView.Show();
        }

        /// <summary>
        /// Overload used by the search list; it filters without switching the view.
        /// </summary>
        private void FilterProductsByFamily(string name)
        {
            FilterProductsByFamily(name, false);
        }

        /// <summary>
        /// Resets the sub-family filter first, so a new family choice always drops an earlier
        /// sub-family choice. The family is looked up by name: with duplicate names the last match
        /// wins, and with no match the id stays 0, which must then exist as a key or the indexer
        /// throws.
        /// </summary>
        private void FilterProductsByFamily(string name, bool showSubFamilyView)
        {
            _subFamilyItemsFiltered = new Dictionary<int, GroupItem>(_subFamilyItems);

            if (String.IsNullOrEmpty(name))
            {
                _familyItemsFiltered = new Dictionary<int, GroupItem>(_familyItems);
            }
            else
            {
                int familyItem = 0;
                foreach (KeyValuePair<int, GroupItem> categoryFamilyItem in _familyItems)
                {
                    if (categoryFamilyItem.Value.Name == name)
                        familyItem = categoryFamilyItem.Key;
                }
                _familyItemsFiltered = new Dictionary<int, GroupItem>();
                _familyItemsFiltered.Add(familyItem, _familyItems[familyItem]);
            }

            FillUi();
            // Set after FillUi, because FillUi rebuilds the list items but does not touch the
            // labels showing the selected values.
            SearchContainer.TextBlockSelectedProductFamily.Text = name;
            if (showSubFamilyView)
                ShowSubFamilies(null, null);
        }

        /// <summary>
        /// Closes any open drop-down list first, then picks the search mode by which search panel
        /// is visible.
        /// </summary>
        private void FilterProducts(bool reset = false)
        {
            SearchContainer.HideOpenListBox();
            if (SearchContainer.Visibility == Visibility.Visible)
                FilterProductsUsingPanoramicSearch(reset);
            else
                FilterProductsUsingQuickSearch(reset);
        }

        /// <summary>
        /// Keeps the products in items that match one lowercase word in any field. Group fields
        /// match when the group's name contains the word. Power, flux and beam angle match as text
        /// with commas turned into dots. Article number, name and description match by substring.
        /// An empty word is contained in every name, so it keeps every product, and reset keeps all
        /// products regardless.
        /// </summary>
        private Dictionary<int, ArticleItem> FilterProductsUsingQuickSearch(Dictionary<int, ArticleItem> items, string filter, bool reset)
        {
            Dictionary<int, ArticleItem> filteredProducts = new Dictionary<int, ArticleItem>();
            // _articleNumberFilter is refreshed here too, from the panoramic search's text box.
            _articleNumberFilter = SearchContainer.TextBoxArticleNumber.Text;
            List<int> familyItems = _familyItems.Where(familyItem => familyItem.Value.Name.ToLower().Contains(filter.ToLower())).Select(familyItem => familyItem.Key).ToList();
            List<int> subFamilyItems = _subFamilyItems.Where(subFamilyItem => subFamilyItem.Value.Name.ToLower().Contains(filter.ToLower())).Select(subFamilyItem => subFamilyItem.Key).ToList();
            List<int> mountingTypeItems = _mountingTypes.Where(mountingTypes => mountingTypes.Value.Name.ToLower().Contains(filter.ToLower())).Select(mountingTypes => mountingTypes.Key).ToList();
            List<int> lightDistributionItems = _lightDistributions.Where(lightDistribution => lightDistribution.Value.Name.ToLower().Contains(filter.ToLower())).Select(lightDistribution => lightDistribution.Key).ToList();
            List<int> lampTypeItems = _lampTypes.Where(lampTypes => lampTypes.Value.Name.ToLower().Contains(filter.ToLower())).Select(lampTypes => lampTypes.Key).ToList();
            // Power values are compared as text. Example: the word "35,5" becomes "35.5" and
            // matches a power whose ToString is either "35,5" or "35.5".
            List<double> lampPowerItems = _lampWattages.Where(lampPower => lampPower.ToString().Replace(",", ".").ToLower().Contains(filter.Replace(",", ".").ToLower())).ToList();
            List<string> lightFluxItems = _luminousFluxes.Where(luminousFlux => luminousFlux.Replace(",", ".").ToLower().Contains(filter.Replace(",", ".").ToLower())).Select(luminousFlux => luminousFlux.Replace(",", ".").ToLower()).ToList();
            List<string> beamAngleItems = _beamAngles.Where(beamAngle => beamAngle.Replace(",", ".").ToLower().Contains(filter.Replace(",", ".").ToLower())).Select(beamAngle => beamAngle.Replace(",", ".").ToLower()).ToList();

            foreach (KeyValuePair<int, ArticleItem> product in items)
            {
                bool valueFound = false;
                if (familyItems.Contains(product.Value.Family)) valueFound = true;
                if (subFamilyItems.Contains(product.Value.SubFamily)) valueFound = true;
                if (mountingTypeItems.Contains(product.Value.MountingType)) valueFound = true;
                if (lightDistributionItems.Contains(product.Value.LightDistribution)) valueFound = true;
                if (lampTypeItems.Contains(product.Value.LampType)) valueFound = true;
                if (lampPowerItems.Contains(product.Value.Power)) valueFound = true;
                if (lightFluxItems.Contains(product.Value.LuminousFlux.ToString().Replace(",", ".").ToLower())) valueFound = true;
                if (product.Value.BeamAngle != null && beamAngleItems.Contains(product.Value.BeamAngle.Replace(",", ".").ToLower())) valueFound = true;
                // These three tests compare the lowercased field with the word as passed, which
                // the caller has already lowercased.
                if (product.Value.ArticleNumber.ToLower().Contains(filter)) valueFound = true;
                if (product.Value.Name.ToLower().Contains(filter)) valueFound = true;
                if (product.Value.Description.ToLower().Contains(filter)) valueFound = true;
                if (valueFound || reset)
                    filteredProducts.Add(product.Key, product.Value);
            }

            return filteredProducts;
        }

        /// <summary>
        /// Splits the quick-search text on single spaces and applies the word filter once per word,
        /// each time to the previous result, so all words must match. Example: "led 35" first keeps
        /// products containing led anywhere, then keeps those containing 35. Two spaces in a row
        /// produce an empty word, which keeps everything.
        /// </summary>
        private void FilterProductsUsingQuickSearch(bool reset)
        {
            Dictionary<int, ArticleItem> filteredProducts = new Dictionary<int, ArticleItem>(_products);
            filteredProducts = QuickSearchContainer.Filter.Text.Split(' ').Aggregate(filteredProducts, (current, filter) => FilterProductsUsingQuickSearch(current, filter.ToLower(), reset));
            _filteredProducts = new Dictionary<int, ArticleItem>(filteredProducts);
            // When the current datasheet's product is not in the result, the first result is
            // loaded and the datasheet view is shown. An empty result leaves the datasheet as it
            // is.
            if (_filteredProducts.Count == 0 || (ProductDatasheet.DataSheet != null && _filteredProducts.ContainsKey(ProductDatasheet.DataSheet.ArticleNodeId))) return;
            ProductDatasheet.DataSheet = _dbHandler.GetDataSheet(_searchTable, _filteredProducts.First().Key);
            ShowDataSheet(null, null);
        }

        /// <summary>
        /// For each product, counts the active criteria and how many of them it meets; the product
        /// is kept only when both counts are equal, or when reset is set. A criterion is active
        /// when its filtered set is smaller than its full set, or, for the article number, when the
        /// text is non-empty. Example: with a family and a lamp type picked, a product matching
        /// only the family scores 1 of 2 and is dropped.
        /// </summary>
        private void FilterProductsUsingPanoramicSearch(bool reset)
        {
            Dictionary<int, ArticleItem> filteredProducts = new Dictionary<int, ArticleItem>();
            _articleNumberFilter = SearchContainer.TextBoxArticleNumber.Text;
            foreach (KeyValuePair<int, ArticleItem> item in _products)
            {
                int selectedItems = 0;
                int matchedItems = 0;
                // When a full set has a single entry, picking that entry does not make the
                // filtered set smaller, so that criterion stays inactive.
                if (_cataloguesFiltered.Count < _catalogues.Count)
                {
                    selectedItems += 1;
                    if (_cataloguesFiltered.ContainsKey(item.Value.Catalogue))
                        matchedItems += 1;
                }
                if (_familyItemsFiltered.Count < _familyItems.Count)
                {
                    selectedItems += 1;
                    if (_familyItemsFiltered.ContainsKey(item.Value.Family))
                        matchedItems += 1;
                }
                if (!String.IsNullOrEmpty(_articleNumberFilter))
                {
                    selectedItems += 1;
                    // The article number match is a case-insensitive substring test.
                    if (item.Value.ArticleNumber.ToLower().Contains(_articleNumberFilter.ToLower()))
                        matchedItems += 1;
                }
                if (_subFamilyItemsFiltered.Count < _subFamilyItems.Count)
                {
                    selectedItems += 1;
                    if (_subFamilyItemsFiltered.ContainsKey(item.Value.SubFamily))
                        matchedItems += 1;
                }
                if (_mountingLocationsFiltered.Count < _mountingLocations.Count)
                {
                    selectedItems += 1;
                    if (_mountingLocationsFiltered.ContainsKey(item.Value.MountingLocation))
                        matchedItems += 1;
                }
                if (_mountingTypesFiltered.Count < _mountingTypes.Count)
                {
                    selectedItems += 1;
                    if (_mountingTypesFiltered.ContainsKey(item.Value.MountingType))
                        matchedItems += 1;
                }
                if (_lightDistributionsFiltered.Count < _lightDistributions.Count)
                {
                    selectedItems += 1;
                    if (_lightDistributionsFiltered.ContainsKey(item.Value.LightDistribution))
                        matchedItems += 1;
                }
                if (_lampTypesFiltered.Count < _lampTypes.Count)
                {
                    selectedItems += 1;
                    if (_lampTypesFiltered.ContainsKey(item.Value.LampType))
                        matchedItems += 1;
                }
                if (_dimensionsFiltered.Count < _dimensions.Count)
                {
                    selectedItems += 1;
                    bool itemFound = false;
                    // Dimensions match only when all three coordinates are exactly equal.
                    foreach (Vector3 dimension in _dimensionsFiltered)
                    {
                        if (item.Value.Dimension.X == dimension.X && item.Value.Dimension.Y == dimension.Y && item.Value.Dimension.Z == dimension.Z)
                            itemFound = true;
                    }
                    if (itemFound)
                        matchedItems += 1;
                }
                if (_coloursFiltered.Count < _colours.Count)
                {
                    selectedItems += 1;
                    if (_coloursFiltered.ContainsKey(item.Value.Colour))
                        matchedItems += 1;
                }
                if (_typologyIndicesFiltered.Count < _typologyIndices.Count)
                {
                    selectedItems += 1;
                    if (_typologyIndicesFiltered.ContainsKey(item.Value.TypologyIndex))
                        matchedItems += 1;
                }
                if (_lampWattagesFiltered.Count < _lampWattages.Count)
                {
                    selectedItems += 1;
                    bool itemFound = false;
                    foreach (double power in _lampWattagesFiltered)
                    {
                        if (item.Value.Power == power)
                            itemFound = true;
                    }
                    if (itemFound)
                        matchedItems += 1;
                }
                if (_luminousFluxesFiltered.Count < _luminousFluxes.Count)
                {
                    selectedItems += 1;
                    bool itemFound = false;
                    foreach (string flux in _luminousFluxesFiltered)
                    {
                        // Each filtered flux string is parsed with the invariant culture, once per
                        // product, so stored flux texts must use a dot as the decimal separator.
                        if (item.Value.LuminousFlux == double.Parse(flux, CultureInfo.InvariantCulture))
                            itemFound = true;
                    }
                    if (itemFound)
                        matchedItems += 1;
                }
                if (_beamAnglesFiltered.Count < _beamAngles.Count)
                {
                    selectedItems += 1;
                    bool itemFound = false;
                    foreach (string beamAngle in _beamAnglesFiltered)
                    {
                        // Beam angles match by exact string equality.
                        if (item.Value.BeamAngle == beamAngle)
                            itemFound = true;
                    }
                    if (itemFound)
                        matchedItems += 1;
                }
                if (selectedItems == matchedItems || reset)
                {
                    filteredProducts.Add(item.Key, item.Value);
                }
            }

            // Replaces the shared filtered product set, which FillUi reads right after.
            _filteredProducts = new Dictionary<int, ArticleItem>(filteredProducts);
        }

        /// <summary>
        /// Selects one mounting location by name, or clears the criterion when the name is empty.
        /// Clearing also resets the sub-family filter through FilterProductsBySubFamily, which runs
        /// FillUi and shows the product view. FillUi then runs again here, and in both cases the
        /// view ends on the sub-families.
        /// </summary>
        private void FilterProductsByMountingLocation(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _mountingLocationsFiltered = new Dictionary<int, GroupItem>(_mountingLocations);
                FilterProductsBySubFamily("");
            }
            else
            {
                int mountinglocation = 0;
                foreach (KeyValuePair<int, GroupItem> categoryMountingLocation in _mountingLocations)
                {
                    if (categoryMountingLocation.Value.Name == name)
                        mountinglocation = categoryMountingLocation.Key;
                }
                _mountingLocationsFiltered = new Dictionary<int, GroupItem>();
                _mountingLocationsFiltered.Add(mountinglocation, _mountingLocations[mountinglocation]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedMountingLocation.Text = name;
            ShowSubFamilies(null, null);
        }

        private void FilterProductsByMountingType(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _mountingTypesFiltered = new Dictionary<int, GroupItem>(_mountingTypes);
                FilterProductsBySubFamily("");
            }
            else
            {
                int mountingType = 0;
                foreach (KeyValuePair<int, GroupItem> categoryMountingType in _mountingTypes)
                {
                    if (categoryMountingType.Value.Name == name)
                        mountingType = categoryMountingType.Key;
                }
                _mountingTypesFiltered = new Dictionary<int, GroupItem>();
                _mountingTypesFiltered.Add(mountingType, _mountingTypes[mountingType]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedMountingType.Text = name;
            ShowSubFamilies(null, null);
        }

        /// <summary>
        /// Takes an already rounded dimension; null clears the criterion, including the sub-family
        /// reset. Otherwise every stored dimension equal in X, Y and Z is kept. If none is equal,
        /// the filtered list stays empty while the full one is not, so the criterion is active and
        /// no product matches.
        /// </summary>
        private void FilterProductsByDimension(Vector3 dimension)
        {
            _dimensionsFiltered = new List<Vector3>();
            if (dimension == null)
            {
                _dimensionsFiltered = new List<Vector3>(_dimensions);
                FilterProductsBySubFamily("");
            }
            else
            {
                foreach (Vector3 item in _dimensions)
                {
                    if (item.X == dimension.X && item.Y == dimension.Y && item.Z == dimension.Z)
                        _dimensionsFiltered.Add(item);
                }
            }

            FillUi();
            // The label is set only for a selection; clearing leaves the previous text.
            if (dimension != null)
                SearchContainer.TextBlockSelectedDimension.Text = dimension.X + " x " + dimension.Y + " x " + dimension.Z;
        }

        /// <summary>
        /// Uses the same name lookup as the other group filters. The view does not change, except
        /// through the sub-family reset when the criterion is cleared.
        /// </summary>
        private void FilterProductsByLightDistribution(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _lightDistributionsFiltered = new Dictionary<int, GroupItem>(_lightDistributions);
                FilterProductsBySubFamily("");
            }
            else
            {
                int distribution = 0;
                foreach (KeyValuePair<int, GroupItem> categoryLightDistribution in _lightDistributions)
                {
                    if (categoryLightDistribution.Value.Name == name)
                        distribution = categoryLightDistribution.Key;
                }
                _lightDistributionsFiltered = new Dictionary<int, GroupItem>();
                _lightDistributionsFiltered.Add(distribution, _lightDistributions[distribution]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedLightDistribution.Text = name;
        }

        private void FilterProductsByLampType(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _lampTypesFiltered = new Dictionary<int, GroupItem>(_lampTypes);
                FilterProductsBySubFamily("");
            }
            else
            {
                int lamptype = 0;
                foreach (KeyValuePair<int, GroupItem> categoryLampType in _lampTypes)
                {
                    if (categoryLampType.Value.Name == name)
                        lamptype = categoryLampType.Key;
                }
                _lampTypesFiltered = new Dictionary<int, GroupItem>();
                _lampTypesFiltered.Add(lamptype, _lampTypes[lamptype]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedLampType.Text = name;
        }

        /// <summary>
        /// The filtered list is emptied first, and clearing then replaces it with a copy of all
        /// wattages. A picked text has its commas turned into dots and is parsed with the invariant
        /// culture (for example "35,5" becomes 35.5), then kept once if that value is in the list.
        /// </summary>
        private void FilterProductsByLampWattage(string name)
        {
            _lampWattagesFiltered.Clear();
            if (String.IsNullOrEmpty(name))
            {
                _lampWattagesFiltered = new List<double>(_lampWattages);
                FilterProductsBySubFamily("");
            }
            else
            {
                double power = double.Parse(name.Replace(",", "."), CultureInfo.InvariantCulture);
                foreach (double item in _lampWattages)
                {
                    if (item == power && !_lampWattagesFiltered.Contains(power))
                        _lampWattagesFiltered.Add(power);
                }
            }

            FillUi();
            SearchContainer.TextBlockSelectedLampWattage.Text = name;
        }

        /// <summary>
        /// A beam angle selection keeps the matching stored text once. A name that is not among the
        /// stored angles leaves the filtered list empty, so no product passes.
        /// </summary>
        private void FilterProductsByBeamAngle(string name)
        {
            _beamAnglesFiltered.Clear();
            if (String.IsNullOrEmpty(name))
            {
                _beamAnglesFiltered = new List<string>(_beamAngles);
                FilterProductsBySubFamily("");
            }
            else
            {
                foreach (string item in _beamAngles)
                {
                    if (item == name && !_beamAnglesFiltered.Contains(name))
                        _beamAnglesFiltered.Add(name);
                }
            }

            FillUi();
            SearchContainer.TextBlockSelectedBeamAngle.Text = name;
        }

        /// <summary>
        /// A flux selection is kept as text and compared by string equality with the stored values;
        /// the panoramic filter parses it afterwards.
        /// </summary>
        private void FilterProductsByLuminousFlux(string name)
        {
            _luminousFluxesFiltered.Clear();
            if (String.IsNullOrEmpty(name))
            {
                _luminousFluxesFiltered = new List<string>(_luminousFluxes);
                FilterProductsBySubFamily("");
            }
            else
            {

                foreach (string item in _luminousFluxes)
                {
                    if (item == name && !_luminousFluxesFiltered.Contains(name))
                        _luminousFluxesFiltered.Add(name);
                }
            }

            FillUi();
            SearchContainer.TextBlockSelectedLuminousFlux.Text = name;
        }

        /// <summary>
        /// Works like the other group filters, but switches to the sub-family view afterwards.
        /// </summary>
        private void FilterProductsByTypologyIndex(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _typologyIndicesFiltered = new Dictionary<int, GroupItem>(_typologyIndices);
                FilterProductsBySubFamily("");
            }
            else
            {
                int typology = 0;
                foreach (KeyValuePair<int, GroupItem> categoryTypologyIndex in _typologyIndices)
                {
                    if (categoryTypologyIndex.Value.Name == name)
                        typology = categoryTypologyIndex.Key;
                }
                _typologyIndicesFiltered = new Dictionary<int, GroupItem>();
                _typologyIndicesFiltered.Add(typology, _typologyIndices[typology]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedTypologyIndex.Text = name;
            ShowSubFamilies(null, null);
        }

        /// <summary>
        /// Selects a colour by name, or clears it when the name is empty; the view does not change.
        /// </summary>
        private void FilterProductsByColor(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _coloursFiltered = new Dictionary<int, GroupItem>(_colours);
                FilterProductsBySubFamily("");
            }
            else
            {
                int colour = 0;
                foreach (KeyValuePair<int, GroupItem> categoryColour in _colours)
                {
                    if (categoryColour.Value.Name == name)
                        colour = categoryColour.Key;
                }
                _coloursFiltered = new Dictionary<int, GroupItem>();
                _coloursFiltered.Add(colour, _colours[colour]);
            }

            FillUi();
            SearchContainer.TextBlockSelectedColour.Text = name;
        }

        /// <summary>
        /// Selects one sub-family by name or clears it, then refreshes and always shows the product
        /// view. The other filter methods call it with an empty name to clear the sub-family when
        /// their own criterion is cleared.
        /// </summary>
        private void FilterProductsBySubFamily(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                _subFamilyItemsFiltered = new Dictionary<int, GroupItem>(_subFamilyItems);
            }
            else
            {
                int subFamilyItem = 0;
                foreach (KeyValuePair<int, GroupItem> categorySubFamilyItem in _subFamilyItems)
                {
                    if (categorySubFamilyItem.Value.Name == name)
                        subFamilyItem = categorySubFamilyItem.Key;
                }
                _subFamilyItemsFiltered = new Dictionary<int, GroupItem>();
                _subFamilyItemsFiltered.Add(subFamilyItem, _subFamilyItems[subFamilyItem]);
            }

            FillUi();
            ShowProducts(null, null);
        }

        /// <summary>
        /// Turns a GDI+ Bitmap into a WPF BitmapSource of the same pixel width and height; the
        /// caller still owns the Bitmap.
        /// </summary>
        public static BitmapSource ConvertToBitmapSource(Bitmap gdiPlusBitmap)
        {
            var width = gdiPlusBitmap.Width;
            var height = gdiPlusBitmap.Height;
            // The bitmap is copied into a WPF source at its own pixel size; the GDI handle is
            // deleted once the copy is made.
            IntPtr hBitmap = gdiPlusBitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(width, height));
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// GetHbitmap allocates a GDI object that the garbage collector does not track, so each one
        /// is freed through this gdi32 call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Shows only the family overview. Each of the four breadcrumb TextBlocks gets the Tag gray
        /// or activeview, with exactly one marked active; here it is the family header.
        /// </summary>
        private void ShowFamilies(object sender, MouseButtonEventArgs e)
        {
            PictureViewFamilyItems.Visibility = Visibility.Hidden;
            ProductView.Visibility = Visibility.Hidden;
            ProductDatasheet.Visibility = Visibility.Hidden;

            TextBlockSubFamilyView.Tag = "gray";
            TextBlockProductView.Tag = "gray";
            TextBlockDataSheet.Tag = "gray";
            TextBlockFamilyView.Tag = "activeview";

            PictureViewFamilyOverview.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same pattern, for the sub-family view.
        /// </summary>
        private void ShowSubFamilies(object sender, MouseButtonEventArgs e)
        {
            PictureViewFamilyOverview.Visibility = Visibility.Hidden;
            ProductView.Visibility = Visibility.Hidden;
            ProductDatasheet.Visibility = Visibility.Hidden;

            TextBlockFamilyView.Tag = "gray";
            TextBlockProductView.Tag = "gray";
            TextBlockDataSheet.Tag = "gray";
            TextBlockSubFamilyView.Tag = "activeview";

            PictureViewFamilyItems.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same pattern, for the product list.
        /// </summary>
        private void ShowProducts(object sender, MouseButtonEventArgs e)
        {
            PictureViewFamilyOverview.Visibility = Visibility.Hidden;
            PictureViewFamilyItems.Visibility = Visibility.Hidden;
            ProductDatasheet.Visibility = Visibility.Hidden;

            TextBlockFamilyView.Tag = "gray";
            TextBlockSubFamilyView.Tag = "gray";
            TextBlockDataSheet.Tag = "gray";
            TextBlockProductView.Tag = "activeview";

            ProductView.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Same pattern, for the datasheet.
        /// </summary>
        private void ShowDataSheet(object sender, MouseButtonEventArgs e)
        {
            PictureViewFamilyOverview.Visibility = Visibility.Hidden;
            PictureViewFamilyItems.Visibility = Visibility.Hidden;
            ProductView.Visibility = Visibility.Hidden;

            TextBlockFamilyView.Tag = "gray";
            TextBlockSubFamilyView.Tag = "gray";
            TextBlockProductView.Tag = "gray";
            TextBlockDataSheet.Tag = "activeview";

            ProductDatasheet.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Dispatches on the sender's type: a ListBox pick filters at once, and a TextBox change
        /// goes through the debounce timer. Other senders are ignored.
        /// </summary>
        private void SearchCriteriaChanged(object sender, EventArgs e)
        {
            if (sender is ListBox)
            {
                ChangeSearchCriteria(sender);
            }
            else if (sender is TextBox)
            {
                PrepareArticleFilter();
            }
        }

        /// <summary>
        /// Stopping and starting the timer restarts its interval, so the filter waits for a pause
        /// in typing. Example: keystrokes at 0, 300 and 600 ms make the filter run at 1400 ms. The
        /// null check covers calls made before the constructor creates the timer.
        /// </summary>
        private void PrepareArticleFilter()
        {
            if (_filterArticleNumberTimer == null) return;

            _filterArticleNumberTimer.Stop();
            _filterArticleNumberTimer.Start();
        }

        /// <summary>
        /// Stops the timer so it runs once per pause, then refilters; the filter methods re-read
        /// the text boxes.
        /// </summary>
        private void UseArticleNumberFilter(object sender, EventArgs e)
        {
            _filterArticleNumberTimer.Stop();
            FillUi();
        }

        /// <summary>
        /// Reads the picked value, treating index 0 (the remove-selection entry) as an empty string
        /// that clears the criterion, and routes it to the filter method for the list's name.
        /// </summary>
        private void ChangeSearchCriteria(object sender)
        {
            ListBox listBox = (ListBox)sender;
            string selectedItem = string.Empty;
            if (listBox.SelectedIndex > 0)
                selectedItem = listBox.SelectedValue.ToString();

            switch (listBox.Name)
            {
                case "ListViewTypology":
                    FilterProductsByTypologyIndex(selectedItem);
                    break;
                case "ListViewFamily":
                    FilterProductsByFamily(selectedItem);
                    break;
                case "ListViewMountingLocation":
                    FilterProductsByMountingLocation(selectedItem);
                    break;
                case "ListViewMountingType":
                    FilterProductsByMountingType(selectedItem);
                    break;
                case "ListViewLightDistribution":
                    FilterProductsByLightDistribution(selectedItem);
                    break;
                case "ListViewLampType":
                    FilterProductsByLampType(selectedItem);
                    break;
                case "ListViewLampWattage":
                    FilterProductsByLampWattage(selectedItem);
                    break;
                case "ListViewLuminousFlux":
                    FilterProductsByLuminousFlux(selectedItem);
                    break;
                case "ListViewBeamAngle":
                    FilterProductsByBeamAngle(selectedItem);
                    break;
                case "ListViewDimension":
                    if (!String.IsNullOrEmpty(selectedItem))
                    {
                        // The shown text is X x Y x Z as built by FillUi, so splitting on 'x'
                        // gives three parts; for example, "120 x 40 x 30" yields 120, 40 and 30.
                        // Each part is parsed as a float in the current culture and rounded to
                        // three decimals. This turns 0.1, which widens from float to
                        // 0.100000001490116, back into 0.1.
                        string[] splitDimension = selectedItem.Split('x');
                        Vector3 dimensions = new Vector3();
                        dimensions.X = Math.Round(float.Parse(splitDimension[0].Trim()), 3);
                        dimensions.Y = Math.Round(float.Parse(splitDimension[1].Trim()), 3);
                        dimensions.Z = Math.Round(float.Parse(splitDimension[2].Trim()), 3);
                        FilterProductsByDimension(dimensions);
                    }
                    else
                    {
                        FilterProductsByDimension(null);
                    }
                    break;
                case "ListViewColour":
                    FilterProductsByColor(selectedItem);
                    break;
            }
        }

        /// <summary>
        /// Switches the tab. Id 2 starts the external updater and returns, leaving the current view
        /// and tab colours as they are. For any other id, every view is hidden and every tab
        /// painted dark, then the chosen view is shown and its tab highlighted. Ids other than 1
        /// and 3 show the panoramic search.
        /// </summary>
        private void ChangeView(int activeView)
        {
            if (activeView == 2)
            {
                StartUpdater();
                return;
            }

            CatalogueFilter.Visibility = Visibility.Hidden;
            PictureViewFamilyOverview.Visibility = Visibility.Hidden;
            PictureViewFamilyItems.Visibility = Visibility.Hidden;
            ProductView.Visibility = Visibility.Hidden;
            ProductDatasheet.Visibility = Visibility.Hidden;
            ManufacturerView.Visibility = Visibility.Hidden;
            StackHierarchy.Visibility = Visibility.Hidden;
            SearchContainer.Visibility = Visibility.Hidden;
            QuickSearchContainer.Visibility = Visibility.Hidden;

            CanPanoramicSearchBackground.Color = Color.FromRgb(40, 40, 40);
            CanQuickSearchBackground.Color = Color.FromRgb(40, 40, 40);
            CanUpdateBackground.Color = Color.FromRgb(40, 40, 40);
            CanManufacturerBackground.Color = Color.FromRgb(40, 40, 40);
            TextBlockPanoramicSearch.Foreground = Brushes.White;
            TextBlockQuickSearch.Foreground = Brushes.White;
            TextBlockUpdate.Foreground = Brushes.White;
            TextBlockManufacturer.Foreground = Brushes.White;

            switch (activeView)
            {
                case 1: //Quicksearch
                    ProductDatasheet.Visibility = Visibility.Visible;
                    QuickSearchContainer.Visibility = Visibility.Visible;

                    CanQuickSearchBackground.Color = Color.FromRgb(215, 215, 215);
                    TextBlockQuickSearch.Foreground = Brushes.Black;

                    break;
                case 2: //Update
                    CanUpdateBackground.Color = Color.FromRgb(215, 215, 215);
                    TextBlockUpdate.Foreground = Brushes.Black;
                    break;
                case 3: //Imprint
                    ManufacturerView.Visibility = Visibility.Visible;

                    CanManufacturerBackground.Color = Color.FromRgb(215, 215, 215);
                    TextBlockManufacturer.Foreground = Brushes.Black;
                    break;
                default: //Panoramic search
                    CatalogueFilter.Visibility = Visibility.Visible;
                    PictureViewFamilyOverview.Visibility = Visibility.Visible;
                    SearchContainer.Visibility = Visibility.Visible;
                    StackHierarchy.Visibility = Visibility.Visible;

                    CanPanoramicSearchBackground.Color = Color.FromRgb(215, 215, 215);
                    TextBlockPanoramicSearch.Foreground = Brushes.Black;
                    ShowFamilies(null, null);
                    break;
            }
        }

        /// <summary>
        /// Builds one quoted argument per value and starts the updater from the Updater folder next
        /// to the entry assembly. If starting it fails, the exception is swallowed and nothing is
        /// shown.
        /// </summary>
        private void StartUpdater()
        {
            StringBuilder args = new StringBuilder();
            args.AppendFormat("\"{0}\" ", Assembly.GetEntryAssembly().Location);
            // Both language ids go into one quoted argument, database id first, separated by a
            // space. Example: database 1031 and GUI 2057 give "1031 2057".
            args.AppendFormat("\"{0} {1}\" ", _languageDb, _languageGui);
            args.AppendFormat("\"{0}\" ", _dbPath);
            args.AppendFormat("\"{0}\" ", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"DIALux PlugIns\{0}\Updates", Properties.Resources.ManufName)));
            args.AppendFormat("\"http://updates.example/{0}/CatalogueUpdateInformation.bin\" ", Properties.Resources.ManufName);
            args.AppendFormat("\"http://updates.example/{0}/CatalogueDatabaseUpdateIndex.bin\" ", Properties.Resources.ManufName);
            args.Append("\"\" ");
            args.Append("\"3\" ");   //dialuxCatalogueInformationId
            args.Append("\"0\" ");   //luminaireInformationId
            args.Append("\"1\" ");   //install missing updates
            args.Append("\"1\" ");   //install all databases
            args.AppendFormat("\"{0}\" ", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format(@"DIALux PlugIns\{0}\Logs\UpdateErrors.log", Properties.Resources.ManufName)));
            args.Append("\"1\" ");
            args.Append("\"4000\"");

            FileInfo fi = new FileInfo(Assembly.GetEntryAssembly().Location);
            try
            {
                Process.Start(Path.Combine(fi.Directory.FullName, @"Updater\CatalogueUpdater.exe"), args.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Maps the clicked tab canvas, by name, to a view id. The two search tabs reset the search
        /// first, so each mode starts unfiltered.
        /// </summary>
        private void ChangeView(object sender, MouseButtonEventArgs e)
        {
            switch (((Canvas)sender).Name)
            {
                case "CanPanoramicSearch":
                    ResetSearch(null, null);
                    ChangeView(0);
                    break;
                case "CanQuickSearch":
                    ResetSearch(null, null);
                    ChangeView(1);
                    break;
                case "CanUpdate":
                    ChangeView(2);
                    break;
                case "CanManufacturer":
                    ChangeView(3);
                    break;
            }
        }

        /// <summary>
        /// Restores every filtered set to a full copy, clears the search texts and selected-value
        /// labels, and un-highlights the catalogue entries. It then rebuilds with reset set, so
        /// every product is listed, and returns to the family overview.
        /// </summary>
        private void ResetSearch(object sender, EventArgs e)
        {
            foreach (TextBlock categoryView in FindVisualChildren<TextBlock>(CatalogueFilter).ToList())
            {
                categoryView.FontWeight = FontWeights.Light;
                categoryView.Foreground = Brushes.LightGray;
            }

            _familyItemsFiltered = new Dictionary<int, GroupItem>(_familyItems);
            _subFamilyItemsFiltered = new Dictionary<int, GroupItem>(_subFamilyItems);
            _mountingLocationsFiltered = new Dictionary<int, GroupItem>(_mountingLocations);
            _mountingTypesFiltered = new Dictionary<int, GroupItem>(_mountingTypes);
            _lightDistributionsFiltered = new Dictionary<int, GroupItem>(_lightDistributions);
            _lampTypesFiltered = new Dictionary<int, GroupItem>(_lampTypes);
            _typologyIndicesFiltered = new Dictionary<int, GroupItem>(_typologyIndices);
            _coloursFiltered = new Dictionary<int, GroupItem>(_colours);
            _cataloguesFiltered = new Dictionary<int, GroupItem>(_catalogues);
            _dimensionsFiltered = new List<Vector3>(_dimensions);
            _lampWattagesFiltered = new List<double>(_lampWattages);
            _luminousFluxesFiltered = new List<string>(_luminousFluxes);
            _beamAnglesFiltered = new List<string>(_beamAngles);
            QuickSearchContainer.Filter.Text = String.Empty;
            SearchContainer.TextBoxArticleNumber.Text = String.Empty;
            SearchContainer.TextBlockSelectedTypologyIndex.Text = String.Empty;
            SearchContainer.TextBlockSelectedProductFamily.Text = String.Empty;
            SearchContainer.TextBlockSelectedMountingLocation.Text = String.Empty;
            SearchContainer.TextBlockSelectedMountingType.Text = String.Empty;
            SearchContainer.TextBlockSelectedLightDistribution.Text = String.Empty;
            SearchContainer.TextBlockSelectedLampType.Text = String.Empty;
            SearchContainer.TextBlockSelectedLampWattage.Text = String.Empty;
            SearchContainer.TextBlockSelectedBeamAngle.Text = String.Empty;
            SearchContainer.TextBlockSelectedLuminousFlux.Text = String.Empty;
            SearchContainer.TextBlockSelectedColour.Text = String.Empty;
            SearchContainer.TextBlockSelectedDimension.Text = String.Empty;

            // reset lets every product through, regardless of the texts just cleared.
            FillUi(true);
            ShowFamilies(null, null);
        }

        /// <summary>
        /// Clicking the catalogue that is already selected clears the search, leaving all
        /// catalogues active. Clicking another known catalogue clears the search, highlights it and
        /// narrows to it. Example: with no catalogue chosen, the filter holds all ids, so the first
        /// branch fails on the count test and the second selects the clicked catalogue.
        /// </summary>
        private void ChangeCatalogue(object sender, MouseButtonEventArgs e)
        {
            foreach (TextBlock categoryView in FindVisualChildren<TextBlock>(CatalogueFilter).ToList())
            {
                categoryView.FontWeight = FontWeights.Light;
                categoryView.Foreground = Brushes.LightGray;
            }

            if (e.OriginalSource is TextBlock)
            {
                TextBlock catalogueTextBlock = (TextBlock)e.OriginalSource;
                // The TextBlock's Tag must hold a boxed int catalogue id, or the cast throws.
                if (_cataloguesFiltered.ContainsKey((int)catalogueTextBlock.Tag) && _cataloguesFiltered.Count < _catalogues.Count)
                {
                    ResetSearch(null, null);
                    // Shares the full dictionary instance; its count equals the full count, so the
                    // catalogue criterion is inactive.
                    _cataloguesFiltered = _catalogues;
                }
                else if (_catalogues.ContainsKey((int)catalogueTextBlock.Tag))
                {
                    ResetSearch(null, null);
                    catalogueTextBlock.FontWeight = FontWeights.Bold;
                    catalogueTextBlock.Foreground = Brushes.White;
                    _cataloguesFiltered = new Dictionary<int, GroupItem>();
                    _cataloguesFiltered.Add((int)catalogueTextBlock.Tag, _catalogues[(int)catalogueTextBlock.Tag]);
                }

                // FillUi runs after the click, even though ResetSearch has already run it with
                // reset set, so the catalogue choice takes effect.
                FillUi();
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree in which each matching child is added before its own
        /// descendants. A null root gives an empty list, never null.
        /// </summary>
        public static List<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            List<T> children = new List<T>();

            if (depObj != null)
            {
                // The recursion also runs for children that are not of type T, so matches nested
                // inside other element types are found.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        children.Add((T)child);
                    }

                    List<T> childOfChildren = FindVisualChildren<T>(child);
                    if (childOfChildren != null && childOfChildren.Count() > 0)
                    {
                        children.AddRange(childOfChildren);
                    }
                }
            }
            return children;
        }
    }
}
