/*
 * Wraps the REST calls the desktop client makes to its backend: ping, OAuth2 authorization URLs,
 * token exchange, the user's certificate list, and the create, authorize and execute steps of a
 * signature. Each service method writes a new RestClient into the shared static field client and
 * then calls CheckProxyClient, which configures proxy settings on that same field, so the
 * assignment must come before the proxy call. Responses follow one pattern: 200 is deserialized
 * with Json.NET, 401 clears the stored login and navigates to the login page, and other statuses
 * are parsed as an ApiError and shown through MainWindow. Exceptions are logged and also routed to
 * the main window's error page. Callers get a default-constructed result object whenever a call
 * fails.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using FortressDesktop.Models;
using System.Net;
using FortressDesktop.Properties;
using System.Net.Cache;
using System.Windows.Controls;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Management;
using System.Net.NetworkInformation;
using DataFormat = RestSharp.DataFormat;

namespace FortressDesktop.Utils
{
    public class ServicesUtils
    {
        private static ILogger logger = new Logger(typeof(ServicesUtils));

        public const string scopeProfile = "profile";
        public const string scopeCertificate = "certificate";
        public const string scopeCertificates = "certificates";
        public const string scopeClient = "client";
        public const string scopeSignature = "signature";
        public const string scopeDesktop = "desktop";
        /// <summary>
        /// Path templates: {0} and {1} are filled with string.Format using user, certificate,
        /// signature or execution codes and then appended to the backend base URL.
        /// </summary>
        public const string uriCertificateList = "/api/v1/user/{0}/certificate/{1}";
        public const string uriCertificateLists = "/api/v1/user/{0}/certificate";
        public const string uriUserStatus = "/api/v1/user/{0}/status";
        public const string uriOauth2Auth = "/oauth2/v1/auth";
        public const string uriOauth2Token = "/oauth2/v1/token";
        public const string uriSignatureRequest = "/api/v1/signature";
        public const string uriSignatureExecute = "/api/v1/signature/{0}/execute";
        public const string uriSignatureAuthorize = "/api/v1/signature/{0}/authorize";
        public const string uriRemoveUserAuthCache = "/api/v1/user/{0}/removeAuthCache";
        public const string backendPing = "/api/v1/ping";
        /// <summary>
        /// Used both as the OAuth2 response_type value and as the form parameter name that carries
        /// the authorization code in GetTokenService.
        /// </summary>
        public const string responseTypeCode = "code";

        /// <summary>
        /// Shared by all service methods and replaced on every call; CheckProxyClient reads and
        /// modifies whichever client was stored last.
        /// </summary>
        static RestClient client;

        /// <summary>
        /// Sends a GET to urlBackend plus /api/v1/ping. Only HTTP 200 gives true; transport
        /// failures leave StatusCode at 0 and give false. The RestClient is a local variable, so
        /// the shared client field is not touched.
        /// </summary>
        public static bool BackendPing(string urlBackend)
        {
            // No ping if proxy has been detected
            try
            {
                
                if (Settings.Default.ProxyDetected)
                {
                    logger.LogInfoMessage("Proxy detected: No checking ping to server.");
                    return true;
                }

                string url = urlBackend + ServicesUtils.backendPing;
                RestClient client = new RestClient(url);
                RestRequest request = new RestRequest(Method.GET);
                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("*********************************");
                logger.LogInfoMessage("Ping to " + url);
                logger.LogInfoMessage("Ping status code: " + response.StatusCode.ToString());
                logger.LogInfoMessage("Ping IsSuccessful: " + response.IsSuccessful.ToString());
                logger.LogInfoMessage("Ping ResponseStatus: " + response.ResponseStatus.ToString());
                logger.LogInfoMessage("Ping Content: " + response.Content);
                logger.LogInfoMessage("Ping ErrorMessage: " + response.ErrorMessage);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    logger.LogInfoMessage("Ping successfully to " + urlBackend + ": " + response.StatusCode.ToString());
                    return true;
                }
                // Only reached on non-200 responses, so the closing separator is not logged after
                // a successful ping.
                logger.LogInfoMessage("*********************************");
            }
            catch (Exception e)
            {
                logger.LogError("Ping exception: " + e);
            }
            return false;
        }

        /// <summary>
        /// Only the user code is escaped with EscapeDataString; for example "a b&amp;c" becomes
        /// "a%20b%26c". Scope and client_id are appended as they are, and the redirect URI is
        /// escaped with EscapeUriString.
        /// </summary>
        public static string ComposeAuthUrl(string userCode, string scope)
        {
            return ((App)Application.Current).urlBackend + uriOauth2Auth +
                "?scope=" + scope +
                "&redirect_uri=" + Uri.EscapeUriString(Resources.redirect_uri) +
                "&response_type=" + responseTypeCode +
                "&client_id=" + Resources.client_id +
                "&user_code=" + Uri.EscapeDataString(userCode);
        }

        /// <summary>
        /// Builds the authorization URL for the signature flow with the fixed desktop scope and no
        /// response_type; the signature code is appended unescaped.
        /// </summary>
        public static string ComposeSignatureAuthUrl(string userCode, string signatureCode)
        {
            return ((App)Application.Current).urlBackend + uriOauth2Auth +
                "?signature_code=" + signatureCode +
                "&scope=" + scopeDesktop +
                "&client_id=" + Resources.client_id +
                "&redirect_uri=" + Uri.EscapeUriString(Resources.redirect_uri);
        }

        /// <summary>
        /// Must run after client has been assigned. WebClientUtil.CheckProxy runs before
        /// ProxyDetected is read; when a proxy is detected, its host, port and, if required,
        /// credentials are applied, and the stored password is decrypted with StringCipher using
        /// the stored passphrase.
        /// </summary>
        private static void CheckProxyClient()
        {
            // Check if proxy has been enable
            WebClientUtil.CheckProxy();

            if (Settings.Default.ProxyDetected)
            {
                client.Proxy = new System.Net.WebProxy(Settings.Default.ProxyHost, Settings.Default.ProxyPort);

                // If authentication is needed, set credentials
                if (Settings.Default.ProxyAuthRequired)
                {
                    var PassPhrase = Settings.Default.PassPhraseEncrypt;
                    client.Proxy.Credentials = new System.Net.NetworkCredential(Settings.Default.ProxyUser,
                        StringCipher.Decrypt(Settings.Default.ProxyPass, PassPhrase));
                }
            }
        }

        /// <summary>
        /// Exchanges an authorization code for a user token with the authorization_code grant and
        /// the certificates scope. On 200 the deserialized Token replaces the default result.
        /// Status 0 means no HTTP response was received, for example after the 10-second timeout;
        /// it shows a message box and sets errorTimeout so callers can tell a connection failure
        /// from other errors.
        /// </summary>
        public static Token GetTokenService(string authorizationCode)
        {
            logger.LogInfoMessage("Getting user token!");

            Token result = new Token();
            try
            {
                result.errorTimeout = false;
                string url = ((App)Application.Current).urlBackend + uriOauth2Token;
                logger.LogInfoMessage("Calling service: " + url);
                client = new RestClient(url);
                CheckProxyClient();
                // Aumentamos el timeout
                // set to 10s
                client.Timeout = 10000;

                RestRequest request = new RestRequest();
                request.Method = Method.POST;
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter(responseTypeCode, authorizationCode, ParameterType.GetOrPost);
                request.AddParameter("client_id", Resources.client_id, ParameterType.GetOrPost);
                request.AddParameter("client_secret", Resources.client_secret, ParameterType.GetOrPost);
                request.AddParameter("redirect_uri", Uri.EscapeUriString(Resources.redirect_uri), ParameterType.GetOrPost);
                request.AddParameter("scope", scopeCertificates, ParameterType.GetOrPost);
                request.AddParameter("grant_type", "authorization_code", ParameterType.GetOrPost);
                // NoCacheNoStore keeps the token response out of the HTTP cache.
                client.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    logger.LogInfoMessage("Response content received");
                    result = JsonConvert.DeserializeObject<Token>(response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    RedirectLoginPage();
                }
                else if ((int)response.StatusCode == 0)
                {
                    MessageBox.Show("Ha habido un problema al acceder al servicio. Por favor, inténtelo de nuevo");
                    result.errorTimeout = true;
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return result;
        }

        /// <summary>
        /// Fetches the user's certificates with a bearer token. On 200 the list is returned and the
        /// raw JSON is also saved through FileUtils. Both 401 and 407 are reported to the caller as
        /// result.error with errorCodeUnauthorized instead of a redirect; other statuses go to the
        /// error page.
        /// </summary>
        public static Certificates GetCertificateListsService(string userCode, string access_token)
        {
            Certificates result = new Certificates();
            logger.LogInfoMessage("Entry to GetCertificateListsService");
            try
            {
                string url = ((App)Application.Current).urlBackend + string.Format(uriCertificateLists, userCode);
                logger.LogInfoMessage("Calling service: " + url);
                client = new RestClient(url);
                CheckProxyClient();
           
                RestRequest request = new RestRequest();
                request.Method = Method.GET;
                request.AddHeader("Authorization", "Bearer " + access_token);
                request.AddHeader("Accept", "application/json");
                request.RequestFormat = DataFormat.Json;

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    List<Certificate> objResponse = JsonConvert.DeserializeObject<List<Certificate>>(response.Content);
                    result.certificates = new List<Certificate>();
                    result.certificates.AddRange(objResponse);
                    FileUtils.SaveCertificates(response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.ProxyAuthenticationRequired)
                {
                    ErrorResponse error = new ErrorResponse();
                    error.code = Settings.Default.errorCodeUnauthorized;
                    result.error = error;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    ErrorResponse error = new ErrorResponse();
                    error.code = Settings.Default.errorCodeUnauthorized;
                    result.error = error;
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return result;
        }

        /// <summary>
        /// Creates a signature request by posting the body built by ComposeSignRequest. On 200 the
        /// deserialized SignRequestResponse is returned. Both 401 and 404 clear the login and
        /// navigate to the login page.
        /// </summary>
        public static SignRequestResponse SignRequest(string certificateCode, string access_token, string algID, string url, string path, string documentB64)
        {
            SignRequestResponse result = new SignRequestResponse();
            try
            {
                string urlComplete = ((App)Application.Current).urlBackend + uriSignatureRequest;
                logger.LogInfoMessage("Calling service: " + urlComplete);
                client = new RestClient(urlComplete);
                CheckProxyClient();
                

                RestRequest request = new RestRequest();
                request.Method = Method.POST;
                request.AddHeader("Authorization", "Bearer " + access_token);
                request.AddHeader("Accept", "application/json");
                request.RequestFormat = DataFormat.Json;
                request.AddJsonBody(ComposeSignRequest(certificateCode, algID, url, path, documentB64));
                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<SignRequestResponse>(response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.NotFound)
                {
                    RedirectLoginPage();
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return result;
        }

        /// <summary>
        /// Requests an application token with the client_credentials grant and the client scope; no
        /// user code is sent. UserExists and UserRemoveAuthCache use it for their bearer header,
        /// and no explicit timeout is set here.
        /// </summary>
        public static Token GetTokenClient()
        {
            Token result = new Token();
            try
            {
                string url = ((App)Application.Current).urlBackend + uriOauth2Token;
                client = new RestClient(url);
                logger.LogInfoMessage("Calling service: " + url);
                CheckProxyClient();
                
                RestRequest request = new RestRequest();
                request.Method = Method.POST;
                request.AddHeader("Accept", "application/json");
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                request.RequestFormat = DataFormat.Json;
                request.AddParameter("client_id", Resources.client_id, ParameterType.GetOrPost);
                request.AddParameter("client_secret", Resources.client_secret, ParameterType.GetOrPost);
                request.AddParameter("redirect_uri", Uri.EscapeUriString(Resources.redirect_uri), ParameterType.GetOrPost);
                request.AddParameter("scope", scopeClient, ParameterType.GetOrPost);
                request.AddParameter("grant_type", "client_credentials", ParameterType.GetOrPost);

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    result = JsonConvert.DeserializeObject<Token>(response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    RedirectLoginPage();
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return result;
        }

        /// <summary>
        /// Builds a request with exactly one signature configuration carrying the Base64 document,
        /// the DESKTOP signature type and the desktop details. The algorithm is prefixed with RSA_,
        /// so "SHA256" becomes "RSA_SHA256"; a null or empty algID leaves it unset. IP and device
        /// come from the App instance, and the user code comes from settings rather than a
        /// parameter.
        /// </summary>
        private static SignRequest ComposeSignRequest(string certificateCode, string algID, string url, string path, string documentB64)
        {
            logger.LogInfoMessage("ComposeSignRequest called");
            SignRequest result = new SignRequest();
            List<SignRequest.SignatureConfiguration> lsc = new List<SignRequest.SignatureConfiguration>();
            SignRequest.SignatureConfiguration sc = new SignRequest.SignatureConfiguration();

            SignRequest.Document d = new SignRequest.Document();
            d.bytesB64 = documentB64;
            sc.document = d;
            sc.signatureType = "DESKTOP";

            if (!string.IsNullOrEmpty(algID))
            {
                sc.signatureAlgorithm = "RSA_" + algID;
            }

            SignRequest.DesktopConfiguration dc = new SignRequest.DesktopConfiguration();
            dc.url = url;
            dc.path = path;
            var app = ((App)Application.Current);
            dc.ip = app.localIP;
            dc.device = app.machineID;
            sc.desktopConfiguration = dc;

            lsc.Add(sc);
            result.signatureConfigurations = lsc;
            result.userCode = Settings.Default.userCode;
            result.certificateCode = certificateCode;
            logger.LogInfoMessage("json OK. Returning it");
            return result;
        }

        /// <summary>
        /// Executes the signature identified by app.exeCode with app.signAccessToken. alreadySign
        /// is set before deserializing, so it is true after any 200, even if the body then fails to
        /// parse.
        /// </summary>
        public static List<SignExecResponse> SignExecution()
        {
            List<SignExecResponse> result = new List<SignExecResponse>();
            try
            {
                var app = ((App)Application.Current);
                string url = app.urlBackend + string.Format(uriSignatureExecute, app.exeCode);
                client = new RestClient(url);
                logger.LogInfoMessage("Calling service SignExecution: " + url);
                CheckProxyClient();
                

                RestRequest request = new RestRequest();
                request.Method = Method.POST;
                request.AddHeader("Authorization", "Bearer " + app.signAccessToken);
                request.AddHeader("Accept", "application/json");
                // authCache=true to signature authorization in backend
                request.AddQueryParameter("authCache", "true");

                request.RequestFormat = DataFormat.Json;

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    app.alreadySign = true;
                    result = JsonConvert.DeserializeObject<List<SignExecResponse>>(response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    RedirectLoginPage();
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return result;
        }

        /// <summary>
        /// Posts app.authCacheCode to authorize app.signatureCode. Only HTTP 200 gives true. Unlike
        /// the other calls, failures are not logged or redirected: other statuses and any exception
        /// simply return false.
        /// </summary>
        public static bool SignAuthorize()
        {
            try
            {
                App app = (App)Application.Current;
                string url = app.urlBackend + string.Format(uriSignatureAuthorize, app.signatureCode);
                client = new RestClient(url);
                logger.LogInfoMessage("Calling service SignAuthorize: " + url);
                CheckProxyClient();
                

                RestRequest request = new RestRequest(){Method = Method.POST, RequestFormat = DataFormat.Json};
                AuthorizeSignatureRequest authorizeSignatureRequest = new AuthorizeSignatureRequest { authCacheCode = app.authCacheCode };
                request.AddHeader("Authorization", "Bearer " + app.signAccessToken);
                request.AddHeader("Accept", "application/json");
                request.AddJsonBody(authorizeSignatureRequest);

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);

                return (response.StatusCode == HttpStatusCode.OK);
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Gets a client token first, then checks the user's status at the given urlBackend, while
        /// the token itself comes from the App's backend URL. Only 200 gives true; any other status
        /// returns false without a redirect, and only exceptions reach the error page.
        /// </summary>
        public static bool UserExists(string userCode, string urlBackend)
        {
            logger.LogInfoMessage("Check if user " + userCode + " exists");
            // Called outside the try block; GetTokenClient handles its own failures and returns a
            // default Token.
            Token tokenClient = GetTokenClient();
            try
            {
                tokenClient.errorTimeout = false;
                string url = urlBackend + string.Format(uriUserStatus, userCode);
                logger.LogInfoMessage("Calling service: " + url);
                client = new RestClient(url);
                CheckProxyClient();

                // Aumentamos el timeout
                // set to 10s
                client.Timeout = 10000;

                RestRequest request = new RestRequest();
                request.Method = Method.GET;
                request.AddHeader("Authorization", "Bearer " + tokenClient.access_token);
                request.AddHeader("Accept", "application/json");
                client.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
            return false;
        }

        /// <summary>
        /// Sends a DELETE for the user's auth cache with a client token. On 200 the response is
        /// only logged; other statuses follow the same handling as GetTokenService.
        /// </summary>
        public static void UserRemoveAuthCache(string userCode)
        {

            logger.LogInfoMessage("Remove user auth cache");
            Token tokenClient = GetTokenClient();
            try
            {
                tokenClient.errorTimeout = false;
                string url = ((App)Application.Current).urlBackend + string.Format(uriRemoveUserAuthCache, userCode);
                logger.LogInfoMessage("Calling service: " + url);
                client = new RestClient(url);
                CheckProxyClient();

                // Aumentamos el timeout
                // set to 10s
                client.Timeout = 10000;

                RestRequest request = new RestRequest();
                request.Method = Method.DELETE;
                request.AddHeader("Authorization", "Bearer " + tokenClient.access_token);
                request.AddHeader("Accept", "application/json");
                client.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);

                IRestResponse response = client.Execute(request);
                logger.LogInfoMessage("Response status code: " + response.StatusCode);
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    logger.LogInfoMessage("Response content: " + response.Content);
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    RedirectLoginPage();
                }
                else if ((int)response.StatusCode == 0)
                {
                    MessageBox.Show("Ha habido un problema al acceder al servicio. Por favor, inténtelo de nuevo");
                    tokenClient.errorTimeout = true;
                }
                else
                {
                    logger.LogInfoMessage("Uncontrolled response. Redirect to error page: " + response.Content);
                    RedirectErrorPage(response.Content);
                }
            }
            catch (Exception e)
            {
                logger.LogError(PageUtils.GetAllFootprints(e));
                ((MainWindow)Window.GetWindow(Application.Current.MainWindow)).RedirectErrorPage(e);
            }
        }

        /// <summary>
        /// Delegates to BackendPing, so /api/v1/ping is appended to url, and the result is true
        /// without any request when a proxy is detected.
        /// </summary>
        public static bool RemoteUrlExists(string url)
        {
            logger.LogInfoMessage("Checking if url exist: " + url);
            return ServicesUtils.BackendPing(url);
        }

        /// <summary>
        /// Expects the body to be an ApiError JSON. If its error matches the configured
        /// invalid-token code, ignoring case, the window is shown on the login page without
        /// clearing stored settings; otherwise the error page shows "error: error_description", for
        /// example "X: Y".
        /// </summary>
        private static void RedirectErrorPage(string error)
        {
            ApiError errorObj = new ApiError();
            errorObj = JsonConvert.DeserializeObject<ApiError>(error);
            MainWindow window = (MainWindow)Window.GetWindow(Application.Current.MainWindow);
            if (errorObj.error.ToUpper().Equals(Settings.Default.errorCodeTokenInvalid.ToUpper()))
            {
                window.ShowWindow();
                window.FrameContentPage.NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.Relative));
            }
            else
            {
                window.RedirectErrorPage(errorObj.error + ": " + errorObj.error_description);
            }
            
        }

        /// <summary>
        /// Clears the stored user token, access token and logged-in flag and calls Save before
        /// navigating, so the logout also persists to later sessions.
        /// </summary>
        private static void RedirectLoginPage()
        {
            // Hay que redirigir a la página de login
            Settings.Default.userToken = string.Empty;
            Settings.Default.accessToken = string.Empty;
            Settings.Default.userLogged = false;
            Settings.Default.Save();
            MainWindow window = (MainWindow)Window.GetWindow(Application.Current.MainWindow);
            window.ShowWindow();
            window.FrameContentPage.NavigationService.Navigate(new Uri("Pages/Login.xaml", UriKind.Relative));
        }
    }
}
