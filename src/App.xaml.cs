/*
 * Starts the desktop client: it first hooks handlers for exceptions left unhandled on the UI
 * thread, in the app domain and in unobserved tasks, then logs the version and settings and stores
 * the machine and backend details in public properties. It then asks SocketsUtils for ports. With
 * none it warns and shuts down, and when PageUtils reports a process already running in the same
 * session it also warns and shuts down. Otherwise it opens a socket server on the first port,
 * passes the second to BrowserUtils, checks the arguments for "auto=true" and only then runs the
 * base startup. Each exception handler sends error text to the main window's error page.
 */
using FortressDesktop.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace FortressDesktop {
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Logger tagged with the App type, shared by startup and GetArguments.
        /// </summary>
        private ILogger logger = new Logger(typeof(App));

        /// <summary>
        /// Public state kept on the application object. OnStartup fills cancelProcessFlag, localIP,
        /// machineID, urlBackend, currentSocketPort, isSystem and activateCertificates; the other
        /// properties keep their defaults here.
        /// </summary>
        public string userCode { get; set; }
        public string authorizationCode { get; set; }
        public string signatureCode { get; set; }
        public string authCacheCode { get; set; }
        public string exeCode { get; set; }
        public string signAccessToken { get; set; }
        public string[] signHashParts { get; set; }
        public string urlSign { get; set; }
        public Boolean alreadySign { get; set; }
        public Boolean isUpgradeMandatory { get; set; }
        public String urlDownload { get; set; }
        public bool isSystem { get; set; }
        public String localIP { get; set; }
        public String machineID { get; set; }
        public int currentSocketPort { get; set; }
        public String urlBackend { get; set; }
        public Boolean cancelProcessFlag { get; set; }
        public Boolean activateCertificates { get; set; }
        protected override void OnStartup(StartupEventArgs e)
        {
            // Register global exception handlers
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            // The handlers are registered before any other startup work so that exceptions raised
            // by the network, file and socket calls below can already reach them.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);

            // The empty message acts as a separator between this run and earlier entries in the
            // log.
            logger.LogInfoMessage("");
            logger.LogInfoMessage("----------- " + FortressDesktop.Properties.Resources.TitleApp + "  initialized --------------");
            logger.LogInfoMessage("----------- Current version: " + PageUtils.GetCurrentVersion() + " --------------");
            logger.LogInfoMessage("----------- Client ID: " + FortressDesktop.Properties.Resources.client_id + " --------------");
            logger.LogInfoMessage("----------- isEditabledUrl: " + Convert.ToString(FortressDesktop.Properties.Settings.Default.isEditabledUrl) + " --------------");
            this.cancelProcessFlag = false;
            localIP = WebClientUtil.GetCurrentLocalIP();
            machineID = WebClientUtil.GetMachineID();
            this.urlBackend = FileUtils.GetUrlFortress();
            logger.LogInfoMessage("----------- Current active backend: " + this.urlBackend + " --------------");

            bool isProcessRunningSameSession = PageUtils.IsProcessRunningSameSession();
            List<int> sockets = SocketsUtils.GetSocketPortForUser();
            // An empty port list ends startup at once, and the return keeps the code below from
            // indexing sockets[0].
            if (sockets.Count == 0)
            {
                logger.LogInfoMessage("Error getting socket port for communication");
                MessageBox.Show("Ha habido un problema de comunicación con el servidor. Por favor, inténtelo más tarde y si el problema persiste contacte con su administrador para solventar el problema", "ERROR");
                logger.LogInfoMessage("App closing");
                Application.Current.Shutdown();
                return;
            }
            else {
                // Unlike the empty-list branch, this one has no return. The
                // !isProcessRunningSameSession test below is what keeps a second instance from
                // starting servers after Shutdown is requested.
                if (isProcessRunningSameSession)
                {
                    // The text calls the port unavailable, but this branch is taken because of the
                    // same-session process check, not because of a test on the port.
                    logger.LogInfoMessage("Port " + sockets[0] + "is not available");
                    string titleApp = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
                    MessageBox.Show("Parece que " + titleApp + " ya está iniciada. Por favor, compruebe la barra de tareas.", "Aviso");
                    logger.LogInfoMessage("App closing");
                    Application.Current.Shutdown();
                }
            }
            if (!isProcessRunningSameSession)
            {

                // The server is started before listening begins. The first port is also kept in
                // currentSocketPort, and the second port goes to BrowserUtils.
                SocketsUtils.StartServer(sockets[0]);
                SocketsUtils.StartListening();
                this.currentSocketPort = sockets[0];
                BrowserUtils.StartSockets(sockets[1]);

                var arg = GetArguments(e);
                this.isSystem = false;
                // Every argument is scanned, so "auto=true" counts at any position. The match is
                // exact and case-sensitive, so "Auto=true" leaves isSystem false.
                for(int i = 0; i != e.Args.Length; ++i)
                {
                    if (e.Args[i] == "auto=true")
                    {
                        logger.LogInfoMessage("Application started by system");
                        this.isSystem = true;
                    }
                }
                // activateCertificates is the negation of FileUtils.ExitJson(). base.OnStartup
                // runs only on this path, so an instance that is shutting down never reaches it.
                this.activateCertificates = !FileUtils.ExitJson();
                base.OnStartup(e);
            }
        }

        /// <summary>
        /// Returns the first command-line argument, or "" when there are none; any exception is
        /// logged and also yields "". For example, the args ["auto=true", "x"] give "auto=true".
        /// </summary>
        private string GetArguments(StartupEventArgs e)
        {
            string strArgs = "";
            try
            {
                if (e.Args.Length != 0)
                {
                    strArgs = e.Args[0];

                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }

            return strArgs;
        }
        /// <summary>
        /// The error page gets the full exception text here, as from the AppDomain handler: the
        /// aggregate exception was never thrown, so it has no stack trace of its own. Both can run
        /// off the UI thread, so the main window is looked up through the dispatcher; before it
        /// exists there is no error page to show.
        /// </summary>
        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            var mainWindow = Dispatcher.Invoke(() => Application.Current.MainWindow as MainWindow);
            mainWindow?.RedirectErrorPage(e.Exception.ToString());
        }
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var mainWindow = Dispatcher.Invoke(() => Application.Current.MainWindow as MainWindow);
            mainWindow?.RedirectErrorPage(e.ExceptionObject.ToString());
        }

        void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Read directly, without the dispatcher, because this event is raised on the UI
            // thread. Only the stack trace reaches the error page here, not the exception message
            // or type.
            var mainWindow = (Application.Current.MainWindow as MainWindow);
            mainWindow?.RedirectErrorPage(e.Exception.StackTrace.ToString());
            // Handled once the error page shows, so the program goes on and it can be used; before
            // the main window exists the exception still ends the program.
            e.Handled = mainWindow != null;
        }
    }
}
