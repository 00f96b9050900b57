/*
 * Starts the license monitor. It looks beside the executable for a license file, trying
 * SmartCtrl.lic, psim.lic and dsim.lic in that order, and reads it through
 * PSIMLicenseFile.ReadFile. When a DB entry is present and is not the trial database, it shows the
 * proxy dialog, loads module names and runs the ActiveUsers form. Any other outcome shows an error
 * and ends the program.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using System.IO;

using MyUtilSpace;
using MyAppData;
using SoftkeyManager;

namespace PsimMonitor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            MyConstants.m_strAppCodeName = "SmarCtrlMONITOR";

            string strMainLicenseFileName = "SmartCtrl.lic";

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            UtilThisApp.m_strAppPath = Util1.GetThisModuleFileName();
            // The directory keeps its trailing backslash so file names can be appended. With no
            // backslash, LastIndexOfAny gives -1 and the directory becomes empty.
            int nLastSlashI = UtilThisApp.m_strAppPath.LastIndexOfAny("\\".ToCharArray());
            UtilThisApp.m_strAppDir = UtilThisApp.m_strAppPath.Substring(0, nLastSlashI + 1);

            string strLogCurPath = UtilThisApp.m_strAppDir + strMainLicenseFileName;
            string strLogFilePath;

            if (!System.IO.File.Exists(strLogCurPath))
            {
                strLogFilePath = UtilThisApp.m_strAppDir + "psim.lic";
                if (System.IO.File.Exists(strLogFilePath))
                {
                    strLogCurPath = strLogFilePath;
                }
                else
                {
                    strLogFilePath = UtilThisApp.m_strAppDir + "dsim.lic";
                    if (System.IO.File.Exists(strLogFilePath))
                    {
                        strLogCurPath = strLogFilePath;
                    }
                    else
                    {
                        strLogFilePath = UtilThisApp.m_strAppDir + "SmartCtrl.lic";
                        if (System.IO.File.Exists(strLogFilePath))
                        {
                            strLogCurPath = strLogFilePath;
                        }
                        else
                        {
                            // strLogCurPath still holds the first candidate here, so the message
                            // names that path.
                            MessageBox.Show(
                                "File: \r\n" + strLogCurPath + "\r\n\t is missing or invalid.",
                                "License Monitor");
                            return;
                        }
                    }
                }
            }

            StringToStringDictionary mapParamToValue = null;

            int nAccessLevel = 0;
            if (PSIMLicenseFile.ReadFile(strLogCurPath, ref mapParamToValue, ref nAccessLevel))
            {
                if (mapParamToValue.Contains("DB"))
                {
                    string strDB = mapParamToValue["DB"];
                    // ToUpper makes the trial check case-insensitive.
                    if (strDB.ToUpper() == "DEMODB1")
                    {
                        MessageBox.Show("PSIM License Monitor does not support the PSIM trial version.", "PSIM License Monitor");
                        return;
                    }

                    ProxyInfoDlg2 dlg = new ProxyInfoDlg2();

                    DialogResult drRes = dlg.ShowDialog();
                    // Closing or cancelling the dialog ends the program before any module or form
                    // is loaded.
                    if (drRes != DialogResult.OK)
                        return;

                    ModulesBitArray.LoadModulesNames(
                        MyConstants.m_bServerDB, strDB,
                        MyConstants_SK.m_strDbPassword_SK);


                    // The form receives the access level read from the license and the DB value,
                    // and it is stored in MyValues before Application.Run.
                    ActiveUsers form = new ActiveUsers(false, nAccessLevel, strDB);
                    MyValues.m_formParent = form;
                    Application.Run(form);
                    return;
                }
            }

            // Reached when ReadFile fails or the license has no DB entry.
            MessageBox.Show(
                "File: \r\n" + strLogCurPath + "\r\n\t is missing or invalid.",
                "PSIM License Monitor");
        }

    }
}
