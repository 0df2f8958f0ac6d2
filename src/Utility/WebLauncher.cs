/*
 * Opens web addresses for the shell and tests whether a site's host accepts connections, logging
 * the failures it catches and returning false.
 */
namespace HP.UIShell.Utility
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Net.Sockets;
    using Caliburn.Micro;

    [Export(typeof(IWebLauncher))]
    public class WebLauncher : IWebLauncher
    {
        private static readonly ILog Log = LogManager.GetLog(typeof(WebLauncher));

        public bool LaunchSite(string url)
        {
            try
            {
                // The shell opens the URL with the user's default browser.
                Process.Start(url);
                return true;
            }
            catch (Win32Exception exception)
            {
                Log.Error(exception);
                return false;
            }
        }

        public bool CanConnectToSite(string url)
        {
            // new Uri throws for a relative or malformed URL, outside the try. For an https
            // address without a port, Port is 443.
            Uri uri = new Uri(url);
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Opening and at once closing a TCP connection shows only that the host and
                    // port accept connections; no request is sent.
                    client.Connect(uri.Host, uri.Port);
                }
                return true;
            }
            catch (SocketException exception)
            {
                Log.Error(exception);
                return false;
            }
        }
    }
}
