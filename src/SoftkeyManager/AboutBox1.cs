/*
 * An About dialog whose labels show the assembly's product name, or the assembly name when there
 * is no product attribute, and its version. Its one button closes it with OK, also from Enter or
 * Escape.
 */
namespace SoftkeyManager
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the program's name and version, taken from its assembly.
    /// </summary>
    public class AboutBox1 : Form
    {
        private Label labelProductName;
        private Label labelVersion;
        private Button okButton;

        public AboutBox1()
        {
            this.InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            this.labelProductName.Text = attributes.Length > 0 ? ((AssemblyProductAttribute) attributes[0]).Product : assembly.GetName().Name;
            this.labelVersion.Text = "Version " + assembly.GetName().Version.ToString();
            // The title is built from the product label set just above, so it must come after it.
            this.Text = "About " + this.labelProductName.Text;
        }

        private void InitializeComponent()
        {
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.okButton = new Button();
            base.SuspendLayout();
            this.labelProductName.Location = new Point(12, 15);
            this.labelProductName.Name = "labelProductName";
            this.labelProductName.Size = new Size(300, 20);
            this.labelVersion.Location = new Point(12, 42);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new Size(300, 20);
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(237, 75);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            base.AcceptButton = this.okButton;
            base.CancelButton = this.okButton;
            base.ClientSize = new Size(324, 110);
            base.Controls.Add(this.labelProductName);
            base.Controls.Add(this.labelVersion);
            base.Controls.Add(this.okButton);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AboutBox1";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            base.ResumeLayout(false);
        }
    }
}
