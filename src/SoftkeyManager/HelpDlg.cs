/*
 * A fixed, read-only help dialog for the License Monitor window, closed by its OK button, Enter or
 * Escape.
 */
namespace SoftkeyManager
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Says what the License Monitor's window shows.
    /// </summary>
    public class HelpDlg : Form
    {
        private TextBox textBoxHelp;
        private Button okButton;

        public HelpDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.textBoxHelp = new TextBox();
            this.okButton = new Button();
            base.SuspendLayout();
            this.textBoxHelp.Location = new Point(12, 12);
            this.textBoxHelp.Multiline = true;
            this.textBoxHelp.Name = "textBoxHelp";
            this.textBoxHelp.ReadOnly = true;
            this.textBoxHelp.ScrollBars = ScrollBars.Vertical;
            this.textBoxHelp.Size = new Size(440, 200);
            this.textBoxHelp.TabStop = false;
            this.textBoxHelp.Text =
                "The License Monitor shows the active checkouts of one serial number, one row per checkout.\r\n\r\n" +
                "The line at the top shows the serial number's information, the serial number and its expiry date, if it has one.\r\n\r\n" +
                "Columns: the row number, the user and serial number (group serial numbers only), the login name, " +
                "the computer, the checkout type (user or machine), the activation date, the expiry date and the modules. " +
                "The newest activation comes first; click a column header to sort by it, and again to reverse the order.\r\n\r\n" +
                "Click \"Refresh\" to read the list again; it also refreshes by itself every five minutes.";
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(377, 222);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            base.AcceptButton = this.okButton;
            base.CancelButton = this.okButton;
            base.ClientSize = new Size(464, 257);
            base.Controls.Add(this.textBoxHelp);
            base.Controls.Add(this.okButton);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "HelpDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License Monitor Help";
            base.ResumeLayout(false);
        }
    }
}
