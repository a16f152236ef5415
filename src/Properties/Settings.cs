/*
 * Holds the application's per-user settings as typed properties over the key-value store of
 * ApplicationSettingsBase, reached through one shared instance exposed by Default. Each getter
 * reads the base indexer with a string key equal to the property name and casts the returned
 * object to the declared type, and each setter writes the same key. When no stored user value
 * exists, the base class takes the text in DefaultSettingValueAttribute and converts it to the
 * property type. Setters only change the value in memory; it is written to the user's
 * configuration file when Save on the base class is called.
 */
namespace FortressDesktop.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Created once, on first use of the class, and shared by every caller that goes through
        /// Default, so a value set in one place is seen everywhere in the process. Synchronized is
        /// declared to return SettingsBase, which is why the result is cast back to Settings; it
        /// makes indexer access synchronized for use from several threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// Keeps no state of its own: every value lives in the base class property collection,
        /// which the base builds from the attributed properties of this class.
        /// </summary>
        public Settings() {
        }
        
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        
        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        /// <summary>
        /// Returns the shared instance from the static field. A Settings made with the public
        /// constructor is a separate object, so its unsaved changes are not visible through
        /// Default, and the reverse also holds.
        /// </summary>
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The indexer key must match the property name exactly, because the base registers each
        /// setting under its property name and an unknown key throws
        /// SettingsPropertyNotFoundException. Renaming a property therefore means changing the
        /// string in both accessors. userToken, accessToken and userCode are stored per user and
        /// have separate keys.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string userToken {
            get {
                // The indexer returns object, so the cast is needed; a string value or null passes
                // it.
                return ((string)(this["userToken"]));
            }
            set {
                // Writing through the indexer raises the base SettingChanging event before the
                // store changes, and a handler for that event can cancel the write.
                this["userToken"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string accessToken {
            get {
                return ((string)(this["accessToken"]));
            }
            set {
                this["accessToken"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string userCode {
            get {
                return ((string)(this["userCode"]));
            }
            set {
                this["userCode"] = value;
            }
        }
        
        /// <summary>
        /// The default text False is converted to the bool false on first read. The getter unboxes,
        /// so the stored object must be a bool, which the typed setter ensures.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool messageMinimized {
            get {
                return ((bool)(this["messageMinimized"]));
            }
            set {
                this["messageMinimized"] = value;
            }
        }
        
        /// <summary>
        /// Worked example: with no saved user value, the base converts the default text 42417 to
        /// the int 42417 and the getter unboxes it. socketIP and socketPort are separate keys, so
        /// changing one leaves the other at its stored or default value. No range check is made
        /// here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("42417")]
        public int socketPort {
            get {
                return ((int)(this["socketPort"]));
            }
            set {
                this["socketPort"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string socketIP {
            get {
                return ((string)(this["socketIP"]));
            }
            set {
                this["socketIP"] = value;
            }
        }
        
        /// <summary>
        /// Works like the other flags: false from its default until a user value is saved.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool isEditabledUrl {
            get {
                return ((bool)(this["isEditabledUrl"]));
            }
            set {
                this["isEditabledUrl"] = value;
            }
        }
        
        /// <summary>
        /// emailFrom, emailSubjectError, emailToError and bbcEmailToError are plain text settings.
        /// This class does not check address format, so any string set here comes back unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("envios@vendor.example")]
        public string emailFrom {
            get {
                return ((string)(this["emailFrom"]));
            }
            set {
                this["emailFrom"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("error issue")]
        public string emailSubjectError {
            get {
                return ((string)(this["emailSubjectError"]));
            }
            set {
                this["emailSubjectError"] = value;
            }
        }
        
        /// <summary>
        /// smtpHost and smtpPort are stored independently of each other and of the other mail
        /// settings, so updating the host does not reset the port.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("email-smtp.us-west-2.amazonaws.com")]
        public string smtpHost {
            get {
                return ((string)(this["smtpHost"]));
            }
            set {
                this["smtpHost"] = value;
            }
        }
        
        /// <summary>
        /// Default text 465 converts to int 465; any int passed to the setter is stored without a
        /// range check.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("465")]
        public int smtpPort {
            get {
                return ((int)(this["smtpPort"]));
            }
            set {
                this["smtpPort"] = value;
            }
        }
        
        /// <summary>
        /// smtpUser and smtpPassword are returned exactly as stored; this class does no encoding or
        /// decoding on them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SMTP_USER_PLACEHOLDER")]
        public string smtpUser {
            get {
                return ((string)(this["smtpUser"]));
            }
            set {
                this["smtpUser"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SMTP_PASSWORD_PLACEHOLDER")]
        public string smtpPassword {
            get {
                return ((string)(this["smtpPassword"]));
            }
            set {
                this["smtpPassword"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("soporte@vendor.example")]
        public string emailToError {
            get {
                return ((string)(this["emailToError"]));
            }
            set {
                this["emailToError"] = value;
            }
        }
        
        /// <summary>
        /// Holds text, so any code that compares a response value against it has to compare
        /// strings.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("invalid_token")]
        public string errorCodeTokenInvalid {
            get {
                return ((string)(this["errorCodeTokenInvalid"]));
            }
            set {
                this["errorCodeTokenInvalid"] = value;
            }
        }
        
        /// <summary>
        /// Declared as string even though its default is numeric. The getter casts to string, so
        /// comparing it with an integer status code needs a conversion first; for example, the int
        /// 401 must be turned into the text 401 before the comparison.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("401")]
        public string errorCodeUnauthorized {
            get {
                return ((string)(this["errorCodeUnauthorized"]));
            }
            set {
                this["errorCodeUnauthorized"] = value;
            }
        }
        
        /// <summary>
        /// ProxyUser, ProxyPass, ProxyUserTemp and ProxyPassTemp are four distinct keys. Writing
        /// the Temp pair never changes the other pair, so any copy from one pair to the other has
        /// to be made by callers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUser {
            get {
                return ((string)(this["ProxyUser"]));
            }
            set {
                this["ProxyUser"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPass {
            get {
                return ((string)(this["ProxyPass"]));
            }
            set {
                this["ProxyPass"] = value;
            }
        }
        
        /// <summary>
        /// Returned as stored; this class performs no encryption or decryption with it.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PASSPHRASE_PLACEHOLDER")]
        public string PassPhraseEncrypt {
            get {
                return ((string)(this["PassPhraseEncrypt"]));
            }
            set {
                this["PassPhraseEncrypt"] = value;
            }
        }
        
        /// <summary>
        /// Independent of ProxyUser. Saving settings also persists whatever value this key holds at
        /// that moment.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUserTemp {
            get {
                return ((string)(this["ProxyUserTemp"]));
            }
            set {
                this["ProxyUserTemp"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPassTemp {
            get {
                return ((string)(this["ProxyPassTemp"]));
            }
            set {
                this["ProxyPassTemp"] = value;
            }
        }
        
        /// <summary>
        /// ProxyDetected, ProxyHost, ProxyPort and ProxyAuthRequired are saved as separate keys,
        /// and nothing in this class keeps them consistent with each other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ProxyDetected {
            get {
                return ((bool)(this["ProxyDetected"]));
            }
            set {
                this["ProxyDetected"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyHost {
            get {
                return ((string)(this["ProxyHost"]));
            }
            set {
                this["ProxyHost"] = value;
            }
        }
        
        /// <summary>
        /// Default text 0 converts to the int 0. A stored value is read back with an unboxing cast,
        /// so it has to be an int.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProxyPort {
            get {
                return ((int)(this["ProxyPort"]));
            }
            set {
                this["ProxyPort"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to false and is stored apart from the proxy credential keys, so it can be true
        /// while those keys hold any value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ProxyAuthRequired {
            get {
                return ((bool)(this["ProxyAuthRequired"]));
            }
            set {
                this["ProxyAuthRequired"] = value;
            }
        }
        
        /// <summary>
        /// Stored as one opaque string; any structure inside it is interpreted outside this class.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string activates {
            get {
                return ((string)(this["activates"]));
            }
            set {
                this["activates"] = value;
            }
        }
        
        /// <summary>
        /// urlFortress and urlFortressAlt are separate keys with different defaults, and this class
        /// does not choose between them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://fortress.clientsign.example/fortress")]
        public string urlFortress {
            get {
                return ((string)(this["urlFortress"]));
            }
            set {
                this["urlFortress"] = value;
            }
        }
        
        /// <summary>
        /// Returned as stored; this class does not check that the text forms a valid URL.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://descargas.vendor.example/fortress/img/clientsign-logo.png")]
        public string UrlLogoEmailError {
            get {
                return ((string)(this["UrlLogoEmailError"]));
            }
            set {
                this["UrlLogoEmailError"] = value;
            }
        }
        
        /// <summary>
        /// Separate from emailToError, so a value set here does not change the main recipient key.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string bbcEmailToError {
            get {
                return ((string)(this["bbcEmailToError"]));
            }
            set {
                this["bbcEmailToError"] = value;
            }
        }
        
        /// <summary>
        /// userLogged and autoLoginActive are independent flags that both default to false; setting
        /// one leaves the other unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool userLogged {
            get {
                return ((bool)(this["userLogged"]));
            }
            set {
                this["userLogged"] = value;
            }
        }
        
        /// <summary>
        /// urlTestProxy holds a full URL with a scheme, while urlTestProxyHost holds only a host
        /// name. The two defaults differ in form, and changing one does not update the other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://www.google.com")]
        public string urlTestProxy {
            get {
                return ((string)(this["urlTestProxy"]));
            }
            set {
                this["urlTestProxy"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("www.google.com")]
        public string urlTestProxyHost {
            get {
                return ((string)(this["urlTestProxyHost"]));
            }
            set {
                this["urlTestProxyHost"] = value;
            }
        }
        
        /// <summary>
        /// The default contains an environment-variable token and doubled backslashes. The getter
        /// returns the text as stored, so expanding the token and normalizing the path are left to
        /// callers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("%AppData%\\\\Vendor\\\\clientsign")]
        public string pathJsonFolder {
            get {
                return ((string)(this["pathJsonFolder"]));
            }
            set {
                this["pathJsonFolder"] = value;
            }
        }
        
        /// <summary>
        /// urlLastestVersion and urlDownloadApp are separate keys, so moving the download location
        /// means updating both.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://descargas.vendor.example/fortress/desktop/clientsign/lastestV.json")]
        public string urlLastestVersion {
            get {
                return ((string)(this["urlLastestVersion"]));
            }
            set {
                this["urlLastestVersion"] = value;
            }
        }
        
        /// <summary>
        /// The default ends in a slash, so appending appFileName or appFileName32 to it needs no
        /// extra separator.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://descargas.vendor.example/fortress/desktop/clientsign/")]
        public string urlDownloadApp {
            get {
                return ((string)(this["urlDownloadApp"]));
            }
            set {
                this["urlDownloadApp"] = value;
            }
        }
        
        /// <summary>
        /// appFileName and appFileName32 differ only in the architecture suffix of their defaults;
        /// which one applies is decided by callers.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("clientsign-hsm-centralizado-desktop-x64.exe")]
        public string appFileName {
            get {
                return ((string)(this["appFileName"]));
            }
            set {
                this["appFileName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("clientsign-hsm-centralizado-desktop-x86.exe")]
        public string appFileName32 {
            get {
                return ((string)(this["appFileName32"]));
            }
            set {
                this["appFileName32"] = value;
            }
        }
        
        /// <summary>
        /// Stored URL text, returned without validation, like the other address settings.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.vendor.example/fortress/es/backlog-desktop/")]
        public string urlLogback {
            get {
                return ((string)(this["urlLogback"]));
            }
            set {
                this["urlLogback"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://fortress-cl.clientsign.example/fortress")]
        public string urlFortressAlt {
            get {
                return ((string)(this["urlFortressAlt"]));
            }
            set {
                this["urlFortressAlt"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to false until a user value is saved.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool activeSendLog {
            get {
                return ((bool)(this["activeSendLog"]));
            }
            set {
                this["activeSendLog"] = value;
            }
        }
        /// <summary>
        /// Defaults to false and is kept apart from the stored tokens, so clearing a token does not
        /// turn this flag off.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool autoLoginActive {
            get {
                return ((bool)(this["autoLoginActive"]));
            }
            set {
                this["autoLoginActive"] = value;
            }
        }
        
        /// <summary>
        /// Default text 2 converts to the int 2. No bound is enforced here, so zero or negative
        /// values passed to the setter are stored as given.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int numDefaultActiveCert {
            get {
                return ((int)(this["numDefaultActiveCert"]));
            }
            set {
                this["numDefaultActiveCert"] = value;
            }
        }
        
        /// <summary>
        /// Defaults to false. Like every setting here, a new value stays only in memory until Save
        /// is called on the instance.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool isUpgradeAllow {
            get {
                return ((bool)(this["isUpgradeAllow"]));
            }
            set {
                this["isUpgradeAllow"] = value;
            }
        }
    }
}
