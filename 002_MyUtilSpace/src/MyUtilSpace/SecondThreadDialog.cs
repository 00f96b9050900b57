using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MyUtilSpace
{
    // The small "Connecting to the server..." window shown during a web call. It runs on a
    // thread of its own and never blocks the call: the call only posts to the window's
    // thread. It hides by moving off the screen: under Mono a second thread's Hide can
    // deadlock with the first thread's message loop.
    public class SecondThreadDialog
    {
        private readonly object m_lock = new object();
        private bool m_bHide = false;
        private bool m_bEnd = false;
        private Form m_form = null;
        private Thread m_thread;

        // The window's text, drawn by the calling thread: under Mono, text drawn on two
        // threads at once can crash the process.
        private static Bitmap m_bmpText = null;

        public SecondThreadDialog()
        {
            if (m_bmpText == null)
            {
                Bitmap bmp = new Bitmap(260, 50);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(SystemColors.Control);
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    g.DrawString("Connecting to the server...", Control.DefaultFont, SystemBrushes.ControlText, new RectangleF(0, 0, 260, 50), format);
                }
                m_bmpText = bmp;
            }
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
                form.AutoScaleMode = AutoScaleMode.None;
                form.Text = "Connecting to the server...";
                form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowInTaskbar = false;
                form.ClientSize = m_bmpText.Size;
                form.BackgroundImage = m_bmpText;
                form.Load += delegate(object sender, EventArgs e)
                {
                    lock (m_lock)
                    {
                        m_form = form;
                        if (m_bEnd)
                            PostToForm(true);
                        else if (m_bHide)
                            PostToForm(false);
                    }
                };
                lock (m_lock)
                {
                    if (m_bEnd)
                        return;
                }
                Application.Run(form);
                form.Dispose();
            }
            catch (Exception)
            {
                // No display: the call goes on without the window.
            }
        }

        // Closes or hides the window on its own thread.
        private void PostToForm(bool bClose)
        {
            Form form = m_form;
            try
            {
                if (bClose)
                    form.BeginInvoke((MethodInvoker)delegate { form.Close(); });
                else
                    form.BeginInvoke((MethodInvoker)delegate { form.Location = new Point(-20000, -20000); });
            }
            catch (Exception)
            {
                // The window is gone already.
            }
        }

        public void HideConnectDlg()
        {
            lock (m_lock)
            {
                m_bHide = true;
                if (m_form != null)
                    PostToForm(false);
            }
        }

        public void EndConnectDlg()
        {
            lock (m_lock)
            {
                m_bEnd = true;
                if (m_form != null)
                    PostToForm(true);
            }
        }
    }
}
