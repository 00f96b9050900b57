/*
 * Exercises UtilThisApp and UtilWeb calls against HostedDb's databases and data folder: commands
 * with result sets, value queries, the log, mail, stored web data and table sync. Results are
 * checked through returned arrays, files under HostedDb.m_strDataDir and open forms. SyncBuffer
 * writes the binary request SyncTable reads, and Sync decodes the reply as a count followed by
 * strings. The file also checks that the licence install service call fails and clears its answer,
 * and follows SecondThreadDialog's connecting window through show, hide and end.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    // UtilWeb's calls, each doing its work on the hosted server's stand-in.
    public class WebTests
    {
        [Fact]
        public void DoCommandsGeneral_server_path_runs_commands_and_result_sets()
        {
            string strDb = HostedDb.NewDb();
            HostedDb.Run(strDb, "INSERT INTO SN (SN, INFO) VALUES (1, 'one'), (2, 'two');");
            int nErrorCode = 0;
            string strErrorMsg = "";
            object[] arrResults = null;
            long nRowsAffected = 0;
            ArrayList[] arrSets = null;
            object[] arrTitles = null;
            // The commands run in order, and arrResults takes one value each: 1 from the UPDATE
            // and 2L from max(SN). The result set's {1} is expected to take that 2, so both rows
            // come back. Row 1 reads "first" because the UPDATE ran before the result set.
            Assert.True(UtilThisApp.DoCommandsGeneral(true, false, true, strDb, "", ref nErrorCode, ref strErrorMsg,
                new[] { "UPDATE SN SET INFO = 'first' WHERE SN = 1;", "SELECT max(SN) FROM SN;" }, new[] { 0, 1 },
                ref arrResults, ref nRowsAffected, new[] { "SELECT SN, INFO FROM SN WHERE SN <= {1} ORDER BY SN;" },
                ref arrSets, ref arrTitles));
            Assert.Equal(new object[] { 1, 2L }, arrResults);
            Assert.Equal(1, nRowsAffected);
            Assert.Equal(new[] { "SN", "INFO" }, (string[])arrTitles[0]);
            Assert.Equal(new object[] { 1L, "first" }, (object[])arrSets[0][0]);
            Assert.Equal(new object[] { 2L, "two" }, (object[])arrSets[0][1]);

            // A failing query makes the call return false, and the error message names the missing
            // table.
            Assert.False(UtilThisApp.DoCommandsGeneral(false, false, true, strDb, "", ref nErrorCode, ref strErrorMsg,
                null, null, ref arrResults, ref nRowsAffected, new[] { "SELECT * FROM NoSuchTable;" }, ref arrSets, ref arrTitles));
            Assert.Contains("NoSuchTable", strErrorMsg);
        }

        [Fact]
        public void GetDataList2_and_DoCommandsVal()
        {
            string strDb = HostedDb.NewDb();
            HostedDb.Run(strDb, "INSERT INTO SN (SN, INFO, LICENSES) VALUES (1, 'a', 2), (2, 'b', 3);");
            int nRows = 0;
            string[] arrReturn = null;
            // The UPDATE turns 2 and 3 into 3 and 4 across two rows, so the sum is 7. Values are
            // returned as strings.
            Assert.True(UtilWeb.DoCommandsVal(new[] { "UPDATE SN SET LICENSES = LICENSES + 1;" }, strDb, "", ref nRows,
                new[] { "SELECT sum(LICENSES) FROM SN;", "SELECT INFO FROM SN WHERE SN = 2;" }, ref arrReturn));
            Assert.Equal(2, nRows);
            Assert.Equal(new[] { "7", "b" }, arrReturn);

            ArrayList rows = null;
            // Each row comes back as an object[], with integers as long.
            Assert.True(UtilWeb.GetDataList2("SELECT SN, LICENSES FROM SN ORDER BY SN;", strDb, "", ref rows));
            Assert.Equal(new object[] { 1L, 3L }, (object[])rows[0]);
            Assert.Equal(2, rows.Count);

            bool bDone = true;
            // A failing query shows one message box, which CloseDialogs closes, and returns false.
            Assert.Single(UiHelper.CloseDialogs(() => bDone = UtilWeb.GetDataList2("SELECT nothing FROM nowhere;", strDb, "", ref rows)));
            Assert.False(bDone);
        }

        [Fact]
        public void WriteLogMessage_SendEmail_and_web_data()
        {
            string strLog = "log" + Guid.NewGuid().ToString("N") + ".txt";
            Assert.True(UtilWeb.WriteLogMessage(strLog, "checked out: 5 & more"));
            // Trim drops the line end written after the message.
            Assert.Equal("checked out: 5 & more", File.ReadAllText(Path.Combine(HostedDb.m_strDataDir, strLog)).Trim());

            string strSubject = "Licence " + Guid.NewGuid().ToString("N");
            Assert.True(UtilWeb.SendEmail_Ralrorix("a@x.example", "", "Ann", "b@x.example", "Bob", strSubject, "Hello, Bob!", false));
            // The unique subject picks this mail file out of any left by earlier runs.
            string strMail = Directory.GetFiles(Path.Combine(HostedDb.m_strDataDir, "mail")).Select(File.ReadAllText).Single(s => s.Contains(strSubject));
            Assert.Contains("Hello, Bob!", strMail);
            Assert.Contains("b@x.example", strMail);

            string strId = Guid.NewGuid().ToString("N");
            Assert.True(UtilWeb.Web_SetData(strId, "Notes", "a=1&b=50% of c"));
            string strValue = "";
            Assert.True(UtilWeb.Web_GetData(strId, "Notes", ref strValue));
            Assert.Equal("a=1&b=50% of c", strValue);
        }

        // A buffer in CUtilAccessDB.SyncTable_Serialize's layout, with one row (SN, SSN, INFO).
        static byte[] SyncBuffer(int nSN, string strInfo)
        {
            // With Unicode encoding, BinaryWriter writes each string length-prefixed. The layout
            // is table name, five SQL templates, row count, column count, then name, type name and
            // type code for each column, then the values row by row.
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, Encoding.Unicode);
            bw.Write("SSN");
            // The expected replies rely on {0}, {1} and {2} taking the row's values in column
            // order.
            bw.Write("INSERT INTO SSN (SN, SSN, INFO, PASS) VALUES ({0}, {1}, '{2}', '');");
            bw.Write("UPDATE SSN SET INFO = '{2}' WHERE SN = {0} AND SSN = {1};");
            bw.Write("SELECT SSN FROM SSN WHERE SN = {0} AND SSN = {1};");
            // These two queries build the reply text after an insert or an update; '&' joins the
            // strings.
            bw.Write("SELECT 'added ' & INFO FROM SSN WHERE SN = {0} AND SSN = {1};");
            bw.Write("SELECT 'updated ' & INFO FROM SSN WHERE SN = {0} AND SSN = {1};");
            bw.Write(1);
            bw.Write(3);
            foreach (var col in new[] { Tuple.Create("SN", TypeCode.Int32), Tuple.Create("SSN", TypeCode.Int32), Tuple.Create("INFO", TypeCode.String) })
            {
                bw.Write(col.Item1);
                bw.Write(col.Item2.ToString());
                bw.Write((int)col.Item2);
            }
            bw.Write(nSN);
            // SSN is fixed at 5, so the second and third calls find the row the first one
            // inserted.
            bw.Write(5);
            bw.Write(strInfo);
            return ms.ToArray();
        }

        static string[] Sync(int nSN, string strInfo)
        {
            byte[] send = SyncBuffer(nSN, strInfo), receive = null;
            // An empty list from CloseDialogs means no dialog opened during the sync.
            Assert.Empty(UiHelper.CloseDialogs(() => Assert.True(UtilWeb.SyncTable(ref send, true, ref receive, true))));
            var br = new BinaryReader(new MemoryStream(receive), Encoding.Unicode);
            return Enumerable.Range(0, br.ReadInt32()).Select(i => br.ReadString()).ToArray();
        }

        [Fact]
        public void SyncTable_adds_a_new_row_then_updates_it()
        {
            HostedDb.NewDb("MAINDB1");
            // A random serial makes the first call an insert.
            int nSN = new Random().Next(100000, 900000);
            Assert.Equal(new[] { "added first" }, Sync(nSN, "first"));
            Assert.Equal(new[] { "updated second" }, Sync(nSN, "second"));
            // The apostrophe in the value has to survive the quoted templates for the reply to
            // match.
            Assert.Equal(new[] { "updated O'Brien" }, Sync(nSN, "O'Brien"));
        }

        [Fact]
        public void The_licence_install_service_refuses()
        {
            // No proxy user name set, and an earlier call's answer still in place.
            var web = new LibCLR4.ManagedWebAccess
            {
                m_bUseProxy = true, m_strProxyAddress = "127.0.0.1", m_nProxyPort = HostedDb.m_nPort,
                m_strInput = "SN=1234", m_strOutput = "earlier answer", m_nResult = 200
            };
            string strLog = Path.Combine(HostedDb.m_strDataDir, "server.log");
            int nCalls = File.ReadAllLines(strLog).Count(s => s.StartsWith("ic10.aspx"));
            // CallServer returns 1 after exactly one new ic10.aspx request in the server log. It
            // clears the earlier output and resets the result to 0.
            Assert.Equal(1, web.CallServer());
            Assert.Equal(nCalls + 1, File.ReadAllLines(strLog).Count(s => s.StartsWith("ic10.aspx")));
            Assert.Equal("", web.m_strOutput);
            Assert.Equal(0, web.m_nResult);
        }

        static Form[] Connecting()
        {
            return UiHelper.OpenForms().Where(f => f.Text == "Connecting to the server...").ToArray();
        }

        static void WaitFor(Func<bool> bDone)
        {
            // Polls every 50 ms up to 100 times, about five seconds, then asserts, since the
            // window lives on another thread.
            for (int i = 0; i < 100 && !bDone(); ++i) Thread.Sleep(50);
            Assert.True(bDone());
        }

        [Fact]
        public void SecondThreadDialog_shows_the_connecting_window_hides_it_and_ends_it()
        {
            Form[] arrBefore = Connecting();
            var dlg = new SecondThreadDialog();
            Form form = null;
            // Except skips connecting windows left by earlier tests, and the check requires the
            // window to be visible and on screen.
            WaitFor(() => (form = Connecting().Except(arrBefore).FirstOrDefault()) != null && form.Visible && form.Left > -10000);
            dlg.HideConnectDlg();
            // HideConnectDlg moves the window far off screen rather than closing it; EndConnectDlg
            // is what removes it from the open forms.
            WaitFor(() => form.Left < -10000);
            dlg.EndConnectDlg();
            WaitFor(() => !Connecting().Contains(form));
        }
    }
}
