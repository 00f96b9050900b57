/*
 * Shows database rows in a details ListView and sorts them on header clicks. Rows arrive as an
 * ArrayList of object[], either from a caller through InitializeList or ReloadDB(ref ...), or by
 * running the SQL given to SetSql through ReloadDB(). Every path ends in FillList, which copies
 * the rows into m_arrRows, sorts the copy with RowComparer by m_nSortCol and m_bSortDesc, and
 * rebuilds the items. The sort column and direction persist across reloads, and every cell read
 * goes through GetCell and m_ArrColumnMap.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

namespace MyUtilSpace
{
    public enum SortTypes
    {
        Sort_String,
        Sort_Number,
        Sort_Date
    }

    // A report list: one row (object[]) per item. The first column is the row's id, kept in
    // the item's Tag; a click on a column header sorts by that column, a second click reverses.
    // The number column is renumbered whenever the rows are shown again.
    public class ListCtrlDbReport : ListView
    {
        public bool m_bShowNumberCol = false;
        public bool m_bHideColId = false;
        public SortTypes[] m_arrSortType = null;
        public int[] m_ArrPercentWidth = null;
        public string[] m_ArrTitles = null;
        public int[] m_ArrColumnMap = null;

        public bool m_DB_bUseDefaultCredentials = false;
        public bool m_DB_bServerDB = MyAppData.MyConstants.m_bServerDB;
        public string m_DB_strDbName = "";
        public string m_DB_strDbPass = MyAppData.MyConstants_SK.m_strDbPassword_SK;

        protected ArrayList m_arrRows = new ArrayList();
        protected string m_strSql = "";
        /// <summary>
        /// A value of -1 means unsorted, and FillList skips sorting for any value outside the
        /// current columns.
        /// </summary>
        protected int m_nSortCol = -1;
        protected bool m_bSortDesc = false;

        public ListCtrlDbReport()
        {
            this.View = View.Details;
            this.FullRowSelect = true;
            this.ColumnClick += new ColumnClickEventHandler(this.ListCtrlDbReport_ColumnClick);
        }

        public void InitializeList(ref ArrayList objArrArr, int[] arrColumnMap, bool bUnused,
            ref string[] arrTitles, int[] arrPercentWidth, SortTypes[] arrSortTypes, int[] arrUnused,
            HorizontalAlignment[] arrAlign)
        {
            m_ArrColumnMap = arrColumnMap;
            m_ArrTitles = arrTitles;
            m_ArrPercentWidth = arrPercentWidth;
            m_arrSortType = arrSortTypes;

            this.Columns.Clear();
            // Widths are percentages of the current client width using integer division, so a
            // 400-pixel list and 25 give 100, and columns without a percentage keep the default
            // width. The columns come from arrTitles, so the column count is the title count.
            int nWidth = this.ClientSize.Width;
            for (int i = 0; i < arrTitles.Length; ++i)
            {
                ColumnHeader col = new ColumnHeader();
                col.Text = arrTitles[i];
                if (arrPercentWidth != null && i < arrPercentWidth.Length)
                    col.Width = nWidth * arrPercentWidth[i] / 100;
                if (arrAlign != null && i < arrAlign.Length)
                    col.TextAlign = arrAlign[i];
                this.Columns.Add(col);
            }
            // Must come after the column setup, since FillList sizes each item's text array by
            // Columns.Count.
            FillList(objArrArr);
        }

        public void InitializeList3(ArrayList objArrArr, string[] arrTitles, int[] arrPercentWidth, SortTypes[] arrSortTypes)
        {
            InitializeList(ref objArrArr, null, false, ref arrTitles, arrPercentWidth, arrSortTypes, null, null);
        }

        public void SetSortInfo(int nCol, bool bDesc, string strUnused)
        {
            m_nSortCol = nCol;
            m_bSortDesc = bDesc;
            FillList(m_arrRows);
        }

        // The number column shows the row number 1..n in the order shown.
        public void ResetColNumber()
        {
            if (!m_bShowNumberCol)
                return;
            for (int i = 0; i < this.Items.Count; ++i)
                this.Items[i].Text = (i + 1).ToString();
        }

        // New rows, with the same columns and sort.
        public void ReloadDB(ref ArrayList objArrArr, ref string[] arrTitlesToPreserve)
        {
            FillList(objArrArr);
        }

        public void SetSql(string strSql)
        {
            m_strSql = strSql;
        }

        // Runs the SQL on the database of the m_DB_* settings and shows its rows.
        public bool ReloadDB()
        {
            int nErrorCode = 0;
            string strErrorMsg = "";
            object[] arrReturnSqlResults = null;
            long nRowsAffected = 0;
            ArrayList[] arrArrValReturns = null;
            object[] ArrArrTitles = null;
            bool bNoDbName = m_DB_strDbName == null || m_DB_strDbName.Length == 0;
            // Only the first result set and its titles are used, matching the single statement
            // sent. On failure the error text goes through MyMessages.Show, which also keeps it as
            // the last message.
            if (!UtilThisApp.DoCommandsGeneral(false, bNoDbName, m_DB_bServerDB, m_DB_strDbName, m_DB_strDbPass,
                ref nErrorCode, ref strErrorMsg, null, null, ref arrReturnSqlResults, ref nRowsAffected,
                new string[] { m_strSql }, ref arrArrValReturns, ref ArrArrTitles))
            {
                MyMessages.Show(strErrorMsg);
                return false;
            }
            ArrayList objArrArr = arrArrValReturns[0];
            // Columns are built from the returned titles only on the first load. Later loads keep
            // the existing headers and widths and just replace the rows.
            if (m_ArrTitles == null || this.Columns.Count == 0)
            {
                string[] arrTitles = (string[])ArrArrTitles[0];
                InitializeList(ref objArrArr, m_ArrColumnMap, false, ref arrTitles, m_ArrPercentWidth, m_arrSortType, null, null);
            }
            else
                FillList(objArrArr);
            return true;
        }

        // Shows the rows in the order of the sort column, if one is set.
        protected void FillList(ArrayList objArrArr)
        {
            // Copies the list so sorting never reorders the caller's ArrayList, though the row
            // arrays themselves are shared. Each element must be an object[], or the foreach cast
            // throws.
            m_arrRows = objArrArr != null ? new ArrayList(objArrArr) : new ArrayList();
            if (m_nSortCol >= 0 && m_nSortCol < this.Columns.Count)
            {
                SortTypes sortType = SortTypes.Sort_String;
                if (m_arrSortType != null && m_nSortCol < m_arrSortType.Length)
                    sortType = m_arrSortType[m_nSortCol];
                m_arrRows.Sort(new RowComparer(this, m_nSortCol, sortType, m_bSortDesc));
            }
            this.BeginUpdate();
            this.Items.Clear();
            int nCols = this.Columns.Count;
            foreach (object[] arrRow in m_arrRows)
            {
                string[] arrText = new string[nCols];
                for (int i = 0; i < nCols; ++i)
                    arrText[i] = Util1.MyDbObjectString(GetCell(arrRow, i));
                if (m_bHideColId)
                    arrText[0] = "";
                ListViewItem item = new ListViewItem(arrText);
                // Tag takes raw element 0, not the mapped column, so the id survives column
                // mapping, m_bHideColId and renumbering.
                item.Tag = arrRow[0];
                this.Items.Add(item);
            }
            this.EndUpdate();
            ResetColNumber();
        }

        protected object GetCell(object[] arrRow, int nCol)
        {
            // Example: with the map {0,3,1}, shown column 1 reads element 3. An index past the
            // row's end gives null, which MyDbObjectString turns into "".
            int nIndex = m_ArrColumnMap != null ? m_ArrColumnMap[nCol] : nCol;
            return nIndex < arrRow.Length ? arrRow[nIndex] : null;
        }

        private void ListCtrlDbReport_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // A new column sorts ascending, and a repeat click on the same column toggles
            // direction. Clicking column 2 twice gives ascending then descending, and clicking
            // column 1 after that gives ascending again.
            m_bSortDesc = (e.Column == m_nSortCol) ? !m_bSortDesc : false;
            m_nSortCol = e.Column;
            FillList(m_arrRows);
        }

        // Dates come as "MMM-d-yyyy hh:nn:ss AM/PM"; an empty one is no date.
        public static DateTime ParseDate(object obj)
        {
            DateTime dt;
            // InvariantCulture fixes the month abbreviations. Any text that does not match gives
            // DateTime.MinValue, so such cells sort before real dates in ascending order.
            if (DateTime.TryParseExact(Util1.ConvertToString(obj), "MMM-d-yyyy hh:mm:ss tt",
                CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return dt;
            return DateTime.MinValue;
        }

        /// <summary>
        /// Compares two rows by one mapped cell. ArrayList.Sort is not stable, so rows with equal
        /// keys may change relative order between sorts.
        /// </summary>
        private class RowComparer : IComparer
        {
            private ListCtrlDbReport m_list;
            private int m_nCol;
            private SortTypes m_sortType;
            private bool m_bDesc;

            public RowComparer(ListCtrlDbReport list, int nCol, SortTypes sortType, bool bDesc)
            {
                m_list = list;
                m_nCol = nCol;
                m_sortType = sortType;
                m_bDesc = bDesc;
            }

            public int Compare(object x, object y)
            {
                object obj1 = m_list.GetCell((object[])x, m_nCol);
                object obj2 = m_list.GetCell((object[])y, m_nCol);
                int nRet;
                // Numbers that fail to convert count as 0, and strings use the current culture's
                // String.Compare. Negating the result reverses the order for descending.
                if (m_sortType == SortTypes.Sort_Number)
                    nRet = Util1.ConvertToDouble(obj1).CompareTo(Util1.ConvertToDouble(obj2));
                else if (m_sortType == SortTypes.Sort_Date)
                    nRet = ParseDate(obj1).CompareTo(ParseDate(obj2));
                else
                    nRet = String.Compare(Util1.MyDbObjectString(obj1), Util1.MyDbObjectString(obj2));
                return m_bDesc ? -nRet : nRet;
            }
        }
    }
}
