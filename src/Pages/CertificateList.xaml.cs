/*
 * Shows the user's certificates in two lists, own and delegated, fetched by a BackgroundWorker.
 * Its DoWork syncs through CertificateUtils off the UI thread. Its completion handler runs back on
 * the UI thread and either routes errors to the login or error page, or fills both lists and
 * reapplies saved certificates. The shared _certificates field carries data between these stages
 * and is also rewritten by search and activation. Loading, the Update button and clearing the
 * search box all start the same worker, so each sync must finish before another begins.
 */
using FortressDesktop.Models;
using FortressDesktop.Properties;
using FortressDesktop.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using MahApps.Metro.SimpleChildWindow;
using System.Windows;
using System.Management;

namespace FortressDesktop.Pages
{
    public partial class CertificateList : Page
    {       
        /// <summary>
        /// A single worker is reused for every sync and its handlers are attached once, in the
        /// constructor. RunWorkerAsync throws InvalidOperationException if it is called while a
        /// previous run is still busy.
        /// </summary>
        private BackgroundWorker backgroundWorker1 = new BackgroundWorker();
        /// <summary>
        /// Holds the latest certificate result. DoWork writes it on a pool thread; the completion
        /// handler, search and activation then read or replace it on the UI thread.
        /// </summary>
        private Certificates _certificates;

        private ILogger logger = new Logger(typeof(CertificateList));

        public CertificateList()
        {
            InitializeComponent();
            this.Loaded += CertificateList_Loaded;
            this.backgroundWorker1.DoWork += new DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
        }

        /// <summary>
        /// Resets the per-session app flags, checks for an upgrade, then starts the first
        /// certificate sync in the background. The worker's handlers are attached once, in the
        /// constructor, so an extra Loaded event runs one more sync and one completion.
        /// </summary>
        private async void CertificateList_Loaded(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("---- CertificateList PAGE ----");
            var app = Application.Current as App;
            app.alreadySign = false;
            app.cancelProcessFlag = false;

            // Requires the page to be hosted in a MainWindow, because the cast result is used
            // without a null check.
            MainWindow main = Window.GetWindow(this) as MainWindow;
            main.GridFooter.Visibility = Visibility.Visible;

            // Stays 0 if CheckUpgrade throws, which falls to the default branch and marks the
            // upgrade as not mandatory.
            int needUpgrade = 0;


            try
            {
                needUpgrade = await PageUtils.CheckUpgrade();
            }
            catch (Exception ex)
            {
                logger.LogError("Error detecting upgrade: " + ex.StackTrace);
            }

            // 1 is a mandatory upgrade, shown as an open modal, and 2 an optional one, shown as a
            // button. -1 only hides the button and leaves isUpgradeMandatory as it was; any other
            // value clears the mandatory flag.
            switch (needUpgrade)
            {
                case 1:
                    logger.LogInfoMessage("New mandatory version is available");
                    app.isUpgradeMandatory = true;
                    this.labelUpgrade.Content = "Es necesario la actualización de la aplicación.";
                    this.upgradeModal.IsOpen = true;
                    logger.LogInfoMessage("Open upgrade modal");                    
                    break;
                case 2:
                    logger.LogInfoMessage("New not mandatory version is available");
                    app.isUpgradeMandatory = false;
                    this.BTUpgrade.Visibility = Visibility.Visible;                    
                    break;
                case -1:
                    this.BTUpgrade.Visibility = Visibility.Collapsed;                    
                    break;
                default:
                    app.isUpgradeMandatory = false;                    
                    break;
            }

            TextIntro1.Text = Properties.Resources.TextIntro1;
            TextIntro2.Text = Properties.Resources.TextIntro2;
            
            this.BTLogout.ToolTip = Properties.Resources.ToolTipLogout;
            
            // The lists, search box and update panel stay hidden until the completion handler
            // reveals them.
            this.TabControl.Visibility = Visibility.Collapsed;
            this.SPUpdateCertificates.Visibility = Visibility.Collapsed;
            this.txtSearch.Visibility = Visibility.Collapsed;
            this.LoadingCertificatesText.Text = Properties.Resources.LoadingCertificatesText;

            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;

            logger.LogInfoMessage("Run backgroundWorker async!");
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread. Exceptions from the sync itself are caught inside
        /// SynchronizeCertificates rather than surfacing through the completion's e.Error.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            this.SynchronizeCertificates();
        }

        private void SynchronizeCertificates()
        {
            try
            {
                this._certificates = new Certificates();
                this._certificates = CertificateUtils.SynchronizeCertificates();
                // Error code "-1" is logged as a timeout. Both tokens, the user code and the
                // logged-in flag are wiped and saved here, on the worker thread, before the
                // completion handler sends the user to login.
                if (_certificates.error != null && _certificates.error.code.Equals("-1"))
                {
                    logger.LogInfoMessage("Error -1 --> timeout");
                    Settings.Default.userToken = String.Empty;
                    Settings.Default.accessToken = String.Empty;
                    Settings.Default.userCode = String.Empty;
                    Settings.Default.userLogged = false;                    
                    Settings.Default.Save();
                }                
            }
            catch (Exception ex)
            {
                logger.LogError("SynchronizeCertificates: " + ex.Message);
                // This runs off the UI thread, so the window is looked up through the dispatcher;
                // the redirect passes its own work there too.
                MainWindow main = Dispatcher.Invoke(() => Window.GetWindow(this)) as MainWindow;
                main.RedirectErrorPage(ex);
            }            
        }

        /// <summary>
        /// Runs on the UI thread because the worker was started from it, so controls are touched
        /// directly. "-1" goes to login with an empty authorization code, and the configured
        /// unauthorized code goes to login carrying that code. Any other error code shows the error
        /// page with the server message, and no error fills the lists.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                logger.LogInfoMessage("backgroundWorker completed");
                MainWindow mainWindow = Window.GetWindow(this) as MainWindow;                
                if (_certificates.error != null)
                {
                    if (_certificates.error != null && _certificates.error.code.Equals("-1"))
                    {                        
                        this.Dispatcher.Invoke((Action)delegate ()
                        {                         
                            logger.LogError("Error -1. Redirect to login page");
                            (Application.Current as App).authorizationCode = String.Empty;
                            this.NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.RelativeOrAbsolute));
                            mainWindow.Show();
                            return;
                        });  
                    }
                    else
                    {
                        // For any error other than "-1", only the two tokens are cleared; userCode
                        // and the logged-in flag are kept.
                        Properties.Settings.Default.userToken = String.Empty;
                        Properties.Settings.Default.accessToken = String.Empty;
                        Properties.Settings.Default.Save();
                        // Compared with the code stored in settings; on a match that same value is
                        // stored on App as authorizationCode before navigating.
                        if (_certificates.error.code.Equals(Properties.Settings.Default.errorCodeUnauthorized))
                        {
                            logger.LogError("ErrorCodeUnauthorized");
                            logger.LogError("Redirect to login page");
                            (Application.Current as App).authorizationCode = Properties.Settings.Default.errorCodeUnauthorized;
                            this.NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.RelativeOrAbsolute));
                            mainWindow.Show();
                        }
                        else
                        {
                            mainWindow.RedirectErrorPage(_certificates.error.message);
                        }
                    }                    
                }
                else
                {
                    logger.LogInfoMessage("Loading certificates");
                    var certificates = new List<Certificate>();
                    var delegateCertificates = new List<Certificate>();
                    
                    if (_certificates.certificates != null)
                    {
                        // Partitions on the delegated flag; for example, 2 own and 3 delegated
                        // certificates give lists of 2 and 3. A null list leaves both empty, so
                        // both empty-list messages appear.
                        certificates = _certificates.certificates.FindAll(c => !c.delegated);
                        delegateCertificates = _certificates.certificates.FindAll(c => c.delegated);                        
                    }                    

                    _myCertificateList.ItemsSource = certificates;
                    _detegateCertificateList.ItemsSource = delegateCertificates;

                    // With 0 own and, say, 4 delegated certificates, the delegated tab opens
                    // first. With at least one own certificate, the selected tab is left
                    // unchanged.
                    if (certificates.Count == 0 && delegateCertificates.Count > 0)
                    {
                        TabDelegated.IsSelected = true;
                    }

                    logger.LogInfoMessage("My certificates: " + certificates.Count);
                    logger.LogInfoMessage("Delegate certificates: " + delegateCertificates.Count);

                    CheckResultCertificates();

                    // DEFAULT CERTIFICATE STORE
                    if (_certificates.certificates != null && _certificates.certificates.Count > 0)
                    {
                        // Replaces the shared result with what ActiveDefaultCertificates returns,
                        // so CheckCerActives and later activations work on that object.
                        this._certificates = CertificateUtils.ActiveDefaultCertificates(this._certificates);
                    }


                    // CHECK CERTIFICATE SELECTED AGAIN
                    CheckCerActives();
                }

                // HIDE LOADING
                this.PRCertificates.Visibility = Visibility.Collapsed;

                // SHOW CERTIFICATES
                this.TabControl.Visibility = Visibility.Visible;
                // These steps also run after the error branches. The search box is shown here
                // regardless of the more-than-two rule in CheckResultCertificates.
                this.SPUpdateCertificates.Visibility = Visibility.Visible;
                this.txtSearch.Visibility = Visibility.Visible;

            }
            catch(Exception ex)
            {
                logger.LogError("backgroundWorker1_RunWorkerCompleted: " + ex.Message);
                (Application.Current.MainWindow as MainWindow).RedirectErrorPage(ex);
            }                      
        }

        /// <summary>
        /// Re-activates every code listed in the comma-separated activates setting, passing
        /// saveCode false. Empty segments are skipped, so "A,,B," activates only A and B.
        /// </summary>
        private void CheckCerActives()
        {
            logger.LogInfoMessage("Checking certificates actives");
            string certActives = Settings.Default.activates;
            if (!String.IsNullOrEmpty(certActives))
            {
                foreach (var code in certActives.Split(','))
                {
                    if (!String.IsNullOrEmpty(code))
                    {                        
                        this.ActionCertificate(code, false);
                    }
                }
            }
        }

        /// <summary>
        /// Puts the page back into its loading state and starts a fresh sync. Setting the search
        /// text in code raises no KeyUp, so it does not re-enter the search handler.
        /// </summary>
        private void LoadCertificates()
        {
            this.TabControl.Visibility = Visibility.Collapsed;
            this.txtSearch.Text = "";
            this.SPUpdateCertificates.Visibility = Visibility.Collapsed;
            this.txtSearch.Visibility = Visibility.Collapsed;
            this.PRCertificates.Visibility = Visibility.Visible;

            this.LoadingCertificatesText.Text = Properties.Resources.LoadingCertificatesText;
            logger.LogInfoMessage("LoadCertificates called");
            backgroundWorker1.RunWorkerAsync();            
        }

        /// <summary>
        /// Rebuilds both lists from the in-memory _certificates without syncing. A null certificate
        /// list raises NullReferenceException, which the catch turns into the error page.
        /// </summary>
        private void LoadSessionCertificates()
        {
            try
            {
                logger.LogInfoMessage("Loading certificates in session");
                this.txtSearch.Text = "";

                this._myCertificateList.ItemsSource = this._certificates.certificates.FindAll(c => !c.delegated);
                this._detegateCertificateList.ItemsSource = this._certificates.certificates.FindAll(c => c.delegated);

                this.CheckResultCertificates();
            }
            catch (Exception ex)
            {
                logger.LogError("LoadSessionCertificates: " + ex.Message);
                MainWindow main = Window.GetWindow(this) as MainWindow;
                main.RedirectErrorPage(ex);
            }
        }

        /// <summary>
        /// Both empty-list messages are hidden first so a previous empty state does not linger,
        /// then each is shown for a list with no items. The search box appears only when a list
        /// holds more than two items, for example 3 own and 0 delegated, and it is never hidden
        /// here.
        /// </summary>
        private void CheckResultCertificates()
        {
            txtNoDelegateCertificates.Visibility = Visibility.Collapsed;
            txtNoMyCertificates.Visibility = Visibility.Collapsed;

            if (_myCertificateList.Items.Count == 0)
            {
                txtNoMyCertificates.Visibility = Visibility.Visible;
            }
            if (_detegateCertificateList.Items.Count == 0)
            {
                txtNoDelegateCertificates.Visibility = Visibility.Visible;
            }

            // SEARCHER
            if (_myCertificateList.Items.Count > 2 || _detegateCertificateList.Items.Count > 2)
            {
                txtSearch.Visibility = Visibility.Visible;
            }
        }

        private void BT_Update_Click(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("Update button clicked");
            LoadCertificates();
        }

        /// <summary>
        /// Closes the main window itself, not just this page.
        /// </summary>
        private void BT_Hide_Click(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("Hide button clicked");
            MainWindow main = Window.GetWindow(this) as MainWindow;
            main.Close();
        }
        
        /// <summary>
        /// Re-filters on each key release, and an empty box triggers a full sync through
        /// LoadCertificates. Otherwise it takes a fresh result from GetCertificateLists(true) on
        /// the UI thread. It keeps certificates whose description, subject CN or issuer CN contains
        /// the query, upper-casing both sides to ignore case, so "gar" matches a subject "ANA
        /// GARCIA".
        /// </summary>
        private void txtSearch_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {            
            string query = txtSearch.Text;
            
            if (query.Length == 0)
            {               
                this.LoadCertificates();                
                return;
            }
            logger.LogInfoMessage("Searching " + query + "in certificates");
            this._certificates = new Certificates();
            this._certificates = CertificateUtils.GetCertificateLists(true);

            // Overwrites the shared list with the filtered one, so a later activation or
            // LoadSessionCertificates sees only the matches until the next full sync.
            this._certificates.certificates = this._certificates.certificates.FindAll(c => 
                c.descriptionValue.ToUpper().Contains(query.ToUpper()) || 
                c.cnSubject.ToUpper().Contains(query.ToUpper()) || 
                c.cnIssuer.ToUpper().Contains(query.ToUpper())
            );

            this._myCertificateList.ItemsSource = this._certificates.certificates.FindAll(c => !c.delegated);
            this._detegateCertificateList.ItemsSource = this._certificates.certificates.FindAll(c => c.delegated);
            CheckResultCertificates();
        }

        private void BTActive_Click(object sender, RoutedEventArgs e)
        {            
            // The certificate code is bound to the button's Tag; Convert.ToString turns a null Tag
            // into an empty string.
            string code = Convert.ToString(((Button)sender).Tag);            
            
            
            // Imports with saveCode true, then redraws the lists from the in-memory result without
            // syncing again.
            this.ActionCertificate(code, true);
            this.LoadSessionCertificates();
        }

        private void ActionCertificate(string code, bool saveCode)
        {
            CertificateUtils.ImportCertificate(code, saveCode, this._certificates);
        }

        /// <summary>
        /// Logs out through PageUtils, then opens the login page with logout=true in the query.
        /// Show makes the window visible again even if it had been hidden.
        /// </summary>
        public void BT_Logout_Click(object sender, RoutedEventArgs e)
        {
            PageUtils.Logout(true);
            
            logger.LogInfoMessage("Redirect to login page");
            this.NavigationService.Navigate(new Uri("Pages/Login.xaml?logout=true", UriKind.RelativeOrAbsolute));

            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow.Show();
        }       

        /// <summary>
        /// Opens the downloading modal before awaiting the download.
        /// </summary>
        private async void BT_Upgrade_Click(object sender, RoutedEventArgs e)
        {
            this.downloadingModal.IsOpen = true;

            await PageUtils.DownloadUpgrade();
        }

        /// <summary>
        /// Disables and greys the button and starts the progress ring; they stay in that state once
        /// the await returns.
        /// </summary>
        private async void BTDownloadUpgrade_Click(object sender, RoutedEventArgs e)
        {
            this.BTDownloadUpgrade.IsEnabled = false;
            this.BTDownloadUpgrade.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

            this.PRUpdate.IsActive = true;

            await PageUtils.DownloadUpgrade();            
        }

        /// <summary>
        /// Only closes the downloading modal.
        /// </summary>
        private void BTCancelUpgrade_Click(object sender, RoutedEventArgs e)
        {
            this.downloadingModal.IsOpen = false;
        }
    }
}
