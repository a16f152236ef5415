/*
 * Shows an error page with a fixed default message and offers to email the error to support, copy
 * it, or return to login. Callers hand over the error text through SetMessageError; the email and
 * copy actions both build HTML from that stored text with PageUtils.ComposeHTMLError.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using FortressDesktop.Utils;
using FortressDesktop.Properties;
using System.CodeDom.Compiler;

namespace FortressDesktop.Pages
{
    /// <summary>
    /// Interaction logic for ErrorPage.xaml
    /// </summary>
    public partial class ErrorPage
    {
        /// <summary>
        /// Only filled by SetMessageError; if that is never called, the email and clipboard actions
        /// receive null.
        /// </summary>
        private string _error;

        public ErrorPage()
        {
            InitializeComponent();
            Loaded += ErrorPage_Loaded;
        }

        private void ErrorPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The visible text is always the resource default, never the stored error.
            tbMessageError.Text = Properties.Resources.errorDefaultMessage;
        }

        public void SetMessageError(string error)
        {
            _error = error;
        }

        private async void BTSendErro_Click(object sender, RoutedEventArgs e)
        {
            PRSendEmail.Visibility = Visibility.Visible;
            // Sending runs off the UI thread so the progress ring keeps animating; a failed send
            // hides the ring and tells the user why.
            try
            {
                await System.Threading.Tasks.Task.Run(() =>
                {
                    PageUtils.SendEmail(PageUtils.ComposeHTMLError(_error), null);
                });
            }
            catch (Exception ex)
            {
                PRSendEmail.Visibility = Visibility.Hidden;
                MessageBox.Show("No se ha podido enviar la información del error al equipo de soporte. " + ex.Message);
                // Returning here keeps the success message from appearing after a failure.
                return;
            }
            PRSendEmail.Visibility = Visibility.Hidden;
            MessageBox.Show("Se ha enviado correctamente la información del error al equipo de soporte.");
        }

        private void BTGoLogin_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.RelativeOrAbsolute));
        }

        private void BTCopyError_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clipboard gets the same HTML that the email sends, so copied content matches
                // what support would receive.
                Clipboard.SetText(PageUtils.ComposeHTMLError(_error));
                MessageBox.Show("El error ha sido copiado correctamente en el portapapeles del sistema.");

            }
            catch (Exception ex) {
                MessageBox.Show("El error no ha sido copiado en el portapapeles del sistema. " + ex.Message);
            }
        }
    }
}
