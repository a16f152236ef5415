using FortressDesktop.Properties;
using FortressDesktop.Utils;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace FortressDesktop.Pages
{
    /// <summary>
    /// Login page 
    /// </summary>
    public partial class Login : Page
    {
        private static ILogger logger = new Logger(typeof(Login));

        /// <summary>
        /// When true, the settings dialog fills its boxes with the stored URL and socket port. When
        /// false, they keep whatever text they already had.
        /// </summary>
        private bool _isUrlConfigFile;

        private String userCode;
        private bool userLogged;
        /// <summary>
        /// Port loaded into the dialog and compared in BTNewUrl_Click to tell whether it changed.
        /// It stays 0 until the dialog has been preloaded once.
        /// </summary>
        private int currentSocketPort;
        private String urlBackend;
        private int clickImage;
        /// <summary>
        /// Matches any character other than a digit, dot or hyphen. IsTextAllowed rejects text that
        /// contains at least one such character.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

        public Login()
        {
            this.InitializeComponent();

            this.Loaded += Login_Loaded;
        }

        private void Login_Loaded(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("---- LOGIN PAGE ----");

            clickImage = 0;

            //Check proxy configuration
            WebClientUtil.CheckProxy();

            //Get main window
            MainWindow mainWindow = Window.GetWindow(this) as MainWindow;

            (mainWindow.tbURL.Content) = string.Empty;

            //Get current url
            App app = Application.Current as App;
            // Starts from the primary URL. Below it may be switched to the alternate one and then
            // overwritten with urlBackend.
            app.urlBackend = FileUtils.GetUrlFortress();

            userCode = Settings.Default.userCode;

            // With auto-login off, the session is cleared and no server is contacted.
            if (Settings.Default.autoLoginActive == false)
            {
                //Logout and show login controls
                PageUtils.Logout(false);

                ShowLoginPage();
            }
            else
            {
                //Check if there is a user code loged
                if (!string.IsNullOrEmpty(userCode))
                {
                    //Check if the backend service is active and the user exists
                    if (ServicesUtils.BackendPing(FileUtils.GetUrlFortress()) && ServicesUtils.UserExists(userCode, FileUtils.GetUrlFortress()))
                    {
                        urlBackend = FileUtils.GetUrlFortress();
                    }
                    else
                    {
                        // The alternate server is tried only when its setting is non-empty and it
                        // answers. The user must also exist there before urlBackend is set.
                        if (!string.IsNullOrEmpty(Settings.Default.urlFortressAlt) && ServicesUtils.BackendPing(FileUtils.GetUrlFortressAlt()))
                        {
                            app.urlBackend = FileUtils.GetUrlFortressAlt();

                            if (!string.IsNullOrEmpty(userCode) && ServicesUtils.UserExists(userCode, Settings.Default.urlFortressAlt))
                            {
                                urlBackend = FileUtils.GetUrlFortressAlt();
                            }
                        }
                    }

                    // This replaces the alternate URL written above. When neither server answers
                    // and knows the user, urlBackend keeps its earlier value, which is null on a
                    // first load, and the check below then shows the login controls.
                    app.urlBackend = urlBackend;
                }

                if (!string.IsNullOrEmpty(urlBackend))
                {
                    //Get backend url
                    string currentUrl = urlBackend;
                    logger.LogInfoMessage("Url from settings: " + currentUrl);

                    if (!string.IsNullOrEmpty(currentUrl))
                    {
                        //Check if a token is created
                        if (!string.IsNullOrEmpty(Settings.Default.userToken) || !string.IsNullOrEmpty(Settings.Default.accessToken))
                        {
                            //Go to CertificateList page
                            logger.LogInfoMessage("userToken and accessToken detected. Redirect to CertificateList");
                            this.NavigationService.Navigate(new Uri("Pages/CertificateList.xaml", UriKind.RelativeOrAbsolute));

                            //Hide main window
                            mainWindow.Hide();
                        }
                        else
                        {
                            userCode = Settings.Default.userCode;
                            userLogged = Settings.Default.userLogged;

                            if (userLogged)
                            {
                                logger.LogInfoMessage("User is already logged");
                                //Redireccionamos a la página del proceso de identificación
                                IndentificationProcess(userCode);
                            }
                            else
                            {
                                logger.LogInfoMessage("User is not logged");
                                //Visualizamos mensaje si la sesión ha expirado
                                if (!string.IsNullOrEmpty(app.authorizationCode))
                                {
                                    // Only the unauthorized code produces the expired-session
                                    // message; other codes are cleared silently.
                                    if (app.authorizationCode.Equals(Settings.Default.errorCodeUnauthorized))
                                    {
                                        Error.Visibility = Visibility.Visible;
                                        Error.Text = Properties.Resources.ErrorSessionExpired;
                                        LabelUser.Margin = new Thickness(0, 5, 0, 5);
                                    }
                                }

                                // Cleared so the session-expired message appears only on this
                                // load.
                                app.authorizationCode = string.Empty;

                                if (string.IsNullOrEmpty(Settings.Default.userToken) || string.IsNullOrEmpty(Settings.Default.accessToken))
                                {
                                    //Mostramos vista de login
                                    ShowLoginPage();
                                }
                            }
                        }
                    }
                    else
                    {
                        _isUrlConfigFile = false;

                        //Mostramos modal de configuración
                        BTSetting_Click(sender, e);
                    }
                }
                else
                {
                    ShowLoginPage();
                }
            }
        }

        /// <summary>
        /// Returns true when the primary URL, or failing that the alternate, answers, and leaves
        /// the answering one in urlBackend. On failure a message box is shown.
        /// </summary>
        private bool isBackendOn()
        {
            string urlInUse = FileUtils.GetUrlFortress();

            if (!RemoteUrlExists(urlInUse))
            {
                urlInUse = FileUtils.GetUrlFortressAlt();

                // The alternate URL may be null when none is configured.
                if (urlInUse != null && RemoteUrlExists(urlInUse))
                {
                    urlBackend = urlInUse;
                    return true;
                }
                else
                {
                    MessageBox.Show("No hay conexión con los servicios web de Fortress. Por favor, revise su conexión de red e inténtelo de nuevo.");
                    return false;
                }
            }

            urlBackend = urlInUse;
            logger.LogInfoMessage("Backend is ON");
            return true;
        }

        private bool RemoteUrlExists(String url)
        {
            // Returns false only for a non-empty URL that does not answer. A null or empty URL
            // counts as reachable.
            if (!ServicesUtils.RemoteUrlExists(url) && !string.IsNullOrEmpty(url))
            {
                logger.LogInfoMessage("Backend is OFF: " + url);
                return false;
            }

            logger.LogInfoMessage("Backend is ON");
            return true;
        }

        /// <summary>
        /// Persists userLogged as false, so a later load with auto-login does not jump straight to
        /// identification.
        /// </summary>
        private void ShowLoginPage()
        {
            Settings.Default.userLogged = false;
            Settings.Default.Save();

            // From here on the settings dialog preloads the stored values.
            _isUrlConfigFile = true;

            //Ocultamos el control de progreso
            spProgressRing.Visibility = Visibility.Hidden;

            //Mostramos el stack con los controles para el login
            spLogin.Visibility = Visibility.Visible;

            //Comprobamos que no esté activa la edición del botón de la url
            if (!Settings.Default.isEditabledUrl)
                BTSetting.Visibility = Visibility.Hidden;

            //Fijamos el foco en el control para introducir el código de usuario
            TB_Usercode.Focus();
        }

        private void CheckUserInBackend(string userCode)
        {
            App app = Application.Current as App;

            // urlBackend keeps the primary URL unless the alternate server answers and knows the
            // user, so it is empty only when the primary URL setting is empty. BT_Access_Click
            // relies on this.
            urlBackend = FileUtils.GetUrlFortress();
            
            // An empty code skips UserExists and goes to the alternate server.
            if (ServicesUtils.BackendPing(FileUtils.GetUrlFortress()) && !string.IsNullOrEmpty(userCode) && ServicesUtils.UserExists(userCode, urlBackend))
            {
                urlBackend = FileUtils.GetUrlFortress();
            }
            else
            {
                if (!string.IsNullOrEmpty(Settings.Default.urlFortressAlt) && ServicesUtils.BackendPing(FileUtils.GetUrlFortressAlt()))
                {
                    app.urlBackend = FileUtils.GetUrlFortressAlt();

                    if (!string.IsNullOrEmpty(userCode) && ServicesUtils.UserExists(userCode, Settings.Default.urlFortressAlt))
                    {
                        urlBackend = FileUtils.GetUrlFortressAlt();
                    }
                }
            }

            // The alternate URL written above is replaced here, so app.urlBackend always ends
            // equal to urlBackend.
            app.urlBackend = urlBackend;
        }

        private void BT_Access_Click(object sender, RoutedEventArgs e)
        {
            logger.LogInfoMessage("Try login with usercode " + TB_Usercode.Text);

            // This runs before the blank check, so a blank code still pings the servers and then
            // falls through to the alternate one.
            CheckUserInBackend(TB_Usercode.Text);

            if (!string.IsNullOrEmpty(urlBackend))
            {
                if (string.IsNullOrWhiteSpace(TB_Usercode.Text))
                {
                    TB_Usercode.BorderThickness = new Thickness(1);
                    TB_Usercode.BorderBrush = Brushes.Red;
                    TB_Usercode.Focus();
                }
                else
                {
                    IndentificationProcess(TB_Usercode.Text);
                }
            }
            else
            {
                // No backend URL is known, so the settings dialog opens with empty or earlier
                // text.
                _isUrlConfigFile = false;
                BTSetting_Click(sender, e);
            }
        }

        /// <summary>
        /// Spaces are removed from the code before it is stored; other whitespace is kept.
        /// </summary>
        private void IndentificationProcess(string userCode)
        {
            (Application.Current as App).userCode = userCode.Replace(" ", string.Empty);
            logger.LogInfoMessage("Redirect to IdentificationProcess");
            this.NavigationService.Navigate(new Uri("Pages/IdentificationProcess.xaml", UriKind.RelativeOrAbsolute));
        }

        private void BTSetting_Click(object sender, RoutedEventArgs e)
        {
            //Hide error message
            TBError.Visibility = Visibility.Hidden;

            //Display modal
            urlModal.IsOpen = true;
            logger.LogInfoMessage("Openning setting modal");

            // Preloading overwrites anything typed earlier in the dialog.
            if (_isUrlConfigFile)
            {
                //Load current selected Url in textfield
                string currentUrlSelected = FileUtils.GetUrlFortress();
                logger.LogInfoMessage("Current backend url: " + currentUrlSelected);
                TBUrlFortress.Text = currentUrlSelected;

                //Load current socket port number in textfield
                currentSocketPort = SocketsUtils.CurrectSocketPortNumber();
                logger.LogInfoMessage("Current socket port number: " + currentSocketPort);
                TBSocketPort.Text = currentSocketPort.ToString();
            }

            // While the modal is open, Enter triggers Aceptar instead of Acceder. Cancel and
            // Closing restore Acceder.
            BT_Access.IsDefault = false;
            BTNewUrl.IsDefault = true;
        }

        private void BTCancelNewUrl_Click(object sender, RoutedEventArgs e)
        {
            //Clear textbox
            TBUrlFortress.Text = String.Empty;

            //Force <enter> if the user login button is default
            BT_Access.IsDefault = true;

            //Set focus on usercode
            TB_Usercode.Focus();

            //Ocultamos el control de progreso
            spProgressRing.Visibility = Visibility.Hidden;

            //Mostramos el stack con los controles para el login
            spLogin.Visibility = Visibility.Visible;

            //Comprobamos que no esté activa la edición del botón de la url
            if (!Settings.Default.isEditabledUrl)
                BTSetting.Visibility = Visibility.Hidden;

            logger.LogInfoMessage("Cancel setting modal");

            //Close modal
            urlModal.IsOpen = false;
        }

        /// <summary>
        /// Store the new Url and socket port
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTNewUrl_Click(object sender, RoutedEventArgs e)
        {
            // --- Check current client socket port number
            // An empty box or a value with a dot or hyphen, which the input filter lets through,
            // is no port: the modal stays open with the port error.
            int newSocketPort;
            if (!int.TryParse(TBSocketPort.Text, out newSocketPort))
            {
                TBError.Visibility = Visibility.Visible;
                TBError.Text = Properties.Resources.ErrorSocketPortNotAvailable;
                return;
            }

            // Availability is checked only when the port differs. A failed check returns before
            // the URL is looked at, so neither value is saved and the modal stays open.
            if (!currentSocketPort.Equals(newSocketPort))
            {
                logger.LogInfoMessage("User want to change client socket port to " + newSocketPort);

                //Check if the port is available
                logger.LogInfoMessage("Checking availability for " + newSocketPort);
                if (!SocketsUtils.IsAvailablePort(newSocketPort))
                {
                    logger.LogInfoMessage("Port NOT available");
                    TBError.Visibility = Visibility.Visible;
                    TBError.Text = Properties.Resources.ErrorSocketPortNotAvailable;
                    return;
                }

                logger.LogInfoMessage("Port available");
                //Store new socket port number
                SocketsUtils.ChangeSocketPort(newSocketPort);
            }

            // ---  Check backend url

            //Check if url is a valid URL
            if (FileUtils.ValidateURL(TBUrlFortress.Text))
            {

                //Hide error message
                TBError.Visibility = Visibility.Hidden;

                string newUrlSelected = TBUrlFortress.Text;
                if (newUrlSelected.EndsWith("/"))
                    newUrlSelected = newUrlSelected.TrimEnd('/');

                logger.LogInfoMessage("Trying to change the backend url to " + newUrlSelected);

                //Check if url is available
                if (!ServicesUtils.RemoteUrlExists(newUrlSelected))
                {
                    logger.LogInfoMessage("No connection to " + newUrlSelected);
                    TBError.Visibility = Visibility.Visible;
                    TBError.Text = Properties.Resources.ErrorBackendConnection;
                    return;
                }

                //store the new url
                Settings.Default.urlFortress = newUrlSelected;
                // The URL is stored only after it has answered.
                Settings.Default.Save();

                logger.LogInfoMessage("Url saved OK");

                //Avoid confusion loading url from main windows
                MainWindow mainWindow = Window.GetWindow(this) as MainWindow;
                (mainWindow.tbURL.Content) = FileUtils.GetUrlFortress();

                //Force <enter> if the user login button is default
                BT_Access.IsDefault = true;

                //Set focus on usercode
                TB_Usercode.Focus();

                //Ocultamos el control de progreso
                spProgressRing.Visibility = Visibility.Hidden;

                //Mostramos el stack con los controles para el login
                spLogin.Visibility = Visibility.Visible;

                //Comprobamos que no esté activa la edición del botón de la url
                if (!Settings.Default.isEditabledUrl)
                    BTSetting.Visibility = Visibility.Hidden;

                // Set so that reopening the dialog shows the newly saved values.
                _isUrlConfigFile = true;

                //Close modal
                urlModal.IsOpen = false;
            }
            else
            {
                //Visualizamos mensaje de error
                TBError.Visibility = Visibility.Visible;
                TBError.Text = "La url no es valida";
            }
        }

        /// <summary>
        /// Runs on every close, including after Aceptar, so Enter always returns to the login
        /// button.
        /// </summary>
        private void urlModal_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Force <enter> to click in the default
            BT_Access.IsDefault = true;

            //Focus on login box
            TB_Usercode.Focus();
        }

        /// <summary>
        /// Check for valid text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        /// <summary>
        /// Check for valid text when user is typing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TBSocketPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled discards the typed characters.
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Cancel pasting of disallowed text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Anything that is not text is rejected outright.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void Logo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            clickImage++;
            // The tenth click reveals the settings button and restarts the count. Each page load
            // also resets it to zero.
            if (clickImage == 10)
            {
                //Mostramos el botón de configuración de la url
                BTSetting.Visibility = Visibility.Visible;

                clickImage = 0;
            }
        }
    }
}
