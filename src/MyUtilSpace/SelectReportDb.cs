using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using TORROVIODataViewer;
using System.Data.OleDb;
using System.Data;

namespace MyUtilSpace
{
	/// <summary>
	/// Dialog that lists report rows, either from a SQL query or from given data, and records the
	/// selected rows when it closes with OK.
	/// </summary>
	public class SelectReportDb : GeneralReportDB
	{
		public object[] m_arrobjSelectedTags;
		public object[] m_arrArrSelectedRows;
		private System.ComponentModel.IContainer components;

		public SelectReportDb(string strSql)
		{
			m_arrobjSelectedTags = null;
			m_arrArrSelectedRows = null;
			InitializeComponent();

			m_OldClientSize = this.ClientSize;
			m_bSizeInitialized = true;
			this.buttonCancel1.Enabled = true;
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel1;
			
			// The list loads its rows from the database here. The other constructor fills it from
			// ArrArrData instead.
			this.listView1.SetSql(strSql);
			this.listView1.ReloadDB();
		}
		public SelectReportDb(ArrayList ArrArrData, string[] ArrTitles, int[] ArrPercentWidth, SortTypes[] arrSortTypes, string strSql)
		{
			m_arrobjSelectedTags = null;
			m_arrArrSelectedRows = null;
			InitializeComponent();

			m_OldClientSize = this.ClientSize;
			m_bSizeInitialized = true;

			// An empty strSql leaves the list's SQL unset, so only the given data is shown.
			if(strSql.Length > 0)
				this.listView1.SetSql(strSql);
			this.listView1.InitializeList3(ArrArrData, ArrTitles, ArrPercentWidth, arrSortTypes);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			MyInitializeComponent1();
			this.SuspendLayout();
			
			MyInitializeComponent2();
			
			this.listView1.Size = new System.Drawing.Size(604, 353);
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			this.buttonOK.Location = new System.Drawing.Point(447,359); 
			this.buttonOK.Size = new System.Drawing.Size(75,23); 
			this.ExtraFunctionsBtn.Location = new System.Drawing.Point(364, 359); 
			this.ExtraFunctionsBtn.Size = new System.Drawing.Size(75,23); 
			this.buttonCancel1.Location = new System.Drawing.Point(531,359); 
			this.buttonCancel1.Size = new System.Drawing.Size(75,23); 

			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(615, 389);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Location = new System.Drawing.Point(0, 0);
			this.MinimumSize = new System.Drawing.Size(190, 125);
			this.Name = "SelectReportDb";
			this.ResumeLayout(false);

		}
		#endregion
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click closes the dialog with OK only when CanExitDialog accepts, that is,
			// when at least one row is selected.
			if(CanExitDialog(DialogResult.OK))
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Cancel is always allowed. OK needs at least one selected row, and it snapshots each
		/// selected row's Tag and sub-item texts, because the list is gone after the form closes.
		/// </summary>
		public override bool CanExitDialog(DialogResult res)
		{
			if(res == DialogResult.Cancel)
				return true;
			if(this.listView1.SelectedItems.Count == 0)
				return false;
			
			int nCount = this.listView1.SelectedItems.Count;
			m_arrobjSelectedTags = new object[nCount];
			m_arrArrSelectedRows = new object[nCount];
			
			for(int ii = 0; ii < nCount; ++ii)
			{
				m_arrobjSelectedTags[ii] = this.listView1.SelectedItems[ii].Tag;
				int jj;
				int nSubCount = this.listView1.SelectedItems[ii].SubItems.Count;
				m_arrArrSelectedRows[ii] = new string[nSubCount];
				for(jj = 0; jj < nSubCount; ++jj)
				{
					((string[])(m_arrArrSelectedRows[ii]))[jj] = this.listView1.SelectedItems[ii].SubItems[jj].Text;
				}
			}
			return true;
		}

		/// <summary>
		/// Valid only after an OK close. Before that the arrays are null.
		/// </summary>
		public int SelectedCount()
		{
			return this.m_arrobjSelectedTags.Length;
		}
		public object SelectedTag(int nIndex)
		{
			return this.m_arrobjSelectedTags[nIndex];
		}
		public string SelectedText(int nIndex, int nSubIndex)
		{
			return ((string[])(m_arrArrSelectedRows[nIndex]))[nSubIndex];
		}
	}
	// Sorting array
	public class mySortRows_String : IComparer
	{
		public int m_nActiveCol;
		public mySortRows_String(int nActiveCol)
		{
			this.m_nActiveCol = nActiveCol;
		}
		public int Compare(Object x, Object y)
		{
			Object xValue = ((Object[])x)[m_nActiveCol];
			Object yValue = ((Object[])y)[m_nActiveCol];
			if (xValue == null)  xValue = "";
			if (yValue == null)  yValue = "";

			return ((string)xValue).CompareTo((string)yValue);  
		}
	}

	/// <summary>
	/// For Array.BinarySearch: x is a row and y is the string key. The array must already be sorted
	/// by the same column with mySortRows_String, or the search result is meaningless.
	/// </summary>
	public class myBinarySearchRows_String : IComparer
	{
		public int m_nActiveCol;
		public myBinarySearchRows_String(int nActiveCol)
		{
			this.m_nActiveCol = nActiveCol;
		}
		public int Compare(Object x, Object y)
		{
			Object xValue = ((Object[])x)[m_nActiveCol];
			return ((string)xValue).CompareTo((string)y);  
		}
	}
	/// <summary>
	/// Orders rows by one column with case-insensitive comparison. Descending order is obtained by
	/// swapping the arguments.
	/// </summary>
	public class mySortRows : IComparer
	{
		public int m_nActiveCol;
		public bool m_nDescending;
		public CaseInsensitiveComparer m_compDefault = new CaseInsensitiveComparer();
		public mySortRows(int nActiveCol, bool bDesc)
		{
			this.m_nActiveCol = nActiveCol;
			this.m_nDescending = bDesc;
		}
		public int Compare(Object x, Object y)
		{
			Object xValue = ((Object[])x)[m_nActiveCol];
            Object yValue = ((Object[])y)[m_nActiveCol];
            if (m_nDescending)
                return m_compDefault.Compare(yValue, xValue);
            return m_compDefault.Compare(xValue, yValue);
		}
	}
	/// <summary>
	/// Holds up to nRowCount rows copied from an OLE DB reader, one object[] per row, which can
	/// then be sorted by a column.
	/// </summary>
	public class SimDbData
	{
		private int m_nRowCount;
		private int m_nColCount;
		private string[] m_strArrTitles = null;
		private string[] m_wArrTypes = null;
		private object[] m_ptrArrData = null;
		public SimDbData()
		{
			return;
		}
		~SimDbData()
		{
			this.ClearData();
			return;
		}
		public void ClearData()
		{
			m_nRowCount = 0;
			m_nColCount = 0;
			this.m_strArrTitles = null;
			this.m_wArrTypes = null;
			this.m_ptrArrData = null;
		}
		public bool Initialize(OleDbDataReader rd, int nRowCount)
		{
			this.ClearData();
			// A null reader, an empty result or a non-positive row count leaves the table cleared
			// and returns false.
			if(rd == null || !rd.HasRows || nRowCount <= 0)
				return false;
			m_nColCount = rd.FieldCount;
			if(m_nColCount <= 0)
				return false;

			this.m_nRowCount = nRowCount;
			this.m_strArrTitles = new string[m_nColCount];
			this.m_wArrTypes = new string[m_nColCount];
			this.m_ptrArrData = new object[m_nRowCount];

			int j;
			for(j = 0; j < m_nColCount; ++j)
			{
				m_strArrTitles[j] = rd.GetName(j);
				m_wArrTypes[j] =  rd.GetDataTypeName(j);
			}
			for(int ii = 0; ii < m_nRowCount; ++ii)
			{
				if(!rd.Read())
					break;
				object[] arrTrendData = new object[m_nColCount];
				m_ptrArrData[ii] = arrTrendData;
				for(j = 0; j < m_nColCount; ++j)
				{
					// DBNull cells are stored as null, so GetCellData returns null and
					// GetCellData_String returns "" for them.
					if(rd[j] == null || rd[j] == System.DBNull.Value)
						continue;
					arrTrendData[j] = rd[j];
				}
			}
			return true;
		}
		public int GetRows()
		{
			return m_nRowCount;
		}		
		public int GetCols()
		{
			return m_nColCount;
		}		
		public string GetTitle(int nColIndex)
		{
			return m_strArrTitles[nColIndex];
		}
		public object GetCellData(int nRow, int nCol)
		{
			// Out-of-range indexes return null instead of throwing.
			if(nRow >= 0 && nRow < m_nRowCount && nCol >= 0 && nCol < m_nColCount)
				return ((object[])m_ptrArrData[nRow])[nCol];
			return null;
		}
		public string GetCellData_String(int nRow, int nCol)
		{
			if(nRow >= 0 && nRow < m_nRowCount && nCol >= 0 && nCol < m_nColCount)
				return String.Format("{0}", ((object[])m_ptrArrData[nRow])[nCol]);
			return "";
		}
		public void Sort(int nCol, bool bDesc)
		{
			mySortRows comp = new mySortRows(nCol, bDesc);
			// Reorders the rows in place, so row indexes used earlier refer to different rows
			// after sorting.
			System.Array.Sort(m_ptrArrData, comp);
			return;
		}
	}
}
