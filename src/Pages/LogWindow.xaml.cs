/*
 * Displays the current log4net log in a window. On load it finds the root logger's first file
 * appender, copies that file into the working directory under its bare file name, and shows the
 * copy's text. The text can then be saved through a dialog, or emailed through PageUtils when the
 * activeSendLog setting allows it. Any failure while loading shows an error box and closes the
 * window.
 */
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using log4net.Appender;
using System.Linq;
using System.IO;
using Microsoft.Win32;
using log4net.Repository.Hierarchy;
using log4net;
using FortressDesktop.Utils;
using Logger = FortressDesktop.Utils.Logger;


namespace FortressDesktop.Pages
{
    public partial class LogWindow: MetroWindow
    {
        private static ILogger logger = new Logger(typeof(LogWindow));
        
        /// <summary>
        /// Full path of the appender's log file, or empty when no FileAppender is configured.
        /// </summary>
        private String filepath;

        /// <summary>
        /// Only the part after the last backslash, so "logs\app.log" gives "app.log". It serves as
        /// the copy's relative path and is passed to SendEmail.
        /// </summary>
        private string filename;

        public LogWindow()
        {
            InitializeComponent();

            if (!Properties.Settings.Default.activeSendLog)
            {
                btnSendError.Visibility = Visibility.Collapsed;
                logger.LogInfoMessage("No showing send log button");
            }

            this.Loaded += LogWindow_Loaded;
        }
        
        private void LogWindow_Loaded(object sender, RoutedEventArgs e)
        {

            try
            {
                FileAppender appender = ((Hierarchy)LogManager.GetRepository()).Root.Appenders.OfType<FileAppender>().FirstOrDefault();                

                this.filepath = appender != null ? appender.File : string.Empty;
                // With no appender the path is empty, so this yields an empty name and File.Copy
                // throws, landing in the catch.
                this.filename = filepath.Substring(filepath.LastIndexOf('\\') + 1);
                // Overwrites any earlier copy; the relative name places it in the process's
                // current directory.
                File.Copy(this.filepath, this.filename, true);

                this.Title = this.filename;

                txtLog.Text = File.ReadAllText(this.filename);
            }
            catch (Exception ex)
            {
                logger.LogError("Log access error: " + ex.StackTrace);
                MessageBox.Show("Error en acceso al fichero de log.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
            }
            


        }        

        private void btnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog saveFileDialog = new SaveFileDialog();           

            saveFileDialog.FileName = this.filename;
            saveFileDialog.DefaultExt = ".log";
            saveFileDialog.Filter = "Log documents (.log)|*.log";

            // Show save file dialog box
            bool? result = saveFileDialog.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Writes what the text box shows, which is the copy read at load time rather than
                // the live log.
                File.WriteAllText(saveFileDialog.FileName, txtLog.Text);
                logger.LogInfoMessage("Log file saved in " + saveFileDialog.FileName);
            }
        }

        private async void btnSendError_Click(object sender, RoutedEventArgs e)
        {
            this.PRSendEmail.Visibility = Visibility.Visible;            
            // Sending runs on a pool thread so the window stays responsive. The success message
            // shows on every completed call; a failed send hides the ring and tells the user why.
            try
            {
                await Task.Run(() => PageUtils.SendEmail(PageUtils.ComposeHTMLLog(), filename));
            }
            catch (Exception ex)
            {
                this.PRSendEmail.Visibility = Visibility.Collapsed;
                MessageBox.Show("No se ha podido enviar la información del error al equipo de soporte. " + ex.Message);
                return;
            }
            this.PRSendEmail.Visibility = Visibility.Collapsed;

            MessageBox.Show("Se ha enviado correctamente la información del error al equipo de soporte.");
        }
    }
}
