/*
 * Shows a resizable window listing the active installs recorded against one serial number, read
 * from the licence database. The constructor first calls ReadData, whose first query decides
 * whether the serial is a group pack. That choice fixes the column layout handed to the report
 * list control. ReadData is run again by RefreshList, from the Refresh button and from a
 * five-minute timer. Open windows are kept in a shared list,
 * MyAppData.AppData_SK.m_arrActiveUsersDlgs: NewDlg searches it, the constructor adds to it and
 * Dispose removes from it, so there is at most one window per serial number.
 */
namespace SoftkeyManager
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ActiveUsers : Form
    {
        /// <summary>
        /// Baseline list size, captured once; each resize adds the client-size change to this, not
        /// to the current size, so rounding never accumulates.
        /// </summary>
        protected Size m_szListView;
        /// <summary>
        /// False until the baseline positions and sizes have been captured; ActiveUsers_Resize
        /// captures them itself if it runs while this is still false.
        /// </summary>
        protected bool m_bSizeInitialized;
        /// <summary>
        /// Cleared by ReadData when a query fails or the serial number has no row; it stays true
        /// otherwise.
        /// </summary>
        public bool m_bValidData;
        public int m_nSN;
        public string m_strDbName;
        public string m_strSnInfo;
        public string m_strExpiry;
        /// <summary>
        /// Set from bit 0 of SN.GROUPPACK; when set, the list also shows the user and sub-serial
        /// columns (9 instead of 7).
        /// </summary>
        public bool m_bIsGroup;
        /// <summary>
        /// Baseline control positions, each shifted by the same width and height change on resize,
        /// so the buttons and note stay anchored to the bottom-right corner.
        /// </summary>
        protected Point m_OldbuttonOK;
        protected Point m_OldbuttonRefresh;
        protected Point m_OldbuttonAbout;
        protected Point m_OldbuttonHelp;
        protected Point m_OldReset;
        protected Point m_Oldlabel1;
        protected Size m_OldClientSize;
        public bool m_bIsMasterVersion;
        public MyUtilSpace.ListCtrlDbReport listView1;
        private IContainer components;
        private Button buttonOK;
        private Button buttonRefresh;
        private Button Reset;
        private Button buttonAbout;
        private Button buttonHelp;
        private Label label1;
        private System.Windows.Forms.TextBox textBoxInfo;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Order matters: controls must exist before the baselines are captured, and ReadData must
        /// run before the column layout is chosen, because it sets m_bIsGroup, m_strSnInfo and
        /// m_strExpiry.
        /// </summary>
        public ActiveUsers(bool bIsMasterVersion, int nSN, string strDbName)
        {
            this.Text = "License Monitor (Ralrorix-hosted)";
            this.m_bIsMasterVersion = bIsMasterVersion;
            this.m_bSizeInitialized = false;
            this.m_bValidData = true;
            this.m_nSN = nSN;
            this.m_strDbName = strDbName;
            this.InitializeComponent();
            this.m_OldClientSize = this.ClientSize;
            // The window cannot shrink below roughly six button heights of list. At designer sizes
            // the list bottom is 51 + 613 = 664 and 6 × 35 = 210, so the minimum client height is
            // 743 − 664 + 210 = 289. That leaves the list 613 − 454 = 159 px high.
            base.MinimumSize = new Size(this.Size.Width, (this.Size.Height - this.listView1.Bottom) + (this.buttonOK.Size.Height * 6));
            this.m_OldbuttonOK = this.buttonOK.Bounds.Location;
            this.m_OldbuttonRefresh = this.buttonRefresh.Bounds.Location;
            this.m_OldbuttonAbout = this.buttonAbout.Bounds.Location;
            this.m_OldbuttonHelp = this.buttonHelp.Bounds.Location;
            this.m_OldReset = this.Reset.Bounds.Location;
            this.m_Oldlabel1 = this.label1.Bounds.Location;
            this.m_szListView = this.listView1.Size;
            this.m_bSizeInitialized = true;
            ArrayList objArrArrReturn = null;
            this.ReadData(ref objArrArrReturn);
            // The column layout is chosen once here; later refreshes reload rows into the same
            // columns.
            int nColumns = 9;
            if (this.m_bIsGroup)
            {
                nColumns = 9;
            }
            else
            {
                nColumns = 7;
            }
            this.listView1.m_bShowNumberCol = true;
            this.listView1.m_bHideColId = true;
            int[] nArrSizeRatios = new int[nColumns];
            MyUtilSpace.SortTypes[] arrSortTypes = new MyUtilSpace.SortTypes[nColumns];
            string[] arrTitles = new string[nColumns];
            int[] arrColumnMap = null;
            int nSortIndex = 0;
            if (this.m_bIsGroup)
            {
                arrTitles[0] = "Index";
                arrTitles[1] = "User";
                arrTitles[2] = "Serial No.";
                arrTitles[3] = "Login Name";
                arrTitles[4] = "Computer";
                arrTitles[5] = "Checkout Type";
                arrTitles[6] = "Activation Date";
                arrTitles[7] = "Expiry Date";
                arrTitles[8] = "Modules";
                nArrSizeRatios[0] = 5;
                nArrSizeRatios[1] = 10;
                nArrSizeRatios[2] = 10;
                nArrSizeRatios[3] = 10;
                nArrSizeRatios[4] = 10;
                nArrSizeRatios[5] = 5;
                nArrSizeRatios[6] = 20;
                nArrSizeRatios[7] = 20;
                nArrSizeRatios[8] = 300;
                arrSortTypes[0] = MyUtilSpace.SortTypes.Sort_Number;
                arrSortTypes[1] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[2] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[3] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[4] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[5] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[6] = MyUtilSpace.SortTypes.Sort_Date;
                arrSortTypes[7] = MyUtilSpace.SortTypes.Sort_Date;
                arrSortTypes[8] = MyUtilSpace.SortTypes.Sort_String;
                // Column 6 is Activation Date, the initial sort column for group serials.
                nSortIndex = 6;
            }
            else
            {
                // Non-group view: display column n shows query column arrColumnMap[n]. Query
                // columns 1 and 2 (SSN.INFO and INSTALLS.SSN) are skipped, so display column 1
                // "Login Name" comes from query column 3 (INSTALLS.user1).
                arrColumnMap = new int[nColumns];
                arrColumnMap[0] = 0;
                arrColumnMap[1] = 3;
                arrColumnMap[2] = 4;
                arrColumnMap[3] = 5;
                arrColumnMap[4] = 6;
                arrColumnMap[5] = 7;
                arrColumnMap[6] = 8;
                arrTitles[0] = "Index";
                arrTitles[1] = "Login Name";
                arrTitles[2] = "Computer";
                arrTitles[3] = "Checkout Type";
                arrTitles[4] = "Activation date";
                arrTitles[5] = "Expiry date";
                arrTitles[6] = "Modules";
                nArrSizeRatios[0] = 5;
                nArrSizeRatios[1] = 15;
                nArrSizeRatios[2] = 15;
                nArrSizeRatios[3] = 5;
                nArrSizeRatios[4] = 25;
                nArrSizeRatios[5] = 25;
                nArrSizeRatios[6] = 300;
                arrSortTypes[0] = MyUtilSpace.SortTypes.Sort_Number;
                arrSortTypes[1] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[2] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[3] = MyUtilSpace.SortTypes.Sort_String;
                arrSortTypes[4] = MyUtilSpace.SortTypes.Sort_Date;
                arrSortTypes[5] = MyUtilSpace.SortTypes.Sort_Date;
                arrSortTypes[6] = MyUtilSpace.SortTypes.Sort_String;
                // Display column 4 maps to query column 6, so non-group serials also sort first by
                // Activation date.
                nSortIndex = 4;
            }
            this.listView1.m_arrSortType = arrSortTypes;
            this.listView1.m_ArrPercentWidth = nArrSizeRatios;
            this.listView1.m_ArrTitles = arrTitles;
            this.listView1.m_ArrColumnMap = arrColumnMap;
            this.listView1.m_DB_bUseDefaultCredentials = false;
            this.listView1.m_DB_bServerDB = MyAppData.MyConstants.m_bServerDB;
            this.listView1.m_DB_strDbName = this.m_strDbName;
            this.listView1.m_DB_strDbPass = MyAppData.MyConstants_SK.m_strDbPassword_SK;
            this.listView1.InitializeList(ref objArrArrReturn, arrColumnMap, false, ref arrTitles, nArrSizeRatios, arrSortTypes, null, null);
            // The Reset button is shown and enabled only in the master version.
            if (this.m_bIsMasterVersion)
            {
                this.Reset.Visible = true;
                this.Reset.Enabled = true;
            }
            else
            {
                this.Reset.Visible = false;
                this.Reset.Enabled = false;
            }
            this.listView1.SetSortInfo(nSortIndex, true, "");
            this.listView1.ResetColNumber();
            // Builds the header line: the serial's info text, the serial number and, when one is
            // set, the expiry, separated by runs of spaces.
            string str = this.m_strSnInfo + "                Serial Number: " + this.m_nSN;
            if (!string.IsNullOrEmpty(this.m_strExpiry))
            {
                str = str + "                Expiry: " + this.m_strExpiry;
            }
            this.textBoxInfo.Text = str;
            // Registers the window so NewDlg can find it by serial number; Dispose unregisters it.
            MyAppData.AppData_SK.m_arrActiveUsersDlgs.Add(this);
        }

        /// <summary>
        /// Moves the list and bottom controls by the change from the baseline client size. For
        /// example, widening by 100 px makes the list 1276 wide and moves Close from X 1083 to
        /// 1183.
        /// </summary>
        private void ActiveUsers_Resize(object sender, EventArgs e)
        {
            if (!this.m_bSizeInitialized)
            {
                this.m_OldClientSize = this.ClientSize;
                this.m_OldbuttonOK = this.buttonOK.Bounds.Location;
                this.m_OldbuttonRefresh = this.buttonRefresh.Bounds.Location;
                this.m_OldbuttonAbout = this.buttonAbout.Bounds.Location;
                this.m_OldbuttonHelp = this.buttonHelp.Bounds.Location;
                this.m_OldReset = this.Reset.Bounds.Location;
                this.m_Oldlabel1 = this.label1.Bounds.Location;
                this.m_szListView = this.listView1.Size;
                this.m_bSizeInitialized = true;
            }
            // A minimized form reports a zero client size, and applying that delta would shrink
            // the list to a negative size, so such events are ignored.
            if ((this.ClientSize.Width != 0) && (this.ClientSize.Height != 0))
            {
                int nDeltaWidth = this.ClientSize.Width - this.m_OldClientSize.Width;
                int nDeltaHeight = this.ClientSize.Height - this.m_OldClientSize.Height;
                this.listView1.Size = new Size(this.m_szListView.Width + nDeltaWidth, this.m_szListView.Height + nDeltaHeight);
                this.buttonOK.Bounds = new Rectangle(new Point(this.m_OldbuttonOK.X + nDeltaWidth, this.m_OldbuttonOK.Y + nDeltaHeight), this.buttonOK.Size);
                this.buttonRefresh.Bounds = new Rectangle(new Point(this.m_OldbuttonRefresh.X + nDeltaWidth, this.m_OldbuttonRefresh.Y + nDeltaHeight), this.buttonRefresh.Size);
                this.buttonAbout.Bounds = new Rectangle(new Point(this.m_OldbuttonAbout.X + nDeltaWidth, this.m_OldbuttonAbout.Y + nDeltaHeight), this.buttonAbout.Size);
                this.buttonHelp.Bounds = new Rectangle(new Point(this.m_OldbuttonHelp.X + nDeltaWidth, this.m_OldbuttonHelp.Y + nDeltaHeight), this.buttonHelp.Size);
                this.Reset.Bounds = new Rectangle(new Point(this.m_OldReset.X + nDeltaWidth, this.m_OldReset.Y + nDeltaHeight), this.Reset.Size);
                this.label1.Bounds = new Rectangle(new Point(this.m_Oldlabel1.X + nDeltaWidth, this.m_Oldlabel1.Y + nDeltaHeight), this.label1.Size);
            }
        }

        private void buttonAbout_Click(object sender, EventArgs e)
        {
            AboutBox1 dlg = new AboutBox1();
            dlg.ShowDialog();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            HelpDlg dlg = new HelpDlg();
            dlg.ShowDialog();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void buttonRefresh_Click(object sender, EventArgs e)
        {
            this.RefreshList();
        }

        /// <summary>
        /// Runs two commands in one DoCommandsGeneral call: result set 0 is the serial's own row
        /// and result set 1 is its active installs (STATUS = 1), newest activation first. On
        /// failure it shows a message, clears m_bValidData and leaves objArrArrReturn as passed in.
        /// </summary>
        public void ReadData(ref ArrayList objArrArrReturn)
        {
            // The computer column falls back in turn to INSTALLS.Computer, Machine.INFO, "MAC:"
            // plus MID1, then "HD:" plus HARDDISK. The LEFT JOIN keeps installs with no Machine
            // row, and a Machine row with SSN 0 matches any sub-serial.
            string[] strCmds = new string[] { 
                " SELECT SN.GROUPPACK, SN.INFO, SN.LICENSES, SN.INSTALLS, FORMAT(SN.EXPIRELICENSE, 'MMM-d-yyyy hh:nn:ss AM/PM') as [Expiry] FROM SN WHERE (SN.SN = " + this.m_nSN + "); ",
                " SELECT INSTALLS.INDEX, SSN.INFO, INSTALLS.SSN, " + " INSTALLS.user1, " + " IIF(Len([INSTALLS.Computer])>0,[INSTALLS.Computer]," + " IIf(Len([Machine.INFO])>0,[Machine.INFO],IIf(Len([INSTALLS.MID1])>0,'MAC:' & [INSTALLS.MID1],'HD:' & [INSTALLS.HARDDISK]))), " + " IIF(INSTALLS.CheckoutType=2,'Machine','User') , " + " format(INSTALLS.ACTIVATE,'MMM-d-yyyy hh:nn:ss AM/PM'), " + " IIF(INSTALLS.EXPIRE=0, '', format(INSTALLS.EXPIRE,'MMM-d-yyyy hh:nn:ss AM/PM')), " + " INSTALLS.Modules " + " FROM SSN INNER JOIN (INSTALLS " + 
                "  LEFT JOIN Machine ON " + " (INSTALLS.SN = Machine.SN) AND ((INSTALLS.SSN = Machine.SSN) OR (Machine.SSN=0)) AND " + " (INSTALLS.MID1 = Machine.MID1) AND (INSTALLS.PROCESSOR = Machine.PROCESSOR) AND " + "(INSTALLS.HARDDISK = Machine.HARDDISK)) " + " ON (SSN.SSN = INSTALLS.SSN) " + " WHERE (INSTALLS.STATUS = 1 ) AND (INSTALLS.SN = " + this.m_nSN + " ) order by INSTALLS.ACTIVATE desc; "
             };
            int nErrorCode = 0;
            string strError = "";
            object[] objArrResults = null;
            long nRowsAffected = 0L;
            ArrayList[] objArrReceiveArrays = null;
            object[] objArrTitles = null;
            if (!MyUtilSpace.UtilThisApp.DoCommandsGeneral(false, false, MyAppData.MyConstants.m_bServerDB, this.m_strDbName, MyAppData.MyConstants_SK.m_strDbPassword_SK, ref nErrorCode, ref strError, null, null, ref objArrResults, ref nRowsAffected, strCmds, ref objArrReceiveArrays, ref objArrTitles))
            {
                if (strError.Length == 0)
                {
                    strError = "ERROR: Record not Found.";
                }
                MessageBox.Show(this, strError);
                this.m_bValidData = false;
            }
            else
            {
                ArrayList arrSns = objArrReceiveArrays[0];
                // A successful call that returns no SN row is still reported as not found.
                if ((arrSns == null) || (arrSns.Count == 0))
                {
                    MessageBox.Show(this, "Record not Found.");
                    this.m_bValidData = false;
                }
                else
                {
                    object[] objArrSn = (object[]) arrSns[0];
                    this.m_bIsGroup = (MyUtilSpace.Util1.ConvertToInt32(objArrSn[0]) & 1) != 0;
                    this.m_strSnInfo = MyUtilSpace.Util1.ConvertToString(objArrSn[1]);
                    this.m_strExpiry = MyUtilSpace.Util1.ConvertToString(objArrSn[4]);
                    // An unset date formats as Dec-30-1899, day zero of the date scale, so it is
                    // shown as no expiry.
                    if (this.m_strExpiry.StartsWith("Dec-30-1899"))
                    {
                        this.m_strExpiry = "";
                    }
                    ArrayList arrInstalls = objArrReceiveArrays[1];
                    string strField = "";
                    int nCount = arrInstalls.Count;
                    // Column 8 (INSTALLS.Modules) is replaced in place by the list built by
                    // MakeModulesListFromField2, so the list control receives display text rather
                    // than the stored field.
                    for (int i = 0; i < nCount; i++)
                    {
                        object[] objArrRow = (object[]) arrInstalls[i];
                        strField = MyUtilSpace.Util1.ConvertToString(objArrRow[8]);
                        objArrRow[8] = MyUtilSpace.ModulesBitArray.MakeModulesListFromField2(strField);
                    }
                    objArrArrReturn = objArrReceiveArrays[1];
                }
            }
        }

        /// <summary>
        /// Walks the shared list backwards so RemoveAt does not shift entries that are still to be
        /// checked; any duplicate registrations of this window are also removed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            int count = MyAppData.AppData_SK.m_arrActiveUsersDlgs.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                ActiveUsers dlg = (ActiveUsers) MyAppData.AppData_SK.m_arrActiveUsersDlgs[i];
                if (dlg == this)
                {
                    MyAppData.AppData_SK.m_arrActiveUsersDlgs.RemoveAt(i);
                }
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns null for serial number 0. If a window for the serial is already registered,
        /// returns it with bExisting set to true; the database name and master flag are not
        /// compared. Otherwise it builds a new window, which registers itself.
        /// </summary>
        public static ActiveUsers NewDlg(bool bIsMasterVersion, int nSN, string strDbName, ref bool bExisting)
        {
            if (nSN == 0)
            {
                return null;
            }
            int count = MyAppData.AppData_SK.m_arrActiveUsersDlgs.Count;
            for (int i = 0; i < count; i++)
            {
                ActiveUsers dlg = (ActiveUsers) MyAppData.AppData_SK.m_arrActiveUsersDlgs[i];
                if (dlg.m_nSN == nSN)
                {
                    bExisting = true;
                    return dlg;
                }
            }
            bExisting = false;
            return new ActiveUsers(bIsMasterVersion, nSN, strDbName);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        /// <summary>
        /// Re-runs both queries and reloads the rows into the existing columns; passing null means
        /// no column titles are kept across the reload.
        /// </summary>
        public void RefreshList()
        {
            ArrayList objArrArrReturn = null;
            this.ReadData(ref objArrArrReturn);
            string[] strArrTitlesToPreserve = null;
            this.listView1.ReloadDB(ref objArrArrReturn, ref strArrTitlesToPreserve);
        }

        private void Reset_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fires every 300000 ms (five minutes), as set in InitializeComponent, so the list also
        /// refreshes without a click.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.RefreshList();
        }

        /// <summary>
        /// Sets the designer layout at 1204 × 743 client size, starts the refresh timer and hooks
        /// up the click handlers and Resize. The Resize handler is attached last, so layout changes
        /// made here do not reach ActiveUsers_Resize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActiveUsers));
            this.buttonOK = new Button();
            this.buttonRefresh = new Button();
            this.Reset = new Button();
            this.buttonAbout = new Button();
            this.buttonHelp = new Button();
            this.label1 = new Label();
            this.textBoxInfo = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.listView1 = new MyUtilSpace.ListCtrlDbReport();
            base.SuspendLayout();
            this.buttonOK.Location = new Point(1083, 695);
            this.buttonOK.Margin = new Padding(4, 5, 4, 5);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(112, 35);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "Close";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonRefresh.Location = new Point(718, 695);
            this.buttonRefresh.Margin = new Padding(4, 5, 4, 5);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new Size(112, 35);
            this.buttonRefresh.TabIndex = 1;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new EventHandler(this.buttonRefresh_Click);
            this.Reset.Location = new Point(520, 695);
            this.Reset.Margin = new Padding(4, 5, 4, 5);
            this.Reset.Name = "Reset";
            this.Reset.Size = new Size(112, 35);
            this.Reset.TabIndex = 5;
            this.Reset.Text = "Reset";
            this.Reset.UseVisualStyleBackColor = true;
            this.Reset.Visible = false;
            this.Reset.Click += new EventHandler(this.Reset_Click);
            this.buttonAbout.Location = new Point(962, 695);
            this.buttonAbout.Margin = new Padding(4, 5, 4, 5);
            this.buttonAbout.Name = "buttonAbout";
            this.buttonAbout.Size = new Size(112, 35);
            this.buttonAbout.TabIndex = 3;
            this.buttonAbout.Text = "About...";
            this.buttonAbout.UseVisualStyleBackColor = true;
            this.buttonAbout.Click += new EventHandler(this.buttonAbout_Click);
            this.buttonHelp.Location = new Point(840, 695);
            this.buttonHelp.Margin = new Padding(4, 5, 4, 5);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new Size(112, 35);
            this.buttonHelp.TabIndex = 2;
            this.buttonHelp.Text = "Help";
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new EventHandler(this.buttonHelp_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(18, 703);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(411, 20);
            this.label1.TabIndex = 6;
            this.label1.Text = "Note: Click on the \"Refresh\" button to refresh the display.";
            this.textBoxInfo.BackColor = SystemColors.Control;
            this.textBoxInfo.BorderStyle = BorderStyle.None;
            this.textBoxInfo.Location = new Point(22, 11);
            this.textBoxInfo.Margin = new Padding(4, 5, 4, 5);
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.Size = new Size(1173, 19);
            this.textBoxInfo.TabIndex = 7;
            this.textBoxInfo.TabStop = false;
            this.textBoxInfo.WordWrap = false;
            this.timer1.Enabled = true;
            this.timer1.Interval = 300000;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            this.listView1.FullRowSelect = true;
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(18, 51);
            this.listView1.Margin = new Padding(4, 5, 4, 5);
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(1176, 613);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            base.AutoScaleDimensions = new SizeF(9f, 20f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(1204, 743);
            base.Controls.Add(this.textBoxInfo);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.buttonHelp);
            base.Controls.Add(this.buttonAbout);
            base.Controls.Add(this.Reset);
            base.Controls.Add(this.buttonRefresh);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.listView1);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.Margin = new Padding(4, 5, 4, 5);
            base.Name = "ActiveUsers";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License Monitor (Ralrorix-hosted)";
            base.Resize += new EventHandler(this.ActiveUsers_Resize);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
