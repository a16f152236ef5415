// Stand-in for CefSharp.Wpf, which is not served here: WPF's own WebBrowser in place of the
// embedded Chromium, with the two members that the program uses.
using System;
using System.Windows.Controls;

namespace CefSharp
{
    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Address of the page that has finished loading.
        /// </summary>
        public string Url { get; private set; }
    }
}

namespace CefSharp.Wpf
{
    public class ChromiumWebBrowser : ContentControl
    {
        private readonly WebBrowser browser = new WebBrowser();
        private string address;

        /// <summary>
        /// Raised each time a page, a redirect's target included, has finished loading.
        /// </summary>
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public ChromiumWebBrowser()
        {
            Content = browser;
            browser.LoadCompleted += (sender, e) => FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(e.Uri.AbsoluteUri));
        }

        /// <summary>
        /// Setting it navigates to the address.
        /// </summary>
        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                browser.Navigate(value);
            }
        }
    }
}
