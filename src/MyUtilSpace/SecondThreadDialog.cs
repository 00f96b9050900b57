using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace MyUtilSpace
{
    // The small "Connecting to the server..." window shown during a web call. It runs on a
    // thread of its own and never blocks the call: the call only posts to the window's
    // thread. Under Mono, the window and its text are made by the calling thread (fonts used
    // on two threads at once can crash the process), and it hides by moving off the screen
    // (a second thread's Hide can deadlock with the first thread's message loop).
    public class SecondThreadDialog
    {
        private static Bitmap m_bmpText = null;
        private readonly object m_lock = new object();
        private bool m_bHide = false;
        private bool m_bEnd = false;
        private Form m_form = null;

        public SecondThreadDialog()
        {
            Form form;
            try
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
                form = new Form();
                form.AutoScaleMode = AutoScaleMode.None;
                form.Text = "Connecting to the server...";
                form.FormBorderStyle = FormBorderStyle.FixedToolWindow;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowInTaskbar = false;
                form.ClientSize = m_bmpText.Size;
                form.BackgroundImage = m_bmpText;
            }
            catch (Exception)
            {
                // No display: the call goes on without the window.
                return;
            }
            Thread thread = new Thread(delegate() { RunConnectDlg(form); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void RunConnectDlg(Form form)
        {
            try
            {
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
                bool bEnd;
                lock (m_lock)
                    bEnd = m_bEnd;
                if (!bEnd)
                    Application.Run(form);
                form.Dispose();
            }
            catch (Exception)
            {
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
