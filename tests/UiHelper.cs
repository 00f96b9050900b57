using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class UiHelper
    {
        // The captions of the windows that the last CloseDialogs closed.
        public static List<string> m_arrLastTexts = new List<string>();

        // The open windows (another thread's connecting window may change the list meanwhile).
        public static Form[] OpenForms()
        {
            while (true)
                try
                {
                    return Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException) { }
        }

        // Runs an action that may open modal dialogs or message boxes, and closes each one
        // that opens meanwhile, so that no test leaves one open. Returns their type names.
        public static List<string> CloseDialogs(Action action)
        {
            var before = new HashSet<Form>(OpenForms());
            var closed = new List<string>();
            m_arrLastTexts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in OpenForms())
                    if (!before.Contains(f) && f.GetType() != typeof(Form) && f.Visible)
                    {
                        closed.Add(f.GetType().Name);
                        m_arrLastTexts.Add(f.Text);
                        f.Close();
                    }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return closed;
        }

        public static T Find<T>(Control parent, string strName) where T : Control
        {
            return (T)parent.Controls.Find(strName, true)[0];
        }

        public static void ClickHeader(ListView list, int nCol)
        {
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(list, new object[] { new ColumnClickEventArgs(nCol) });
        }

        public static string[] Column(ListView list, int nCol)
        {
            return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[nCol].Text).ToArray();
        }
    }
}
