using FortressDesktop.Pages;
using FortressDesktop.Utils;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Windows;

namespace FortressDesktop
{
    /// <summary>
    /// Window that holds every page. Closing it hides it to the tray, because the app must keep
    /// answering the signature requests of local programs; only the tray's "Salir" ends it.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        private static ILogger logger = new Logger(typeof(MainWindow));

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private bool exit;

        public MainWindow()
        {
            InitializeComponent();
            Title = Properties.Resources.TitleApp;

            notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = Properties.Resources.TitleApp,
                Visible = true,
                ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip()
            };
            notifyIcon.DoubleClick += (sender, e) => ShowWindow();
            notifyIcon.ContextMenuStrip.Items.Add("Salir", null, (sender, e) => Exit());

            // A system start stays in the tray.
            string firstPage = ((App)Application.Current).isSystem ? "Pages/SystemPage.xaml" : "Pages/Login.xaml";
            FrameContentPage.Navigate(new Uri(firstPage, UriKind.Relative));
        }

        /// <summary>
        /// Shows, restores and activates the window. From the tray page it goes on to login.
        /// </summary>
        public void ShowWindow()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            Activate();
            if (FrameContentPage.Content is SystemPage)
            {
                FrameContentPage.Navigate(new Uri("Pages/Login.xaml", UriKind.Relative));
            }
        }

        public void RedirectErrorPage(Exception ex)
        {
            RedirectErrorPage(ex.ToString());
        }

        /// <summary>
        /// Shows the error page with the error text for sending or copying. Callers on other
        /// threads are passed to the window's thread.
        /// </summary>
        public void RedirectErrorPage(string error)
        {
            Dispatcher.Invoke(() =>
            {
                logger.LogError("Redirect to error page: " + error);
                ErrorPage errorPage = new ErrorPage();
                errorPage.SetMessageError(error);
                ShowWindow();
                FrameContentPage.Navigate(errorPage);
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!exit)
            {
                e.Cancel = true;
                Hide();
                logger.LogInfoMessage("Main window hidden to tray");
            }
            base.OnClosing(e);
        }

        private void Exit()
        {
            logger.LogInfoMessage("App closing");
            exit = true;
            notifyIcon.Dispose();
            Application.Current.Shutdown();
        }

        private void BTLog_Click(object sender, RoutedEventArgs e)
        {
            new LogWindow().Show();
        }
    }
}
