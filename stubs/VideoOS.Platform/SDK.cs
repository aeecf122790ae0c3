// Stand-in for the host SDK (VideoOS.Platform.SDK): start-up and login of a stand-alone program. The
// server at http://localhost answers when the site folder (MIP_SITE) exists.
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace VideoOS.Platform.SDK
{
    public static class Environment
    {
        public static void Initialize()
        {
        }

        /// <summary>
        /// This stub ignores the address and the credential and keeps nothing, whereas the SDK's
        /// AddServer registers the server and credential that Login then uses.
        /// </summary>
        public static void AddServer(Uri serverUri, NetworkCredential credential, bool masterOnly)
        {
        }

        /// <summary>
        /// This stub succeeds only for a loopback address while the MIP_SITE folder exists, and it
        /// checks no credentials, unlike the SDK's Login, which connects to the server.
        /// </summary>
        public static void Login(Uri serverUri, bool masterOnly)
        {
            if (!serverUri.IsLoopback || !Site.Exists)
                throw new Platform.ServerNotFoundMIPException("no server answers at " + serverUri);
        }
    }
}

namespace VideoOS.Platform.SDK.Media
{
    public static class Environment
    {
        public static void Initialize()
        {
        }
    }
}

namespace VideoOS.Platform.SDK.Platform
{
    public class ServerNotFoundMIPException : Exception
    {
        public ServerNotFoundMIPException(string message) : base(message)
        {
        }
    }

    public class InvalidCredentialsMIPException : Exception
    {
    }
}

namespace VideoOS.Platform.SDK.UI.LoginDialog
{
    /// <summary>
    /// Address field and Connect; on success the delegate gets true and the dialog closes.
    /// </summary>
    public class DialogLoginForm : Form
    {
        public delegate void SetLoginResultDelegate(bool connected);

        private readonly SetLoginResultDelegate _setLoginResult;
        private readonly TextBox _address = new TextBox { Text = "http://localhost", Location = new Point(80, 20), Width = 220 };
        private readonly Label _error = new Label { Location = new Point(12, 90), Size = new Size(290, 40), ForeColor = Color.Red };

        public DialogLoginForm(SetLoginResultDelegate setLoginResult)
        {
            _setLoginResult = setLoginResult;
            Text = "Login";
            ClientSize = new Size(320, 140);
            var connect = new Button { Text = "Connect", Location = new Point(225, 55) };
            connect.Click += Connect;
            AcceptButton = connect;
            Controls.Add(new Label { Text = "Address:", Location = new Point(12, 23), AutoSize = true });
            Controls.Add(_address);
            Controls.Add(connect);
            Controls.Add(_error);
        }

        private void Connect(object sender, EventArgs e)
        {
            try
            {
                var uri = new Uri(_address.Text);
                Environment.AddServer(uri, CredentialCache.DefaultNetworkCredentials, false);
                Environment.Login(uri, false);
            }
            catch (Exception ex)
            {
                _error.Text = ex.Message;
                return;
            }
            _setLoginResult(true);
            Close();
        }
    }
}
