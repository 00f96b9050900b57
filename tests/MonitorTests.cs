/*
 * Tests the licence monitor's ActiveUsers window against a database created through HostedDb.
 * NewLicenceDb seeds products, one serial with its SSN and Machine rows, and five checkouts, then
 * loads the module names the window uses to show Modules lists as names. Each test opens the
 * window for a serial and checks its info text, columns, row order, sorting, refresh, buttons and
 * resizing. One test calls the program's non-public Main by reflection to check that it stops when
 * no licence file is present.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using MyUtilSpace;
using SoftkeyManager;
using Xunit;

namespace Tests
{
    // The monitor's window and its data, behind the licence check, on the hosted server's stand-in.
    public class MonitorTests
    {
        /// <summary>
        /// Fixing the seconds at 9 makes seconds visible in the window's text, as in "Mar-9-2026
        /// 09:30:09 AM".
        /// </summary>
        static double Date(int y, int m, int d, int h, int n) { return new DateTime(y, m, d, h, n, 9).ToOADate(); }

        // A serial number with four active checkouts (one per "Computer" fallback) and one ended.
        static string NewLicenceDb(int nSN, int nGroupPack)
        {
            string strDb = HostedDb.NewDb();
            HostedDb.Run(strDb, "INSERT INTO ProductTable VALUES (1, @p0, '9.1.2', 0, 0), (2, @p1, '1.0', 1, 7);", "Core", "Thermal");
            HostedDb.Run(strDb, "INSERT INTO SN VALUES (@p0, @p1, 'Acme Labs', 5, 4, @p2);", nSN, nGroupPack, Date(2027, 1, 31, 0, 0));
            HostedDb.Run(strDb, "INSERT INTO SSN VALUES (@p0, 11, 'Alice', ''), (@p0, 12, 'Bob', '');", nSN);
            HostedDb.Run(strDb, "INSERT INTO Machine VALUES (@p0, 0, '', 'P2', 'H2', 'Lab PC');", nSN);
            string strInsert = "INSERT INTO INSTALLS (SN, SSN, user1, Computer, MID1, HARDDISK, PROCESSOR, CheckoutType, ACTIVATE, EXPIRE, Modules, STATUS) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11);";
            // This checkout has a computer name, so the list shows "PC-1" even though MID1 is also
            // set. Its Modules value "0,7" is shown as "Core,Thermal".
            HostedDb.Run(strDb, strInsert, nSN, 11, "alice", "PC-1", "AA", "H1", "P1", 1, Date(2026, 3, 5, 14, 7), 0.0, "0,7", 1);
            // This row is CheckoutType 2 with no computer name or MID1. The test expects "Machine"
            // as its type and the name from the Machine row carrying the same P2 and H2. It is the
            // only checkout with an EXPIRE date.
            HostedDb.Run(strDb, strInsert, nSN, 12, "bob", "", "", "H2", "P2", 2, Date(2026, 3, 9, 9, 30), Date(2026, 4, 1, 0, 0), "7", 1);
            // With a null computer name and a MID1 value, the expected text is "MAC:00AA11".
            HostedDb.Run(strDb, strInsert, nSN, 11, "carl", null, "00AA11", "H3", "P3", 1, Date(2026, 2, 1, 8, 0), 0.0, "0", 1);
            // With an empty computer name and empty MID1, the hard disk is used, giving "HD:H4".
            // "7,0" keeps its order as "Thermal,Core".
            HostedDb.Run(strDb, strInsert, nSN, 12, "dora", "", "", "H4", "P4", 1, Date(2026, 2, 20, 23, 59), 0.0, "7,0", 1);
            // STATUS 0 marks this checkout as ended, so it never reaches the list. That leaves
            // four rows from five inserts.
            HostedDb.Run(strDb, strInsert, nSN, 12, "ended", "PC-9", "", "H9", "P9", 1, Date(2026, 3, 20, 9, 0), 0.0, "0", 0);
            // This call must follow the ProductTable insert, since the names are read from the
            // database in strDb.
            Assert.True(ModulesBitArray.LoadModulesNames(true, strDb, ""));
            return strDb;
        }

        [Fact]
        public void Without_a_licence_file_the_program_says_so_and_ends()
        {
            // The test depends on the working directory holding none of the three licence files.
            Assert.False(System.IO.File.Exists("SmartCtrl.lic") || System.IO.File.Exists("psim.lic") || System.IO.File.Exists("dsim.lic"));
            // Main is static and non-public, so it is looked up by reflection in the assembly that
            // holds ActiveUsers. It runs until CloseDialogs closes its message box.
            var main = typeof(ActiveUsers).Assembly.GetType("PsimMonitor.Program").GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            Assert.Equal(new[] { "MessageBoxForm" }, UiHelper.CloseDialogs(() => main.Invoke(null, null)).ToArray());
            Assert.Equal(new[] { "License Monitor" }, UiHelper.m_arrLastTexts.ToArray());
        }

        [Fact]
        public void LoadModulesNames_reads_ProductTable_from_the_hosted_database()
        {
            NewLicenceDb(1001, 0);
            Assert.Equal("Core", ModulesBitArray.m_ModuleNames[0]);
            Assert.Equal("Thermal", ModulesBitArray.m_ModuleNames[7]);
        }

        [Fact]
        public void ActiveUsers_for_a_single_serial_shows_seven_mapped_columns_newest_first()
        {
            string strDb = NewLicenceDb(1002, 0);
            using (var form = new ActiveUsers(false, 1002, strDb))
            {
                Assert.True(form.m_bValidData);
                // The expiry comes from the SN row (Jan-31-2027 plus Date's 9 seconds). Runs of
                // spaces separate the three parts.
                Assert.Equal("Acme Labs                Serial Number: 1002                Expiry: Jan-31-2027 12:00:09 AM",
                    UiHelper.Find<TextBox>(form, "textBoxInfo").Text);
                ListView list = form.listView1;
                Assert.Equal(7, list.Columns.Count);
                Assert.Equal(4, list.Items.Count);
                // After sorting, the Index column numbers the rows 1 to 4 by position.
                Assert.Equal(new[] { "1", "2", "3", "4" }, UiHelper.Column(list, 0));
                // Rows are ordered by ACTIVATE, newest first: Mar 9, Mar 5, Feb 20, Feb 1.
                Assert.Equal(new[] { "bob", "alice", "dora", "carl" }, UiHelper.Column(list, 1));
                Assert.Equal(new[] { "Lab PC", "PC-1", "HD:H4", "MAC:00AA11" }, UiHelper.Column(list, 2));
                Assert.Equal(new[] { "Machine", "User", "User", "User" }, UiHelper.Column(list, 3));
                Assert.Equal("Mar-9-2026 09:30:09 AM", list.Items[0].SubItems[4].Text);
                // Only one checkout has an EXPIRE date; a zero EXPIRE leaves the cell empty.
                Assert.Equal(new[] { "Apr-1-2026 12:00:09 AM", "", "", "" }, UiHelper.Column(list, 5));
                Assert.Equal(new[] { "Thermal", "Core,Thermal", "Thermal,Core", "Core" }, UiHelper.Column(list, 6));
            }
        }

        [Fact]
        public void ActiveUsers_for_a_group_serial_shows_nine_columns_and_no_expiry_for_a_zero_date()
        {
            string strDb = NewLicenceDb(1003, 1);
            // With EXPIRELICENSE set to zero, the info text drops its Expiry part.
            HostedDb.Run(strDb, "UPDATE SN SET EXPIRELICENSE = 0;");
            using (var form = new ActiveUsers(false, 1003, strDb))
            {
                Assert.Equal("Acme Labs                Serial Number: 1003", UiHelper.Find<TextBox>(form, "textBoxInfo").Text);
                ListView list = form.listView1;
                Assert.Equal(9, list.Columns.Count);
                // With group pack 1, column 1 shows the SSN table's name for each checkout's SSN,
                // column 2 the SSN number, and column 3 the user. The order is still newest first.
                Assert.Equal(new[] { "Bob", "Alice", "Bob", "Alice" }, UiHelper.Column(list, 1));
                Assert.Equal(new[] { "12", "11", "12", "11" }, UiHelper.Column(list, 2));
                Assert.Equal(new[] { "bob", "alice", "dora", "carl" }, UiHelper.Column(list, 3));
            }
        }

        [Fact]
        public void ActiveUsers_for_an_unknown_serial_says_so_and_has_no_valid_data()
        {
            string strDb = NewLicenceDb(1004, 0);
            ActiveUsers form = null;
            // Serial 999 is unknown, so the constructor shows a message box. CloseDialogs closes
            // it so the constructor can return, and form is assigned inside the lambda.
            var closed = UiHelper.CloseDialogs(() => form = new ActiveUsers(false, 999, strDb));
            using (form)
            {
                Assert.Equal(new[] { "MessageBoxForm" }, closed.ToArray());
                Assert.False(form.m_bValidData);
                Assert.Empty(form.listView1.Items);
            }
        }

        [Fact]
        public void Refresh_shows_a_checkout_added_after_the_window_opened()
        {
            string strDb = NewLicenceDb(1005, 0);
            using (var form = new ActiveUsers(false, 1005, strDb))
            {
                form.Show();
                // The new checkout's Mar 12 activation is newer than all the others. After Refresh
                // it comes first, and the Index column is renumbered 1 to 5.
                HostedDb.Run(strDb, "INSERT INTO INSTALLS (SN, SSN, user1, Computer, CheckoutType, ACTIVATE, EXPIRE, Modules, STATUS) VALUES (1005, 11, 'eve', 'PC-5', 1, @p0, 0, '0', 1);", Date(2026, 3, 12, 10, 0));
                UiHelper.Find<Button>(form, "buttonRefresh").PerformClick();
                Assert.Equal(new[] { "eve", "bob", "alice", "dora", "carl" }, UiHelper.Column(form.listView1, 1));
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, UiHelper.Column(form.listView1, 0));
            }
        }

        [Fact]
        public void A_header_click_sorts_by_the_column_type_and_a_second_click_reverses()
        {
            string strDb = NewLicenceDb(1006, 0);
            using (var form = new ActiveUsers(false, 1006, strDb))
            {
                ListView list = form.listView1;
                // Column 4 holds the activation date. The first click sorts ascending (Feb 1, Feb
                // 20, Mar 5, Mar 9) and the second click reverses it.
                UiHelper.ClickHeader(list, 4);
                Assert.Equal(new[] { "carl", "dora", "alice", "bob" }, UiHelper.Column(list, 1));
                UiHelper.ClickHeader(list, 4);
                Assert.Equal(new[] { "bob", "alice", "dora", "carl" }, UiHelper.Column(list, 1));
                // Clicking a different column starts ascending again, here alphabetical by user.
                UiHelper.ClickHeader(list, 1);
                Assert.Equal(new[] { "alice", "bob", "carl", "dora" }, UiHelper.Column(list, 1));
                // The Index column sorts by the checkouts' numbers (kept in Tag) and is renumbered.
                UiHelper.ClickHeader(list, 0);
                // Tag holds the number each row got at the last renumbering, so after the name
                // sort the rows carry 1 to 4. The first click on Index sorts ascending and the
                // second descending, giving tags 4, 3, 2, 1.
                UiHelper.ClickHeader(list, 0);
                Assert.Equal(new[] { "dora", "carl", "bob", "alice" }, UiHelper.Column(list, 1));
                Assert.Equal(new object[] { 4L, 3L, 2L, 1L }, new[] { list.Items[0].Tag, list.Items[1].Tag, list.Items[2].Tag, list.Items[3].Tag });
                Assert.Equal(new[] { "1", "2", "3", "4" }, UiHelper.Column(list, 0));
            }
        }

        [Fact]
        public void About_Help_and_Close_buttons_and_resizing()
        {
            string strDb = NewLicenceDb(1007, 0);
            var form = new ActiveUsers(false, 1007, strDb);
            form.Show();
            // About and Help each open a modal dialog, which CloseDialogs closes so the click can
            // return.
            Assert.Equal(new[] { "AboutBox1" }, UiHelper.CloseDialogs(() => UiHelper.Find<Button>(form, "buttonAbout").PerformClick()).ToArray());
            Assert.Equal(new[] { "HelpDlg" }, UiHelper.CloseDialogs(() => UiHelper.Find<Button>(form, "buttonHelp").PerformClick()).ToArray());

            Button buttonOK = UiHelper.Find<Button>(form, "buttonOK");
            int nX = buttonOK.Left, nY = buttonOK.Top, nWidth = form.listView1.Width;
            // The client area grows by 100 by 40. The OK button moves with the bottom-right
            // corner, and the list widens by the full 100.
            form.ClientSize = new System.Drawing.Size(form.ClientSize.Width + 100, form.ClientSize.Height + 40);
            Assert.Equal(nX + 100, buttonOK.Left);
            Assert.Equal(nY + 40, buttonOK.Top);
            Assert.Equal(nWidth + 100, form.listView1.Width);

            buttonOK.PerformClick();
            // OK closes and disposes the window, which also removes it from m_arrActiveUsersDlgs.
            Assert.True(form.IsDisposed);
            Assert.DoesNotContain(form, MyAppData.AppData_SK.m_arrActiveUsersDlgs.ToArray());
        }

        [Fact]
        public void NewDlg_keeps_one_window_per_serial_number()
        {
            string strDb = NewLicenceDb(1008, 0);
            bool bExisting = false;
            // NewDlg returns the open window for a serial and sets bExisting to true. Once that
            // window is disposed, NewDlg builds a new one.
            ActiveUsers form1 = ActiveUsers.NewDlg(false, 1008, strDb, ref bExisting);
            Assert.False(bExisting);
            Assert.Same(form1, ActiveUsers.NewDlg(false, 1008, strDb, ref bExisting));
            Assert.True(bExisting);
            form1.Dispose();
            using (ActiveUsers form2 = ActiveUsers.NewDlg(false, 1008, strDb, ref bExisting))
            {
                Assert.False(bExisting);
                Assert.NotSame(form1, form2);
            }
        }
    }
}
