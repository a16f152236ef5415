/*
 * Hosts a CefSharp browser that loads an authorization URL built from the App's user code, then
 * watches both navigation and finished frame loads for a "code" or "error" query parameter. A code
 * is stored on the App, the user code and a logged-in flag are saved to settings, and the page
 * moves on to CertificateList. An error clears that flag, shows the main window's footer again and
 * returns to Login. The Loaded handler has to run before either browser handler, because both read
 * the app field that it sets.
 */
using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using CefSharp;
using CefSharp.Wpf;
using Newtonsoft.Json;
using FortressDesktop.Utils;

namespace FortressDesktop.Pages
{
    /// <summary>
    /// Interaction logic for IdentificationProcess.xaml
    /// </summary>
    public partial class IdentificationProcess : Page
    {
        /// <summary>
        /// Static, so a single logger serves every instance of this page.
        /// </summary>
        private static ILogger logger = new Logger(typeof(IdentificationProcess));

        string authUrl;
        /// <summary>
        /// Shared by both query lookups in each handler: it first holds the "code" value and is
        /// then overwritten by the "error" value.
        /// </summary>
        string responseCode;
        string userCode;
        /// <summary>
        /// Stays null until IdentificationProcess_Loaded sets it.
        /// </summary>
        App app;

        public IdentificationProcess()
        {
            this.InitializeComponent();
            this.Loaded += IdentificationProcess_Loaded;
        }

        /// <summary>
        /// Centers the window on the screen that holds its handle, then adds the shifts. For
        /// example, a screen at X 0 that is 1920 wide and a window 800 wide with no shift give Left
        /// = 0 + (1920 - 800) / 2 = 560.
        /// </summary>
        public static void PostitionWindowOnScreen(Window window, double horizontalShift = 0, double verticalShift = 0)
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);

            window.Left = screen.Bounds.X + ((screen.Bounds.Width - window.ActualWidth) / 2) + horizontalShift;
            window.Top = screen.Bounds.Y + ((screen.Bounds.Height - window.ActualHeight) / 2) + verticalShift;
        }

        /// <summary>
        /// Also hides the main window's footer while the login browser is showing. The error paths
        /// make it visible again.
        /// </summary>
        private void IdentificationProcess_Loaded(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("---- IdentificationProcess PAGE ----");

            app = Application.Current as App;
            userCode = app.userCode;
            TBUserCode.Text = userCode;

            TBTextUserCodeLogin.Text = Properties.Resources.TextUserCodeLogin;

            authUrl = ServicesUtils.ComposeAuthUrl(userCode, "certificates");
            logger.LogInfoMessage("AuthUrl: " + authUrl);
            webBrowserLogin.Address = authUrl;
            // Keeps both the browser and the page 50 units shorter than the desktop work area, so
            // the page fits on screen.
            webBrowserLogin.Height = SystemParameters.WorkArea.Height - 50;
            this.MaxHeight = SystemParameters.WorkArea.Height - 50;

            ((MainWindow)Window.GetWindow(this)).GridFooter.Visibility = Visibility.Hidden;
        }

        private void webBrowserLogin_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            Uri url = e.Uri;

            // Get returns null when the key is absent, and IsNullOrEmpty treats that the same as
            // an empty value.
            responseCode = HttpUtility.ParseQueryString(url.Query).Get("code");
            if (!string.IsNullOrEmpty(responseCode))
            {
                logger.LogInfoMessage("responseCode: "+ responseCode);
                // Runs before app is read again on the next lines, so it relies on the value set
                // by the Loaded handler.
                app.authorizationCode = responseCode;
                // Cancelling stops the browser from loading the redirect target that carries the
                // code.
                e.Cancel = true;

                app = Application.Current as App;
                userCode = app.userCode;

                PageUtils.isNewUser(userCode);

                Properties.Settings.Default.userCode = userCode;
                Properties.Settings.Default.userLogged = true;
                // Saved before navigating, so the settings already show the user as logged in when
                // CertificateList opens.
                Properties.Settings.Default.Save();

                logger.LogInfoMessage("Redirect to CertificateList");
                NavigationService.Navigate(new Uri("Pages/CertificateList.xaml", UriKind.RelativeOrAbsolute));
            }

            // Checked independently of the code branch, so a URL carrying both parameters would
            // run both branches and navigate twice.
            responseCode = HttpUtility.ParseQueryString(url.Query).Get("error");
            if (!string.IsNullOrEmpty(responseCode))
            {
                logger.LogInfoMessage("responseCode: " + responseCode);
                e.Cancel = true;
                Properties.Settings.Default.userLogged = false;
                Properties.Settings.Default.Save();
                ((MainWindow)Window.GetWindow(this)).GridFooter.Visibility = Visibility.Visible;

                logger.LogInfoMessage("Redirect to Login");
                NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Unlike the Navigating handler, this cannot cancel anything because the load has already
        /// finished. CefSharp raises this event off the WPF dispatcher thread, so the footer change
        /// and navigation are marshalled with Dispatcher.Invoke.
        /// </summary>
        private void webBrowserLogin_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // The new Uri throws if e.Url is not an absolute URL.
            Uri url = new Uri(e.Url);

            responseCode = HttpUtility.ParseQueryString(url.Query).Get("code");
            if (!string.IsNullOrEmpty(responseCode))
            {
                logger.LogInfoMessage("responseCode: " + responseCode);
                app.authorizationCode = responseCode;

                app = Application.Current as App;
                userCode = app.userCode;

                PageUtils.isNewUser(userCode);

                Properties.Settings.Default.userCode = userCode;
                Properties.Settings.Default.userLogged = true;
                Properties.Settings.Default.Save();

                Dispatcher.Invoke(new System.Action(() =>
                {
                    logger.LogInfoMessage("Redirect to CertificateList");

                    NavigationService.Navigate(new Uri("Pages/CertificateList.xaml", UriKind.RelativeOrAbsolute));
                }));
            }

            responseCode = HttpUtility.ParseQueryString(url.Query).Get("error");
            if (!string.IsNullOrEmpty(responseCode))
            {
                logger.LogInfoMessage("responseCode: " + responseCode);
                Properties.Settings.Default.userLogged = false;
                Properties.Settings.Default.Save();

                Dispatcher.Invoke(new System.Action(() =>
                {
                    ((MainWindow)Window.GetWindow(this)).GridFooter.Visibility = Visibility.Visible;

                    logger.LogInfoMessage("Redirect to Login");
                    NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.RelativeOrAbsolute));
                }));
            }
        }

        /// <summary>
        /// Marking the preview event handled stops the right click from reaching the browser, which
        /// suppresses its own right-click handling.
        /// </summary>
        private void Browser_PreviewMouseRightButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
