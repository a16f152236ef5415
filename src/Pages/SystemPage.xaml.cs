/*
 * Page whose only effect is hiding the application's main window during construction; the window
 * is hidden, not closed, so Show can bring it back.
 */
using FortressDesktop.Utils;
using System.Windows.Controls;
using System.Windows;



namespace FortressDesktop.Pages
{
    /// <summary>
    /// Lógica de interacción para SystemPage.xaml
    /// </summary>
    public partial class SystemPage : Page
    {        
        private ILogger logger = new Logger(typeof(SystemPage));

        public SystemPage()
        {
            InitializeComponent();
            logger.LogInfoMessage("Hiding app to tray task");
            Application.Current.MainWindow.Visibility = Visibility.Hidden;
        }
    }
}
