/*
 * The dialog copies UtilWeb's static proxy fields into its controls when constructed, and writes
 * them back only after OK's checks pass. Cancel closes with UtilWeb unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MyUtilSpace
{
    // Edits UtilWeb's proxy settings; OK checks and stores them.
    public class ProxyInfoDlg2 : Form
    {
        private CheckBox checkBoxUseProxy;
        private Label labelAddress;
        private TextBox textBoxAddress;
        private Label labelPort;
        private TextBox textBoxPort;
        private Label labelUsername;
        private TextBox textBoxUsername;
        private Label labelPassword;
        private TextBox textBoxPassword;
        private Button buttonOK;
        private Button buttonCancel;

        public ProxyInfoDlg2()
        {
            // Creates the controls, which stay null until this runs, so it must come before the
            // fields are filled.
            InitializeComponent();
            this.checkBoxUseProxy.Checked = UtilWeb.m_bUseProxy;
            this.textBoxAddress.Text = UtilWeb.m_strProxyAddress;
            this.textBoxPort.Text = UtilWeb.m_nProxyPort.ToString();
            this.textBoxUsername.Text = UtilWeb.m_strProxyUsername;
            this.textBoxPassword.Text = UtilWeb.m_strProxyPassword;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An address is required only when the proxy is on. A failed check returns early,
            // which leaves the dialog open with nothing stored.
            if (this.checkBoxUseProxy.Checked && !Util1.CheckEmptyControl(this.textBoxAddress))
                return;
            // The port is checked even when the proxy is off.
            if (!Util1.CheckNumberControl(this.textBoxPort, true))
                return;
            UtilWeb.m_bUseProxy = this.checkBoxUseProxy.Checked;
            // Only the address is trimmed. The user name and password are stored exactly as typed.
            UtilWeb.m_strProxyAddress = this.textBoxAddress.Text.Trim();
            UtilWeb.m_nProxyPort = Util1.ConvertToInt32(this.textBoxPort.Text);
            UtilWeb.m_strProxyUsername = this.textBoxUsername.Text;
            UtilWeb.m_strProxyPassword = this.textBoxPassword.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.checkBoxUseProxy = new CheckBox();
            this.labelAddress = new Label();
            this.textBoxAddress = new TextBox();
            this.labelPort = new Label();
            this.textBoxPort = new TextBox();
            this.labelUsername = new Label();
            this.textBoxUsername = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.checkBoxUseProxy.Location = new Point(12, 12);
            this.checkBoxUseProxy.Name = "checkBoxUseProxy";
            this.checkBoxUseProxy.Size = new Size(200, 20);
            this.checkBoxUseProxy.TabIndex = 0;
            this.checkBoxUseProxy.Text = "Use proxy";
            this.labelAddress.Location = new Point(12, 44);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new Size(90, 20);
            this.labelAddress.Text = "Address:";
            this.textBoxAddress.Location = new Point(105, 41);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new Size(200, 20);
            this.textBoxAddress.TabIndex = 1;
            this.labelPort.Location = new Point(12, 72);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new Size(90, 20);
            this.labelPort.Text = "Port:";
            this.textBoxPort.Location = new Point(105, 69);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new Size(80, 20);
            this.textBoxPort.TabIndex = 2;
            this.labelUsername.Location = new Point(12, 100);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(90, 20);
            this.labelUsername.Text = "User name:";
            this.textBoxUsername.Location = new Point(105, 97);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new Size(200, 20);
            this.textBoxUsername.TabIndex = 3;
            this.labelPassword.Location = new Point(12, 128);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(90, 20);
            this.labelPassword.Text = "Password:";
            this.textBoxPassword.Location = new Point(105, 125);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new Size(200, 20);
            this.textBoxPassword.TabIndex = 4;
            this.buttonOK.Location = new Point(149, 160);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Location = new Point(230, 160);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(320, 195);
            this.Controls.Add(this.checkBoxUseProxy);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.textBoxAddress);
            this.Controls.Add(this.labelPort);
            this.Controls.Add(this.textBoxPort);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProxyInfoDlg2";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Proxy Settings";
            this.ResumeLayout(false);
        }
    }
}
