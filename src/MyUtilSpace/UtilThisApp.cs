/*
 * Runs SQL batches either on the hosted database through UtilWeb or on an Access file opened
 * through CUtilAccessDB, and opens a data reader on the local database. The static m_strAppDir is
 * the folder that both local paths hand to OpenAccessDatabase, so it has to hold the program's
 * folder before they run.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace MyUtilSpace
{
    public class UtilThisApp
    {
        public static string m_strAppPath = "";
        public static string m_strAppDir = "";

        // Runs the commands on the hosted database (bServerDB), or on the local Access
        // database in the program's folder: strDbName, or "db" (db.mdb) with bNoDbName.
        public static bool DoCommandsGeneral(bool bShowSecondThreadDlg, bool bNoDbName, bool bServerDB,
            string strDbName, string strDbPassword, ref int nErrorCode, ref string strErrorMsg,
            string[] arrStrSql, int[] arrSqlType, ref object[] arrReturnSqlResults, ref long nRowsAffected,
            string[] arrStrSqlVals, ref ArrayList[] arrArrValReturns, ref object[] ArrArrTitles)
        {
            // The web branch opens no local connection, and its return value goes back unchanged.
            if (bServerDB)
            {
                // With no name the server takes its main database.
                return UtilWeb.DoCommandsGeneral_Web(bShowSecondThreadDlg, ref nErrorCode, ref strErrorMsg,
                    arrStrSql, arrSqlType, ref arrReturnSqlResults, bNoDbName ? "" : strDbName, strDbPassword,
                    ref nRowsAffected, arrStrSqlVals, ref arrArrValReturns, ref ArrArrTitles);
            }

            OleDbConnection pDB = null;
            if (!CUtilAccessDB.OpenAccessDatabase(ref pDB, m_strAppDir, bNoDbName ? "db" : strDbName, strDbPassword))
            {
                // A failed open gives -1 and false, and strErrorMsg is not set here.
                nErrorCode = -1;
                return false;
            }
            try
            {
                return CUtilAccessDB.DoCommandsGeneral_local(ref pDB, ref nErrorCode, ref strErrorMsg,
                    arrStrSql, arrSqlType, ref arrReturnSqlResults, ref nRowsAffected,
                    arrStrSqlVals, ref arrArrValReturns, ref ArrArrTitles);
            }
            finally
            {
                // This runs whether DoCommandsGeneral_local returns or throws, so the connection
                // opened above is closed on every path past the open.
                pDB.Close();
            }
        }

        // A reader on the local database "db"; closing the reader closes its connection.
        public static bool GetRecords_local(string strSql, ref OleDbDataReader rd)
        {
            OleDbConnection pDB = null;
            if (!CUtilAccessDB.OpenAccessDatabase(ref pDB, m_strAppDir, "db", MyAppData.MyConstants_SK.m_strDbPassword_SK))
                return false;
            try
            {
                OleDbCommand myCommand = new OleDbCommand(strSql, pDB);
                // On success the connection stays open for the caller and ends only when rd is
                // closed.
                rd = myCommand.ExecuteReader(CommandBehavior.CloseConnection);
                return true;
            }
            catch (Exception e)
            {
                // No reader owns the connection yet, so it is closed here, and rd keeps what it
                // held before.
                pDB.Close();
                MyMessages.Show(e.Message);
                return false;
            }
        }
    }
}
