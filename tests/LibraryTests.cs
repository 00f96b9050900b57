/*
 * Tests for the library's helpers, grouped by class. They cover serial numbers, module fields and
 * lists, Util1 conversions, control, file, array and menu helpers, list merges and sorters, the
 * CUtilAccessDB binary format and transfer coding, and starting a program. Most tests pin exact
 * values, so a changed mask, format or separator rule shows up as a failed equality.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    // L3: serial numbers.
    public class SerialNumberTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GenerateNewSerialNumber_gives_valid_numbers_that_carry_their_counter(bool bDSIM)
        {
            var sk = new SoftkeySerialNumber();
            // Each counter must give a valid number from which the counter reads back, and
            // flipping the 0x40 bit must make that number invalid.
            foreach (int nCounter in new[] { 1000, 12345, 32000 })
            {
                uint nSN = sk.GenerateNewSerialNumber(bDSIM, nCounter, 0);
                Assert.True(sk.IsValidSN(nSN));
                Assert.Equal((uint)nCounter, sk.GetCounterFromSerialNumber(nSN));
                Assert.False(sk.IsValidSN(nSN ^ 0x40));
            }
            // A counter of 999 gives a number IsValidSN refuses, so 1000 is the lowest counter
            // shown as accepted.
            Assert.False(sk.IsValidSN(sk.GenerateNewSerialNumber(bDSIM, 999, 0)));
        }

        [Fact]
        public void Type2_and_database_index_bits()
        {
            var sk = new SoftkeySerialNumber();
            // Fixed values pin the bit layout: 0x2000000 is Type2 and 0x1000000 is not. The two
            // index results must stay 9 and 6 after any change to the masks.
            Assert.True(sk.IsSN_Type2(0x2000000));
            Assert.False(sk.IsSN_Type2(0x1000000));
            Assert.Equal(9, sk.GetdbIndexFromSerialNumber(0x20000 | 0x4000));
            Assert.Equal(6, sk.GetdbIndexFromSerialNumber(0x20 | 0x1000000));
        }

        [Fact]
        public void GenerateNewSSN_gives_numbers_IsValidSSN_accepts_for_their_serial()
        {
            var sk = new SoftkeySerialNumber();
            var utils = new SerialNumberUtils();
            // The serial is built from fixed bits so the refusals below can each clear one.
            // Without 0x1000 the second serial no longer matches, and without 0x40 the decimal
            // check fails.
            int nSN = 0x8000C8 | 0x1000 | 0x40 | 0x8;
            int nSSN = sk.GenerateNewSSN(nSN, 4321);
            Assert.True(sk.IsValidSSN(nSSN, nSN));
            Assert.Equal(4321, sk.GetCounterFromSSN(nSSN, nSN));
            Assert.False(sk.IsValidSSN(nSSN, nSN & ~0x1000));
            // A counter of 0x10000 is refused with 0, so counters must stay below that value.
            Assert.Equal(0, sk.GenerateNewSSN(nSN, 0x10000));

            // SerialNumberUtils gives the same number as a decimal, which must equal the int
            // result after a cast.
            decimal dSSN = utils.GenerateNewSSN(nSN, 4321);
            Assert.Equal(nSSN, (int)dSSN);
            Assert.True(utils.IsValidSSN(dSSN, nSN));
            Assert.False(utils.IsValidSSN(dSSN, nSN & ~0x40));
        }
    }

    // L4: modules.
    public class ModuleTests
    {
        [Fact]
        public void MakeModulesField_then_MakeModulesListFromField_gives_the_modules_back()
        {
            var arrModules = new ArrayList { 3, 0, 70, 150 };
            // The four ids become a 48-character field. Reading it back lists them ascending, so
            // 3, 0, 70, 150 returns as 0, 3, 70, 150.
            string strField = ModulesBitArray.MakeModulesField(ref arrModules);
            Assert.Equal(48, strField.Length);
            var arrBack = new ArrayList();
            ModulesBitArray.MakeModulesListFromField(strField, ref arrBack);
            Assert.Equal(new object[] { 0, 3, 70, 150 }, arrBack.ToArray());
        }

        [Fact]
        public void MakeModulesListFromField2_names_the_ids_in_range()
        {
            // m_ModuleNames is static, so these two names stay set for any later test.
            ModulesBitArray.m_ModuleNames[198] = "Last";
            ModulesBitArray.m_ModuleNames[199] = "Final";
            // Ids 200 and -1 lie out of range and are skipped, leaving 198 and 199 named in input
            // order.
            Assert.Equal("Last,Final", ModulesBitArray.MakeModulesListFromField2("198,200,-1,199"));

            var bits = new ModulesBitArray();
            bits.Set(198, true);
            bits.Set(199, true);
            Assert.True(bits.Get(199));
            Assert.False(bits.Get(197));
            // ToString lists the names of the set bits joined with commas.
            Assert.Equal("Last,Final", bits.ToString());
        }

        [Fact]
        public void UtilModuleList_parses_modules_with_version_licences_and_instances()
        {
            // The text holds modules 12 and 7. Module 12's values 3, 4, 5 and 2 follow its V, dot,
            // N and T parts, FindI gives module 7's place as 1, and an absent id gives null.
            var list = new UtilModuleList("12V3.4N5T2A7AV9");
            Assert.Equal(2, list.Count);
            UtilModuleData data = list.Find(12);
            Assert.Equal(new[] { 3, 4, 5, 2 }, new[] { data.m_nV1, data.m_nV2, data.m_nLicense, data.m_nInstance });
            Assert.Equal(1, list.FindI(7));
            Assert.Null(list.Find(9));
        }
    }

    // L5: Util1 and MyMessages.
    public class UtilTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps this folder name apart from any other.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "util" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own folder, created
        /// here and removed with its files in Dispose.
        /// </summary>
        public UtilTests() { Directory.CreateDirectory(m_strDir); }
        public void Dispose() { Directory.Delete(m_strDir, true); }

        [Fact]
        public void Hex_conversions()
        {
            // A leading x is skipped, and upper and lower case digits both read.
            Assert.Equal(31, Util1.StringHexToLong("x1F"));
            Assert.Equal(0xABCDEF, Util1.StringHexToLong("abcDEF"));
            Assert.True(Util1.IsHexString("09afAF"));
            Assert.False(Util1.IsHexString("0g"));
            // GetHexChar writes upper case.
            Assert.Equal('B', Util1.GetHexChar(11));
            Assert.Equal(12, Util1.GetHexValue('c'));
        }

        [Fact]
        public void Number_and_money_formats()
        {
            // The comma must read as a decimal mark in "1 234,56" and as a group mark in "12,345";
            // both bind any change to the parsing.
            Assert.Equal(1234.56m, Util1.MyToDecimal("1 234,56"));
            Assert.Equal(12345m, Util1.MyToDecimal("12,345"));
            // Text that is not a number gives 0 rather than an exception.
            Assert.Equal(0m, Util1.MyToDecimal("abc"));
            // Grouping is added to the whole part, and all three decimals are kept.
            Assert.Equal("-1,234,567.891", Util1.MyFormatNumber("-1234567.891"));
            Assert.Equal("123", Util1.MyFormatNumber(123));
            Assert.Equal("#,##0.00", Util1.CurrencyFormat(2));
            Assert.Equal("1,234.50", Util1.MyCurrencyString2(1234.5m));
            // 2.5 must round to 2, not 3.
            Assert.Equal(2, Util1.MyRoundMoney(2.5));
        }

        [Fact]
        public void Conversions_fall_back_on_bad_values()
        {
            // Bad input gives a fixed fallback instead of an exception: a fixed date, 0 for a
            // number, and an empty string for DBNull.
            Assert.Equal(new DateTime(1899, 12, 30), Util1.ConvertToDateTime("not a date"));
            Assert.Equal(0, Util1.ConvertToInt32("x"));
            Assert.Equal("", Util1.MyDbObjectString(DBNull.Value));
            // Every listed character is dropped, here both dashes.
            Assert.Equal("ab", Util1.String_Remove("a--b", new[] { '-' }));
        }

        [Fact]
        public void Control_checks()
        {
            var box = new TextBox { Text = "" };
            // An empty or blank box fails with one message each time.
            Assert.Single(UiHelper.CloseDialogs(() => Assert.False(Util1.CheckEmptyControl(box))));
            box.Text = "  ";
            Assert.Single(UiHelper.CloseDialogs(() => Assert.False(Util1.CheckEmptyControl(box))));
            box.Text = "  ";
            // With true as second argument, a blank box passes with no message and is set to "0".
            Assert.Empty(UiHelper.CloseDialogs(() => Assert.True(Util1.CheckNumberControl(box, true))));
            Assert.Equal("0", box.Text);
            box.Text = "12.5";
            // With false, "12.5" is refused as a number with one message, yet CheckCurrencyControl
            // accepts the same text.
            Assert.Single(UiHelper.CloseDialogs(() => Assert.False(Util1.CheckNumberControl(box, false))));
            Assert.True(Util1.CheckCurrencyControl(box, false));
            box.Text = "";
            // An empty box takes the given default "1.00" and passes.
            Assert.True(Util1.CheckCurrencyControl2(box, "1.00"));
            Assert.Equal("1.00", box.Text);
        }

        [Fact]
        public void Array_helpers()
        {
            string[] arrStr = null;
            // Non-string items are converted, so 5 becomes "5", and the count is returned.
            Assert.Equal(2, Util1.StringListToArray(new ArrayList { "a", 5 }, ref arrStr));
            Assert.Equal(new[] { "a", "5" }, arrStr);
            int[] arrInt = null;
            Assert.Equal(2, Util1.IntListToArray(new ArrayList { 4, 5 }, ref arrInt));
            Assert.Equal(new[] { 4, 5 }, arrInt);

            ArrayList inverse = null;
            // Two rows of three become three rows of two, so row 2 of the result holds the third
            // values, 3 and 6.
            Assert.True(Util1.InverseArray2D(new ArrayList { new object[] { 1, 2, 3 }, new object[] { 4, 5, 6 } }, ref inverse));
            Assert.Equal(new object[] { 3, 6 }, (object[])inverse[2]);

            var rows = new ArrayList { new object[] { "a", "b", null, "d" }, new object[] { "e", null, null, "h" } };
            int[] arrElm = null;
            int nElm = 0;
            // Between columns 1 and 3, only column 2 is null in every row, so one column goes.
            // Each row keeps its length, later values move left and the last stays doubled, giving
            // a, b, d, d.
            Assert.True(Util1.EliminateCols(rows, 1, 3, ref arrElm, ref nElm));
            Assert.Equal(1, nElm);
            Assert.Equal(new object[] { "a", "b", "d", "d" }, (object[])rows[0]);
            // With no column empty in every row, the call returns false.
            Assert.False(Util1.EliminateCols(new ArrayList { new object[] { "a", "b" } }, 0, 1, ref arrElm, ref nElm));
        }

        [Fact]
        public void Files_are_written_appended_and_read()
        {
            string strPath = Path.Combine(m_strDir, "a.txt");
            Assert.True(Util1.WriteStringToFile("first\n", strPath));
            Assert.True(Util1.AppendStringToFile("second", strPath));
            string strText = "";
            Assert.True(Util1.ReadTextFileToString(ref strText, strPath));
            // The appended text follows the first without a separator, and the text read back ends
            // with Environment.NewLine.
            Assert.Equal("first\nsecond" + Environment.NewLine, strText);
            // A missing file gives false and one message.
            Assert.Single(UiHelper.CloseDialogs(() => Assert.False(Util1.ReadTextFileToString(ref strText, Path.Combine(m_strDir, "none.txt")))));
        }

        [Fact]
        public void VerifyMAC_and_SplitComputerID()
        {
            int nError = 0;
            // Spaces around the MAC are ignored, and lower-case hex is accepted.
            Assert.True(Util1.VerifyMAC(" 00112233aabb ", ref nError));
            Assert.False(Util1.VerifyMAC("00112233445G", ref nError));
            // The error 12 is the place of the G counting from one; a four-character text gives
            // -2.
            Assert.Equal(12, nError);
            Assert.False(Util1.VerifyMAC("0011", ref nError));
            Assert.Equal(-2, nError);

            string strMAC = "";
            long nDist = 0, nProcessor = 0;
            // The three parts split at dashes, and the last two are hex, so 1F gives 31 and A
            // gives 10.
            Assert.True(Util1.SplitComputerID("001122AABBCC-1F-A", ref strMAC, ref nDist, ref nProcessor));
            Assert.Equal("001122AABBCC", strMAC);
            Assert.Equal(31, nDist);
            Assert.Equal(10, nProcessor);
            // Without the third part the split fails.
            Assert.False(Util1.SplitComputerID("001122AABBCC-1F", ref strMAC, ref nDist, ref nProcessor));
        }

        [Fact]
        public void LoadMessages_with_a_limit()
        {
            var arr = new ArrayList
            {
                new object[] { 1, "Jan-1", "Body<BR>two", "ann", "Subject", "NEW" },
                new object[] { 2, "Jan-2", "b", "bob", "s", "" },
            };
            string str = Util1.LoadMessages(arr, 1);
            // The first message is laid out as status, two spaces and subject, then sender and
            // date, a dashed line, and the body with <BR> turned into a line break. With a limit
            // of 1, the text ends with the count of messages left out.
            Assert.StartsWith("NEW  Subject\r\nFrom: ann     Date: Jan-1\r\n-----------------------\r\nBody\r\ntwo\r\n", str);
            Assert.EndsWith("\r\n 1 more messages...", str);
            // A limit of 0 still includes the second message.
            Assert.Contains("bob", Util1.LoadMessages(arr, 0));
        }

        [Fact]
        public void MenuItem_UpdateVisible_hides_leading_doubled_and_trailing_separators()
        {
            var menu = new MenuItem("Menu", new[] { new MenuItem("-"), new MenuItem("A"), new MenuItem("-"), new MenuItem("-"), new MenuItem("B"), new MenuItem("-") });
            // Leading and trailing separators and the second of two adjacent ones are hidden, the
            // items stay visible, and true is returned.
            Assert.True(Util1.MenuItem_UpdateVisible(menu));
            Assert.Equal(new[] { false, true, true, false, true, false }, menu.MenuItems.Cast<MenuItem>().Select(m => m.Visible).ToArray());

            var empty = new MenuItem("Empty", new[] { new MenuItem("-") });
            // A menu holding only a separator returns false.
            Assert.False(Util1.MenuItem_UpdateVisible(empty));
        }

        [Fact]
        public void Windows_are_centered_and_messages_kept()
        {
            using (var owner = new Form { Left = 100, Top = 100, Size = new System.Drawing.Size(400, 300) })
            using (var dlg = new Form { Size = new System.Drawing.Size(200, 100) })
            {
                // Centring gives 100 + (400 − 200) / 2 = 200 across and 100 + (300 − 100) / 2 =
                // 200 down.
                Util1.CenterOnParent(owner, dlg);
                Assert.Equal(200, dlg.Left);
                Assert.Equal(200, dlg.Top);
            }
            // MyMessages keeps the last text shown in a static field, read after the dialog is
            // closed.
            UiHelper.CloseDialogs(() => MyMessages.Show("kept"));
            Assert.Equal("kept", MyMessages.m_strLastMessage);
        }

        [Fact]
        public void GetThisModuleFileName_names_the_running_program()
        {
            // Under the test runner the path must name an existing .exe file.
            string strPath = Util1.GetThisModuleFileName();
            Assert.True(File.Exists(strPath));
            Assert.EndsWith(".exe", strPath);
        }
    }

    // L6: lists.
    public class ListTests
    {
        [Fact]
        public void DoSpecialInstructions_MERGE2_merges_the_rows_of_equal_key()
        {
            var rows = new ArrayList
            {
                new object[] { "1", "alice", "K1", "" },
                new object[] { "2", "bob", "K2", "x" },
                new object[] { "3", "alice", "K1", "y" },
            };
            // The instruction is padded and lower case, and must still be recognised.
            string[] arrInstructions = { " merge 2 " };
            UtilListFunctions.DoSpecialInstructions(ref rows, ref arrInstructions);
            // Rows 1 and 3 agree in columns 1 and 2 and merge into the first one's place. Their
            // first values join as "1,3", and the empty last value is filled with "y".
            Assert.Equal(2, rows.Count);
            Assert.Equal(new object[] { "1,3", "alice", "K1", "y" }, (object[])rows[0]);
            Assert.Equal(new object[] { "2", "bob", "K2", "x" }, (object[])rows[1]);
        }

        [Fact]
        public void Merge2Arrays_copies_the_matching_rows_values()
        {
            var rows1 = new ArrayList { new object[18], new object[18], new object[18] };
            ((object[])rows1[0])[0] = 1;
            ((object[])rows1[1])[0] = 2;
            ((object[])rows1[2])[0] = 2;
            var rows2 = new ArrayList { new object[] { 2, "two" }, new object[] { 2, "again" }, new object[] { 3, "three" } };
            object param = null;
            // Keys come from column 0 of both lists, and with MyMergeByKeys2 a match's second
            // value lands in column 17. Both key-2 rows take "two", the first match, while key 1
            // has no match and stays null.
            UtilListFunctions.Merge2Arrays(ref rows1, ref rows2, 0, 0, Comparer.Default, null, null, new MyMergeByKeys2(), ref param);
            Assert.Null(((object[])rows1[0])[17]);
            Assert.Equal("two", ((object[])rows1[1])[17]);
            Assert.Equal("two", ((object[])rows1[2])[17]);
        }

        [Fact]
        public void SqlCommandList_and_the_dictionaries()
        {
            var list = new SqlCommandList();
            list.Add("SELECT 1;", 1);
            list.Add("UPDATE X SET A = 1;", 0);
            string[] arrStr = null;
            int[] arrInt = null;
            // The count is returned, and both arrays keep the order of adding.
            Assert.Equal(2, list.MakeArrays(ref arrStr, ref arrInt));
            Assert.Equal(new[] { "SELECT 1;", "UPDATE X SET A = 1;" }, arrStr);
            Assert.Equal(new[] { 1, 0 }, arrInt);

            var dict = new StringToIntDictionary();
            dict.Add("Users", 5);
            // Keys match without regard to case, and a missing key gives -1 instead of throwing.
            Assert.Equal(5, dict["USERS"]);
            Assert.True(dict.Contains("users"));
            Assert.Equal(-1, dict["missing"]);
        }

        [Fact]
        public void Row_sorters_and_the_binary_search()
        {
            var arr = new object[] { new object[] { "b", 2 }, new object[] { "C", 3 }, new object[] { "a", 1 } };
            // Ascending on column 0 puts "C" after "b", so upper case does not sort first.
            Array.Sort(arr, new mySortRows(0, false));
            Assert.Equal(new[] { "a", "b", "C" }, arr.Select(r => ((object[])r)[0]).ToArray());
            // True sorts column 1 descending.
            Array.Sort(arr, new mySortRows(1, true));
            Assert.Equal(new object[] { 3, 2, 1 }, arr.Select(r => ((object[])r)[1]).ToArray());

            Array.Sort(arr, new mySortRows_String(0));
            // The search must use the same column and order as the sort: "b" is found at 1, and a
            // missing "z" gives a negative index.
            Assert.Equal(1, Array.BinarySearch(arr, "b", new myBinarySearchRows_String(0)));
            Assert.True(Array.BinarySearch(arr, "z", new myBinarySearchRows_String(0)) < 0);
        }
    }

    // L12: CUtilAccessDB without a database.
    public class AccessDbTests
    {
        [Fact]
        public void Bin_Write_then_Bin_Read_for_each_type()
        {
            // Every value must be read with the TypeCode and in the order it was written, and both
            // sides use Encoding.Unicode. A null written as Int32 reads back as 0.
            object[] arrValues = { "text", 5, 6L, 7.5m, 8.25, 9.5f, 10UL, 11U, (ushort)12, true, 'c', (byte)13, (short)14, (sbyte)-15, new DateTime(2026, 1, 2) };
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, Encoding.Unicode);
            foreach (object obj in arrValues)
            {
                object o = obj;
                CUtilAccessDB.Bin_Write(ref bw, ref o, Type.GetTypeCode(obj.GetType()));
            }
            object oNull = null;
            CUtilAccessDB.Bin_Write(ref bw, ref oNull, TypeCode.Int32);
            ms.Position = 0;
            var br = new BinaryReader(ms, Encoding.Unicode);
            foreach (object obj in arrValues)
            {
                object o = null;
                CUtilAccessDB.Bin_Read(ref br, ref o, Type.GetTypeCode(obj.GetType()));
                // A DateTime comes back as its string form, so the expected value is converted
                // first.
                Assert.Equal(obj is DateTime ? obj.ToString() : obj, o);
            }
            object oRead = null;
            CUtilAccessDB.Bin_Read(ref br, ref oRead, TypeCode.Int32);
            Assert.Equal(0, oRead);
        }

        [Fact]
        public void DeSerializeDB_reads_SerializeDBs_layout_and_refuses_no_columns()
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms, Encoding.Unicode);
            // The stream follows the layout DeSerializeDB reads: two counts, both 2, then each
            // column's title, type name and TypeCode as an int, then each row's values in column
            // order.
            bw.Write(2);
            bw.Write(2);
            bw.Write("ID"); bw.Write("Integer"); bw.Write((int)TypeCode.Int32);
            bw.Write("Name"); bw.Write("VarChar"); bw.Write((int)TypeCode.String);
            bw.Write(1); bw.Write("one");
            bw.Write(2); bw.Write("two");
            // The second call reads these two zeros; with no columns it returns false and leaves
            // the rows list empty.
            bw.Write(0);
            bw.Write(0);
            ms.Position = 0;
            var br = new BinaryReader(ms, Encoding.Unicode);
            ArrayList rows = null;
            long nCols = 0, nRows = 0;
            string[] arrTypes = null, arrTitles = null;
            Assert.True(CUtilAccessDB.DeSerializeDB(ref br, ref rows, ref nCols, ref nRows, ref arrTypes, ref arrTitles));
            Assert.Equal(new[] { "ID", "Name" }, arrTitles);
            Assert.Equal(new[] { "Integer", "VarChar" }, arrTypes);
            Assert.Equal(new object[] { 2, "two" }, (object[])rows[1]);
            Assert.False(CUtilAccessDB.DeSerializeDB(ref br, ref rows, ref nCols, ref nRows, ref arrTypes, ref arrTitles));
            Assert.Empty(rows);
        }

        [Fact]
        public void Transfer_coding_and_invoice_numbers()
        {
            byte[] data = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray(), coded = null, back = null;
            Assert.True(CUtilAccessDB.Code_TransferBuffer(ref data, ref coded));
            // Each byte becomes two, so 256 bytes code to 512, and decoding gives the 256 back.
            Assert.Equal(512, coded.Length);
            Assert.True(CUtilAccessDB.Decode_TransferBuffer(ref coded, ref back));
            Assert.Equal(data, back);
            // 32 is a value Decode_byte refuses with -1, while a byte coded with Code_byte decodes
            // back to 11.
            Assert.Equal(-1, CUtilAccessDB.Decode_byte(32));
            Assert.Equal(11, CUtilAccessDB.Decode_byte(CUtilAccessDB.Code_byte(11, 2)));

            string strPrefix = "", strNext = "";
            // The trailing digits count up with their width kept, 0099 to 0100, and the letters
            // before them come out as the prefix. "999" grows to "1000".
            Assert.Equal("INV0100", CUtilAccessDB.GetNextInvoiceNo("INV0099", ref strPrefix, ref strNext));
            Assert.Equal("INV", strPrefix);
            Assert.Equal("0100", strNext);
            Assert.Equal("1000", CUtilAccessDB.GetNextInvoiceNo("999", ref strPrefix, ref strNext));
        }
    }

    // C1: LibCLR4.Utils.
    public class LibClr4Tests
    {
        [Fact]
        public void StartApp_starts_an_existing_program_and_nothing_for_a_missing_path()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "app" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            string strScript = Path.Combine(strDir, "start.sh"), strMarker = Path.Combine(strDir, "started");
            // The script only creates the marker, so the marker's existence shows StartApp ran it.
            // chmod with ACCESSPERMS makes the script executable.
            File.WriteAllText(strScript, "#!/bin/sh\ntouch '" + strMarker + "'\n");
            Mono.Unix.Native.Syscall.chmod(strScript, Mono.Unix.Native.FilePermissions.ACCESSPERMS);

            new LibCLR4.Utils().StartApp(strScript);
            // Waits up to 100 times 50 ms, that is 5 seconds, for the started process to create
            // the marker.
            for (int i = 0; i < 100 && !File.Exists(strMarker); ++i) System.Threading.Thread.Sleep(50);
            Assert.True(File.Exists(strMarker));

            new LibCLR4.Utils().StartApp(Path.Combine(strDir, "none.sh"));
            LibCLR4.Utils.OpenPDF(Path.Combine(strDir, "none.pdf"));
            // The missing script and PDF must raise no exception and create no file, so only the
            // script and the marker remain.
            Assert.Equal(new[] { "start.sh", "started" }, Directory.GetFiles(strDir).Select(Path.GetFileName).OrderBy(s => s).ToArray());
            Directory.Delete(strDir, true);
        }
    }
}
