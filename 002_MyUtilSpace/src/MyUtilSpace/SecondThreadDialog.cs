using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MyUtilSpace
{
    // The small "Connecting to the server..." window shown during a web call. It runs on a
    // thread of its own and never blocks the call: the call only sets flags, and the
    // window's own timer hides or closes it.
    public class SecondThreadDialog
    {
        private volatile bool m_bHide = false;
        private volatile bool m_bEnd = false;
        private Thread m_thread;

        public SecondThreadDialog()
        {
            m_thread = new Thread(new ThreadStart(RunConnectDlg));
            m_thread.IsBackground = true;
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        private void RunConnectDlg()
        {
            try
            {
                Form form = new Form();
                form.Text = "License Monitor";
                form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowInTaskbar = false;
                form.ClientSize = new Size(260, 50);
                Label label1 = new Label();
                label1.Text = "Connecting to the server...";
                label1.Dock = DockStyle.Fill;
                label1.TextAlign = ContentAlignment.MiddleCenter;
                form.Controls.Add(label1);

                System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
                timer1.Interval = 50;
                timer1.Tick += delegate(object sender, EventArgs e)
                {
                    if (m_bEnd)
                    {
                        timer1.Stop();
                        form.Close();
                    }
                    else if (m_bHide && form.Visible)
                        form.Hide();
                };
                timer1.Start();
                if (!m_bEnd)
                    Application.Run(form);
                timer1.Dispose();
                form.Dispose();
            }
            catch (Exception)
            {
                // No display: the call goes on without the window.
            }
        }

        public void HideConnectDlg()
        {
            m_bHide = true;
        }

        public void EndConnectDlg()
        {
            m_bEnd = true;
        }
    }
}
