/*
 * UI tests for two dialogs. The proxy dialog is driven through OK with an empty, a blank and a
 * badly numbered entry before a good one. Each refused click must keep the dialog open and leave
 * UtilWeb's static proxy fields alone, while a good entry closes with OK and stores every field.
 * The report list is tested from rows handed in and from an SQL query run on the hosted server's
 * database.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        [Fact]
        public void ProxyInfoDlg2_stores_what_OK_accepts_and_refuses_an_empty_address_or_a_bad_port()
        {
            // Saves the static proxy settings, which the hosted-database tests also rely on, so
            // the finally block can restore them whatever the asserts do. Username and password
            // are reset to empty there rather than saved.
            bool bUseProxy = UtilWeb.m_bUseProxy;
            string strAddress = UtilWeb.m_strProxyAddress;
            int nPort = UtilWeb.m_nProxyPort;
            try
            {
                using (var dlg = new ProxyInfoDlg2())
                {
                    dlg.Show();
                    Button buttonOK = UiHelper.Find<Button>(dlg, "buttonOK");
                    UiHelper.Find<CheckBox>(dlg, "checkBoxUseProxy").Checked = true;
                    UiHelper.Find<TextBox>(dlg, "textBoxAddress").Text = "";
                    // Each refused click must raise exactly one message dialog and leave
                    // DialogResult at None, so the dialog stays open.
                    Assert.Single(UiHelper.CloseDialogs(() => buttonOK.PerformClick()));
                    Assert.Equal(DialogResult.None, dlg.DialogResult);
                    UiHelper.Find<TextBox>(dlg, "textBoxAddress").Text = "  ";
                    Assert.Single(UiHelper.CloseDialogs(() => buttonOK.PerformClick()));
                    Assert.Equal(DialogResult.None, dlg.DialogResult);

                    UiHelper.Find<TextBox>(dlg, "textBoxAddress").Text = "proxy.local";
                    UiHelper.Find<TextBox>(dlg, "textBoxPort").Text = "80a";
                    Assert.Single(UiHelper.CloseDialogs(() => buttonOK.PerformClick()));
                    Assert.Equal(DialogResult.None, dlg.DialogResult);
                    // The port "80a" is refused before anything is stored, so the saved port must
                    // still be in place.
                    Assert.Equal(nPort, UtilWeb.m_nProxyPort);

                    UiHelper.Find<TextBox>(dlg, "textBoxPort").Text = "3128";
                    UiHelper.Find<TextBox>(dlg, "textBoxUsername").Text = "ann";
                    UiHelper.Find<TextBox>(dlg, "textBoxPassword").Text = "pw";
                    // With an address and port 3128, no message appears and all five fields land
                    // in UtilWeb.
                    Assert.Empty(UiHelper.CloseDialogs(() => buttonOK.PerformClick()));
                    Assert.Equal(DialogResult.OK, dlg.DialogResult);
                    Assert.True(UtilWeb.m_bUseProxy);
                    Assert.Equal("proxy.local", UtilWeb.m_strProxyAddress);
                    Assert.Equal(3128, UtilWeb.m_nProxyPort);
                    Assert.Equal("ann", UtilWeb.m_strProxyUsername);
                    Assert.Equal("pw", UtilWeb.m_strProxyPassword);
                }
                using (var dlg = new ProxyInfoDlg2())
                {
                    dlg.Show();
                    UiHelper.Find<Button>(dlg, "buttonCancel").PerformClick();
                    Assert.Equal(DialogResult.Cancel, dlg.DialogResult);
                }
            }
            finally
            {
                UtilWeb.m_bUseProxy = bUseProxy;
                UtilWeb.m_strProxyAddress = strAddress;
                UtilWeb.m_nProxyPort = nPort;
                UtilWeb.m_strProxyUsername = "";
                UtilWeb.m_strProxyPassword = "";
            }
        }

        [Fact]
        public void SelectReportDb_from_given_rows_needs_a_selected_row_for_OK()
        {
            var rows = new ArrayList { new object[] { 7, "seven", "x" }, new object[] { 3, "three", "y" } };
            using (var dlg = new SelectReportDb(rows, new[] { "Id", "Name", "Code" }, new[] { 20, 40, 40 },
                new[] { SortTypes.Sort_Number, SortTypes.Sort_String, SortTypes.Sort_String }, ""))
            {
                dlg.Show();
                Button buttonOK = UiHelper.Find<Button>(dlg, "buttonOK");
                buttonOK.PerformClick();
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.False(dlg.IsDisposed);

                // Selecting the second row, whose first value is 3, lets OK close the dialog. The
                // tag then holds that first value and column 1 its text, so the list must keep the
                // rows in the order given.
                UiHelper.Find<ListView>(dlg, "listView1").Items[1].Selected = true;
                buttonOK.PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(1, dlg.SelectedCount());
                Assert.Equal(3, dlg.SelectedTag(0));
                Assert.Equal("three", dlg.SelectedText(0, 1));
            }
        }

        [Fact]
        public void SelectReportDb_from_SQL_lists_the_hosted_query_rows_with_its_titles()
        {
            // With no database name the list asks the server's main database.
            HostedDb.NewDb("MAINDB1");
            // A random base id between 100000 and 900000 keeps this run's two rows apart from rows
            // already in the shared main database. The query selects just those two ids.
            int nId = new Random().Next(100000, 900000);
            // @p0 binds nId + 1 and @p1 binds nId. Ordering by ProductID therefore puts the second
            // listed row first, as the check on column 1 expects.
            HostedDb.Run("MAINDB1", "INSERT INTO ProductTable VALUES (@p0, 'Solver', '2.0', 0, 3), (@p1, 'Viewer', '2.1', 0, 4);", nId + 1, nId);
            using (var dlg = new SelectReportDb("SELECT ProductID, ProductName, ProductVersion FROM ProductTable WHERE ProductID >= " + nId + " AND ProductID <= " + (nId + 1) + " ORDER BY ProductID"))
            {
                ListView list = UiHelper.Find<ListView>(dlg, "listView1");
                Assert.Equal(new[] { "ProductID", "ProductName", "ProductVersion" }, new[] { list.Columns[0].Text, list.Columns[1].Text, list.Columns[2].Text });
                Assert.Equal(new[] { "Viewer", "Solver" }, UiHelper.Column(list, 1));
                // The first item's Tag must be the id as a long, so the expected value is cast. An
                // int would not compare equal.
                Assert.Equal((long)nId, list.Items[0].Tag);
            }
        }
    }
}
