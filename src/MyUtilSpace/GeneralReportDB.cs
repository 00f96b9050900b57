/*
 * Provides a base form for report dialogs that holds a ListCtrlDbReport, OK and Cancel buttons,
 * and a hidden extra button. A subclass calls MyInitializeComponent1 to create the controls, may
 * set their sizes and positions, and then calls MyInitializeComponent2. That second call sets
 * properties, adds the controls to Controls and hooks Resize, so calling it first would
 * dereference null fields. Nothing in this class sets m_bSizeInitialized true, so until a subclass
 * does, each resize only records a baseline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MyUtilSpace;

namespace TORROVIODataViewer
{
    // The base of the report dialogs: a list with OK and Cancel. OK and Cancel close the
    // dialog only when CanExitDialog accepts; a resize moves the buttons and grows the list.
    public class GeneralReportDB : Form
    {
        protected ListCtrlDbReport listView1;
        protected Button buttonOK;
        protected Button buttonCancel1;
        protected Button ExtraFunctionsBtn;
        /// <summary>
        /// Baseline client size and control geometry. Every anchored resize is computed from these
        /// rather than from the previous size, so offsets never accumulate across resizes.
        /// </summary>
        protected Size m_OldClientSize;
        protected bool m_bSizeInitialized = false;
        protected Size m_szListView;
        protected Point m_OldbuttonOK;
        protected Point m_OldbuttonCancel1;
        protected Point m_OldExtraFunctionsBtn;

        /// <summary>
        /// Hook for subclasses to validate before closing. Returning false leaves the dialog open
        /// with DialogResult unchanged, and res tells which button was pressed.
        /// </summary>
        public virtual bool CanExitDialog(DialogResult res)
        {
            return true;
        }

        protected void MyInitializeComponent1()
        {
            this.listView1 = new ListCtrlDbReport();
            this.buttonOK = new Button();
            this.buttonCancel1 = new Button();
            this.ExtraFunctionsBtn = new Button();
        }

        protected void MyInitializeComponent2()
        {
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(5, 5);
            this.listView1.Name = "listView1";
            this.listView1.TabIndex = 0;
            this.listView1.View = View.Details;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel1.Name = "buttonCancel1";
            this.buttonCancel1.TabIndex = 2;
            this.buttonCancel1.Text = "Cancel";
            this.buttonCancel1.Click += new EventHandler(this.buttonCancel1_Click);
            this.ExtraFunctionsBtn.Name = "ExtraFunctionsBtn";
            this.ExtraFunctionsBtn.TabIndex = 3;
            this.ExtraFunctionsBtn.Visible = false;
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel1);
            this.Controls.Add(this.ExtraFunctionsBtn);
            this.Resize += new EventHandler(this.GeneralReportDB_Resize);
        }

        /// <summary>
        /// DialogResult is set before Close so a caller of ShowDialog sees OK. Nothing happens if
        /// the hook refuses.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (CanExitDialog(DialogResult.OK))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void buttonCancel1_Click(object sender, EventArgs e)
        {
            if (CanExitDialog(DialogResult.Cancel))
            {
                this.DialogResult = DialogResult.Cancel;
                this.Close();
            }
        }

        private void GeneralReportDB_Resize(object sender, EventArgs e)
        {
            // Until the dialog says its size is set, each resize only takes the new baseline.
            if (!m_bSizeInitialized)
            {
                m_OldClientSize = this.ClientSize;
                m_szListView = this.listView1.Size;
                m_OldbuttonOK = this.buttonOK.Location;
                m_OldbuttonCancel1 = this.buttonCancel1.Location;
                m_OldExtraFunctionsBtn = this.ExtraFunctionsBtn.Location;
                return;
            }
            // A zero-size client area, as when the form is minimized, would give large negative
            // deltas and collapse the list, so it is ignored.
            if (this.ClientSize.Width == 0 || this.ClientSize.Height == 0)
                return;
            // Example: the baseline client is 400x300, with the list at 390x250 and OK at
            // (240,270). Growing to 500x350 gives deltas of 100 and 50, so the list becomes
            // 490x300 and OK moves to (340,320), keeping its distance from the bottom-right
            // corner.
            int nDeltaWidth = this.ClientSize.Width - m_OldClientSize.Width;
            int nDeltaHeight = this.ClientSize.Height - m_OldClientSize.Height;
            this.listView1.Size = new Size(m_szListView.Width + nDeltaWidth, m_szListView.Height + nDeltaHeight);
            this.buttonOK.Location = new Point(m_OldbuttonOK.X + nDeltaWidth, m_OldbuttonOK.Y + nDeltaHeight);
            this.buttonCancel1.Location = new Point(m_OldbuttonCancel1.X + nDeltaWidth, m_OldbuttonCancel1.Y + nDeltaHeight);
            this.ExtraFunctionsBtn.Location = new Point(m_OldExtraFunctionsBtn.X + nDeltaWidth, m_OldExtraFunctionsBtn.Y + nDeltaHeight);
        }
    }
}
