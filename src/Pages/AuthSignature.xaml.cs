/*
 * Runs a signature authorization page in an embedded browser and reports the outcome through
 * SocketsUtils.DoSignExecution. On load it reads the stored user code and goes straight to the
 * certificate list if an upgrade is mandatory. Otherwise it builds the auth URL from that code and
 * the app's signature code, sizes the browser, hides the footer and subscribes to the main
 * window's Closing. Each finished frame load is checked: an error query parameter sends a reset,
 * and reaching the redirect URI runs the signing and forwards its bytes. Closing the main window
 * sends an empty payload; Unloaded removes that subscription.
 */
using CefSharp;
using FortressDesktop.Models;
using FortressDesktop.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Web;

namespace FortressDesktop.Pages
{
    /// <summary>
    /// Interaction logic for AuthSignature.xaml
    /// </summary>
    public partial class AuthSignature : Page
    {
        private static ILogger logger = new Logger(typeof(AuthSignature));
        private string _url;
        private string userCode;
        NavigationWindow navWindow = new NavigationWindow();

        public AuthSignature()
        {
            InitializeComponent();
            this.Loaded += AuthSignature_Loaded;
            this.Unloaded += AuthSignature_Unloaded;
        }

        private void AuthSignature_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the subscription in AuthSignature_Loaded, so closing the main window
            // later does not send a socket payload for a page no longer shown.
            Application.Current.MainWindow.Closing -= Window_Closed;
            // The unused window made with the page leaves the application's windows with it.
            navWindow.Close();
        }

        private void AuthSignature_Loaded(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("---- AuthSignature PAGE ----");
            
            userCode = Properties.Settings.Default.userCode;
            var app = Application.Current as App;
            // Checked before the URL is composed, so in this case the browser never receives an
            // address.
            if (app.isUpgradeMandatory)
            {
                logger.LogInfoMessage("New mandatory version is available. Redirect to certificateList page");
                NavigationService.Navigate(new Uri("Pages/CertificateList.xaml", UriKind.RelativeOrAbsolute));
                return;
            }

            _url = ServicesUtils.ComposeSignatureAuthUrl(userCode, app.signatureCode);
            logger.LogInfoMessage("AuthUrl: " + _url);
            webBrowserLogin.Address = _url;
            // Both heights stay 50 below the work area, e.g. a 1040 high work area gives 990.
            webBrowserLogin.Height = SystemParameters.WorkArea.Height - 50;
            MaxHeight = SystemParameters.WorkArea.Height - 50;

            var mainWindow = Window.GetWindow(this) as MainWindow;
            mainWindow.GridFooter.Visibility = Visibility.Hidden;
            mainWindow.Closing += Window_Closed;
        }

        /// <summary>
        /// A value of 1 keeps the current page; null, 0 or any other value goes to the certificate
        /// list. The main window is hidden in every case.
        /// </summary>
        private void HideAndRedirect(int? typeOperation = null)
        {
            if (typeOperation != 1)
            {
                NavigationService.Navigate(new Uri("Pages/CertificateList.xaml", UriKind.RelativeOrAbsolute));
            }
            
            var mainWindow = Window.GetWindow(Application.Current.MainWindow) as MainWindow;
            mainWindow.Hide();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            logger.LogInfoMessage("Do socket callback");
            // An empty string is sent in place of signed bytes, the same as when signing yields no
            // single result.
            SocketsUtils.DoSignExecution("");

            HideAndRedirect(0);
        }


        /// <summary>
        /// CefSharp raises this for every frame, off the WPF thread, which is why the UI work is
        /// wrapped in Dispatcher.Invoke.
        /// </summary>
        private void webBrowserLogin_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            Uri result = new Uri(e.Url);

            var http = HttpUtility.ParseQueryString(result.Query);
            var error = http.Get("error");
            // With no error and a URL other than the redirect URI nothing happens, so intermediate
            // pages pass through.
            if (string.IsNullOrEmpty(error))
            {
                var app = Application.Current as App;
                if (result.Equals(Properties.Resources.redirect_uri))
                {
                    Dispatcher.Invoke(() =>
                    {
                        HideAndRedirect(1);

                        logger.LogInfoMessage("Sign process");
                        List<SignExecResponse> signExecResult = ServicesUtils.SignExecution();
                        // Exactly one response is forwarded with its cache code; zero or several
                        // send an empty payload.
                        if (signExecResult.Count == 1)
                        {
                            app.authCacheCode = signExecResult.ElementAt(0).authCacheCode;
                            SocketsUtils.DoSignExecution(signExecResult.ElementAt(0).bytesB64);

                        } else
                        {
                            SocketsUtils.DoSignExecution("");
                        }
                    });
                }
            } else
            {
                Dispatcher.Invoke(() =>
                {
                    // Reset semaphore state
                    SocketsUtils.DoSignExecution("reset_semaphore");

                    HideAndRedirect(0);
                });
            }
        }
    }
}
