/** @file MyUtil.cs */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.IO;
using System.Data.OleDb;
using System.Data;
using System.Text.RegularExpressions;


namespace MyUtilSpace
{
    // This class contains the helper methods used to access the database:"db.mdb"
    public class CUtilAccessDB
    {
        /// <summary>
        /// The constructor does nothing. Every member is static except DoCommandsGeneral_local2,
        /// which is the only one that needs an instance to call.
        /// </summary>
        public CUtilAccessDB()
        {}

        // This function opens the database "db.mdb"
        // It returns false if it fails
        public static bool OpenAccessDatabase(ref OleDbConnection pDB, string strDbDir, string strDbName, string strPassword)
        {
            // The directory is joined to the name with no separator added, so strDbDir has to end
            // with the path separator already. For example, a directory ending in a backslash plus
            // "db" gives that directory followed by "db.mdb".
            string strDb = strDbDir;
            // Only a name with no dot gets ".mdb" appended. A name such as "data.accdb" or "my.db"
            // is used exactly as given.
            if (strDbName.IndexOf('.') < 0)
                strDb += strDbName + ".mdb";
            else
                strDb += strDbName;
            // The password argument goes through CoderDecoderClass.DecodeString with
            // CodeType.Type1 before it reaches the connection string. Callers therefore pass the
            // form that DecodeString takes, not the literal database password.
            strPassword = CoderDecoderClass.DecodeString(CodeType.Type1, strPassword);

            // This is a Jet 4.0 OLE DB connection string. The decoded password fills the "Jet
            // OLEDB:Database Password" property, and the file path fills Data Source.
            string strCnn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strDb + "; Jet OLEDB:Database Password=" + strPassword + "; ";
			try 
			{
                // Both building the connection and opening it are inside the try, so a malformed
                // string and a failed open both end in the same catch.
                pDB = new OleDbConnection(strCnn);
                pDB.Open();
			}
			catch (Exception e) 
			{
                // The error is shown in a message box owned by MyValues.m_formParent when one is
                // set, and unowned otherwise. No exception reaches the caller; the false return is
                // the only signal.
                if (MyValues.m_formParent == null)
                    MessageBox.Show(e.Message);
                else
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                // pDB is reset to null on failure. The later pDB == null tests in
                // DoCommandsGeneral_local, DoCommandsGeneral_local2 and SynchronizeDBTable then
                // report a closed database instead of using an unopened connection.
                pDB = null;
				return false;
			}
			return true;
		}


        // This function runs a set of sqls and returns all 
        // the values that needed to return
        // if bResultsIsParams == true then it means that the only inputs are 
        // the previously returned values in the loop
        private static bool RunInnerLoop(ref OleDbCommand myCommand, string[] arrStrSql, int[] arrSqlType, ref object[] arrReturnSqlResults, bool bResultsIsParams, object[] arrParams, ref long nRowsAffected, ref string strErrorMessage)
        {
            // Walks the statements in order on one shared command and writes slot i of
            // arrReturnSqlResults for statement i. The code in arrSqlType[i] decides whether the
            // statement is executed, skipped, expanded per row, or ends the run. It returns false
            // only through a 4000..4999 code, a 3001 generator result of zero, or a failed 3003
            // check. Exceptions are rethrown so the calling method can roll back its transaction.
            int i;
            // objReturned is shared by the scalar, 3001, 3003, 3011 and 4001 branches. Each of
            // them overwrites it before reading it.
            object objReturned = null;
            string strSql;
            int nRows = 0;
            // The reader is declared at method scope so the finally block can close it if an
            // exception fires while rows are being read.
            OleDbDataReader myDataReader = null;

            try
            {
                // When either array is null or their lengths differ, nothing is executed and the
                // method still returns true, with the result slots untouched.
                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    // i starts at -1 and is incremented at the top of the loop. A skip branch that
                    // advances i and then continues therefore resumes at the statement after the
                    // skipped ones. For example, a type 2 at i = 2 that returns 0 sets i to 3 and
                    // clears slot 3, and the next pass runs statement 4.
                    i = -1;
                    while (++i < arrStrSql.Length)
                    {
                        if (i >= arrStrSql.Length)
                            break;

                        // A null or empty statement gets 0 in its slot and runs nothing. Its type
                        // code is never examined, so even a 4000 code on an empty entry does not
                        // stop the run.
                        if (arrStrSql[i] == null || arrStrSql[i].Length == 0)
                        {
                            arrReturnSqlResults[i] = 0;
                            continue;
                        }

                        // The {n} placeholders are filled by string.Format. At the top level they
                        // take the results of earlier statements; in a nested call they take the
                        // current row's columns. For example, "delete from T where ID={0}" with
                        // slot 0 holding 17 becomes "delete from T where ID=17". Slots not yet
                        // filled format as empty text, literal braces must be doubled, and an
                        // index past the array throws FormatException.
                        strSql = string.Format(arrStrSql[i], bResultsIsParams ? arrReturnSqlResults : arrParams);
                        // Code 0 runs a non-query. Its affected-row count goes into the slot and
                        // is also added to the running nRowsAffected total.
                        if (arrSqlType[i] == 0)
                        {
                            myCommand.CommandText = strSql;
                            nRows = myCommand.ExecuteNonQuery();
                            arrReturnSqlResults[i] = nRows;
                            nRowsAffected += nRows;
                        }
                        else if (arrSqlType[i] < 1000)
                        {
                            // Use ExecuteScalar
                            myCommand.CommandText = strSql;
                            // Codes below 1000, including any negative code, run as a scalar
                            // query. A null result, meaning no row came back, is stored as 0. A
                            // DBNull first column is not null, so it is stored as is.
                            objReturned = myCommand.ExecuteScalar();

                            // save it in the return results table
                            if (objReturned != null)
                                arrReturnSqlResults[i] = objReturned;
                            else
                                arrReturnSqlResults[i] = 0;

                            // Types::::
                            // 1 is a plain return, 2 skips the next sql on a zero return,
                            // 3 skips the next sql on a non-zero return,
                            // 20+n skips n sqls on a zero return, 30+n skips n sqls on a non-zero return,
                            // 101 returns "" instead of a null return

                            if (arrSqlType[i] == 2)
                            // Goto the next sql if value not returned
                            {
                                // Code 2 skips exactly one following statement when the scalar is
                                // null or converts to 0, and writes 0 into the skipped statement's
                                // slot.
                                if (objReturned == null || Util1.ConvertToInt32(objReturned) == 0)
                                {
                                    // skip this one, and return null for the next returned record
                                    // then go to the next sql
                                    i++;
                                    // The bound check lets a code 2 on the last statement advance
                                    // i without writing past the end of the array. The loop
                                    // condition then ends the run.
                                    if (i < arrStrSql.Length)
                                        arrReturnSqlResults[i] = 0;
                                    continue;
                                }
                            }
                            else if (arrSqlType[i] == 3)
                            // Goto the next sql if value returned
                            {
                                // Code 3 is the mirror of code 2: it skips the next statement when
                                // the scalar is present and non-zero.
                                if (objReturned != null && Util1.ConvertToInt32(objReturned) != 0)
                                {
                                    // skip this one, and return null for the next returned record
                                    // then go to the next sql
                                    i++;
                                    if (i < arrStrSql.Length)
                                        arrReturnSqlResults[i] = 0;

                                    continue;
                                }
                            }
                            else if (arrSqlType[i] > 20
                                  && arrSqlType[i] <= 29)
                            // Goto the next sql if value not returned
                            {
                                // Codes 21..29 skip count = code - 20 statements on a null or zero
                                // result. For example, code 23 at i = 1 returning 0 clears slots
                                // 2, 3 and 4 and resumes at statement 5. Codes 20 and 30 match
                                // none of these ranges, so they act like code 1.
                                if (objReturned == null || Util1.ConvertToInt32(objReturned) == 0)
                                {
                                    // skip the n sqls, and return null for the next returned records
                                    // then go to the next sql
                                    int count = arrSqlType[i] - 20;
                                    // If count reaches past the last statement, i simply moves
                                    // beyond the array length and the while condition ends the
                                    // loop.
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }

                                    continue;
                                }
                            }
                            else if (arrSqlType[i] > 30
                                  && arrSqlType[i] <= 39)
                            // Goto the next sql if value returned
                            {
                                // Codes 31..39 skip code - 30 statements when the scalar is
                                // present and non-zero, the counterpart of codes 21..29.
                                if (objReturned != null && Util1.ConvertToInt32(objReturned) != 0)
                                {
                                    // skip the n sqls, and return null for the next returned records
                                    // then go to the next sql
                                    int count = arrSqlType[i] - 30;
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }

                                    continue;
                                }
                            }
                            else if (arrSqlType[i] > 100
                                  && arrSqlType[i] <= 199)
                            {
                                // a null return gives an empty string
                                if (arrSqlType[i] == 101 && objReturned == null)
                                    arrReturnSqlResults[i] = "";
                                continue;
                            }
                        }
                        else if (arrSqlType[i] >= 1000
                              && arrSqlType[i] < 2000)
                        {   // return the list
                            // Codes 1000..1999 join column 0 of every returned row into one
                            // comma-separated string, and the slot holds that string. Later
                            // statements can embed it through {n}, for example inside an IN (...)
                            // list.
                            arrReturnSqlResults[i] = "";
                            string strResult = "";
                            int nNumResults = 0;

                            // These sqls (starting at n=1000) describe the handling of the
                            // the results returned, ie if 0 then do something else...
                            int nHowToHandle = arrSqlType[i] - 1000;

                            // return select statement result
                            myCommand.CommandText = strSql;
                            // The other columns of the query are read by the reader but never used
                            // here, since only the first one is joined.
                            myDataReader = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                            int iNumCols = myDataReader.FieldCount;
                            if (iNumCols > 0)
                            {
                                // Rows whose first column is DBNull are left out and add no comma.
                                // For example, rows 5, NULL and 7 give "5,7" with nNumResults
                                // equal to 2.
                                while (myDataReader.Read())
                                {
                                    // Get one record from the database
                                    // then concatenate the result
                                    object aVal = myDataReader[0];
                                    if (aVal != null && aVal.GetType().ToString() != "System.DBNull")
                                    {
                                        if (nNumResults > 0) // if more, then separate it
                                            strResult += ",";
                                        strResult += aVal.ToString();
                                        nNumResults++;
                                    }
                                }
                            }
                            // The reader is closed before any other command runs on this
                            // connection, because an OleDb connection cannot execute a new command
                            // while a reader is still open on it.
                            myDataReader.Close(); myDataReader = null;
                            arrReturnSqlResults[i] = strResult;
                            // With code 1000 an empty result stays "". Any other code in the range
                            // turns an empty result into "0", so placeholders such as "IN ({2})"
                            // still receive a value.
                            if (nHowToHandle != 0 && nNumResults == 0)
                            {
                                strResult = "0";
                                arrReturnSqlResults[i] = strResult;
                            }

                            // Codes 1021..1029 and 1031..1039 skip like codes 21..29 and 31..39,
                            // but they test the number of non-null rows instead of a scalar. For
                            // example, 1022 with no rows stores "0" and clears the next two slots.
                            if (nHowToHandle > 20
                             && nHowToHandle <= 29)
                            // Goto the next sql if value not returned
                            {
                                if (nNumResults == 0)
                                {
                                    // skip the n sqls, and return null for the next returned records
                                    // then go to the next sql
                                    int count = nHowToHandle - 20;
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }
                                }
                            }
                            if (nHowToHandle > 30
                              && nHowToHandle <= 39)
                            // Goto the next sql if value returned
                            {
                                if (nNumResults != 0)
                                {
                                    // skip the n sqls, and return null for the next returned records
                                    // then go to the next sql
                                    int count = nHowToHandle - 30;
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }

                                }
                            }
                        }
                        else if (arrSqlType[i] >= 2000
                              && arrSqlType[i] < 3000)
                        {   // return the list of a list of values
                            // Codes 2000..2999 read every row of the query, then run the next n =
                            // code - 2000 statements once per row, with that row's columns as
                            // their {n} values.
                            arrReturnSqlResults[i] = "";

                            // Each returned row is passed as the params of the n sqls that follow
                            int nNumSqlsFollowing = arrSqlType[i] - 2000;

                            myCommand.CommandText = strSql;
                            myDataReader = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                            // All rows are buffered before the nested statements run, because the
                            // reader has to be closed before the same connection executes anything
                            // else.
                            ArrayList arrRows = new ArrayList();
                            int nNumCols = myDataReader.FieldCount;
                            if (nNumCols > 0)
                            {
                                object[] arrRow = null;
                                while (myDataReader.Read())
                                {
                                    arrRow = new object[nNumCols];
                                    myDataReader.GetValues(arrRow);
                                    for (int col = 0; col < nNumCols; col++)
                                    {
                                        // Null and DBNull columns are replaced by 0, so a nested
                                        // statement formats "0" instead of empty text.
                                        if (arrRow[col] == null || arrRow[col].GetType().ToString() == "System.DBNull")
                                            arrRow[col] = 0;
                                    }
                                    arrRows.Add(arrRow);
                                    arrRow = null;
                                }
                            }
                            myDataReader.Close(); myDataReader = null;
                            // The slot for this statement holds the number of rows that were read.
                            arrReturnSqlResults[i] = arrRows.Count;

                            string[] arrStrSqlNext;
                            int[] arrSqlTypeNext;
                            // Only n from 1 to 99 expands. Code 2000, or codes from 2100 upward,
                            // take the else branch and continue, so those statements just report
                            // the row count.
                            if (nNumSqlsFollowing > 0 && nNumSqlsFollowing < 100)
                            {
                                // n is trimmed to the statements that remain. If none remain, the
                                // break ends the whole run, which is the same as finishing because
                                // this was the last statement.
                                if (i + 1 + nNumSqlsFollowing > arrStrSql.Length)
                                    nNumSqlsFollowing = arrStrSql.Length - (i + 1);
                                if (nNumSqlsFollowing <= 0)
                                    break;
                                // The following n statements and their codes are copied into
                                // sub-arrays for the nested call. Their slots in the outer array
                                // are set to 0, and the nested results never come back into those
                                // slots.
                                arrStrSqlNext = new string[nNumSqlsFollowing];
                                arrSqlTypeNext = new int[nNumSqlsFollowing];
                                for (int n = 0; n < nNumSqlsFollowing; n++)
                                {
                                    arrStrSqlNext[n] = arrStrSql[i + 1 + n];
                                    arrSqlTypeNext[n] = arrSqlType[i + 1 + n];
                                    // purposely clear the next return value in the list
                                    arrReturnSqlResults[i + 1 + n] = 0;
                                }
                            }
                            else
                                continue;

                            long nrows = 0;
                            // One result array is reused for every row, so each row's nested
                            // results overwrite the previous row's. The nested call passes false
                            // for bResultsIsParams, which makes {0} the current row's first column
                            // rather than an earlier statement's result. For example, row {12,
                            // "abc"} turns "update T set X=1 where ID={0}" into "... where ID=12".
                            object[] arrReturnSqlResults2 = new object[nNumSqlsFollowing];
                            for (int k = 0; k < arrRows.Count; k++)
                            {
                                // The same command object, and therefore the same transaction,
                                // runs the nested statements. A false from any row returns false
                                // at once and keeps the error message the nested call set.
                                bool bres = RunInnerLoop(ref myCommand, arrStrSqlNext, arrSqlTypeNext, ref arrReturnSqlResults2,
                                                          false, (object[])arrRows[k], ref nrows, ref strErrorMessage);
                                if (!bres)
                                    return false;
                            }
                            // The first following slot receives the rows affected by all nested
                            // non-queries, summed over every row. For example, 3 rows that each
                            // update 1 record store 3. That total is also added to the outer
                            // count.
                            arrReturnSqlResults[i + 1] = nrows;
                            nRowsAffected += nrows;
                            // i jumps past the nested statements, so the outer loop does not run
                            // them a second time on their own.
                            i += nNumSqlsFollowing;
                        }
                        else if (arrSqlType[i] >= 4000 && arrSqlType[i] < 5000)
                        {
                            // Utilities:
                            int nUtilType = arrSqlType[i];
                            // Every code from 4000 to 4999 ends the run with false, which makes
                            // the caller roll back. Code 4000 uses the formatted statement text
                            // itself as the error message. Code 4001 uses the scalar result, and
                            // leaves the message unchanged when that result is null. Other codes
                            // in the range set no message. Placed after a code 2 check, a 4000
                            // entry aborts only when the check returns non-zero.
                            if (nUtilType == 4000)  // Just passthru the string as the error message
                            {
                                strErrorMessage = strSql;
                            }
                            else if (nUtilType == 4001)
                            {
                                // The error message is the value returned by the sql
                                myCommand.CommandText = strSql;
                                objReturned = myCommand.ExecuteScalar();
                                if (objReturned != null)
                                    strErrorMessage = objReturned.ToString();
                            }
                            // The reader is closed here before returning, in addition to the
                            // finally block's close.
                            if (myDataReader != null)
                            {
                                myDataReader.Close(); myDataReader = null;
                            }
                            return false;
                        }
                        else if (arrSqlType[i] >= 3000 && arrSqlType[i] < 4000)
                        {
                            // Codes 3001, 3002, 3003 and 3011 are handled; any other code from
                            // 3000 to 3999 writes nothing to its slot.
                            int nUtilType = arrSqlType[i];
                            if (nUtilType >= 3001 && nUtilType <= 3003)
                            {
                                if (nUtilType == 3001)
                                {
                                    // Code 3001 converts the raw, unformatted statement text to a
                                    // decimal and reads the SSNCOUNTER counter from UTIL. It
                                    // stores the value from SerialNumberUtils.GenerateNewSSN in
                                    // the slot. A generated 0 ends the run with false and no
                                    // message. If the UTIL row is missing, the slot is left unset.
                                    decimal d = Util1.ConvertToDecimal(arrStrSql[i]);
                                    myCommand.CommandText = "select VALUE from UTIL where NAME='SSNCOUNTER'; ";
                                    objReturned = myCommand.ExecuteScalar();
                                    if (objReturned != null)
                                    {
                                        int counter = Util1.ConvertToInt32(objReturned);
                                        SerialNumberUtils sn = new SerialNumberUtils();

                                        decimal n = sn.GenerateNewSSN(d, counter);
                                        if (n == 0)
                                            return false;
                                        arrReturnSqlResults[i] = n;
                                        // The counter is incremented inside the same transaction,
                                        // so the next generation gets a new counter value. A later
                                        // rollback undoes the increment together with everything
                                        // else.
                                        myCommand.CommandText = " UPDATE UTIL SET [UTIL].[VALUE] = [UTIL].[VALUE]+1 WHERE ( [UTIL].[NAME] = 'SSNCOUNTER' ); ";
                                        nRows = myCommand.ExecuteNonQuery();

                                    }
                                }
                                else if (nUtilType == 3002)
                                {
                                    // Code 3002 runs nothing and stores 0. Placing the 3003
                                    // password text in a 3002 entry keeps the loop from executing
                                    // that text as SQL.
                                    arrReturnSqlResults[i] = 0;
                                }
                                else if (nUtilType == 3003)
                                {
                                    // arrStrSql[i-1] is the password
                                    // arrStrSql[i] is the SSN
                                    if ( i == 0 )
                                    {
                                        strErrorMessage = "Invalid password. Error #5569";
                                        return false;

                                    }
                                    string pass = arrStrSql[i-1].ToString();
                                    decimal s = Util1.ConvertToDecimal(arrStrSql[i]);
                                    // The stored value is looked up in the ssn table where both sn
                                    // and ssn equal the decimal taken from this entry's raw text.
                                    // No matching row gives error #5568.
                                    myCommand.CommandText = string.Format("select pass from ssn where sn={0} and ssn={0}", s);
                                    objReturned = myCommand.ExecuteScalar();
                                    if (objReturned == null)
                                    {
                                        strErrorMessage = "Invalid password. Error #5568";
                                        return false;
                                    }
                                    string dbpass = objReturned.ToString();
                                    // The stored value is compared, case-sensitively, with the
                                    // supplied text after DecodeString. A mismatch gives error
                                    // #5567, and a match stores 3004 in the slot.
                                    if (string.Compare(dbpass, CoderDecoderClass.DecodeString(CodeType.Type1, pass)) != 0)
                                    {
                                        strErrorMessage = "Invalid password. Error #5567";
                                        return false;
                                    }
                                    else
                                        arrReturnSqlResults[i] = 3004;

                                }
                            }
                            else if (nUtilType == 3011)
                            {
                                // Get the last 5 invoice numbers of the distributor, split each
                                // into its prefix and its next number, and take the
                                // largest next number of the (at most two) prefixes found

                                string[] aStrPrefix = new string[2];
                                // Code 3011 takes the formatted statement text as the DistID value
                                // and reads at most the five most recent invoice numbers of that
                                // distributor. Up to two prefixes are tracked, and the next number
                                // of each is kept separately.
                                string[] aStrNumNext = new string[2];
                                long[] aTotalNext = new long[2];
                                int[] aTotalHits = new int[2];
                                // aNum counts the invoice numbers that were placed in one of the
                                // two buckets. A third distinct prefix is ignored and not counted.
                                int aNum = 0;

                                aTotalNext[0] = 0;
                                aTotalNext[1] = 0;

                                myCommand.CommandText = 
                                       string.Format(" SELECT Top 5  OrderTable.InvoiceNo from OrderTable "
                                             + " WHERE OrderTable.DistID = {0} "
                                             + " order by OrderDate Desc; ", strSql);
                                myDataReader = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                                int iNumCols = myDataReader.FieldCount;

                                if (iNumCols > 0)
                                {
                                    while (myDataReader.Read())
                                    {
                                        object anObj = myDataReader[0];
                                        if (anObj != null && anObj.GetType().ToString() != "System.DBNull")
                                        {
                                            string anInvNo = anObj.ToString();

                                            if (anInvNo.Length > 0)
                                            {
                                                string aPrefix = "", aNumNext = "";
                                                GetNextInvoiceNo(anInvNo, ref aPrefix, ref aNumNext);
                                                // The first prefix seen fills bucket 0, and a
                                                // different second prefix fills bucket 1. Each
                                                // bucket keeps the largest next number in its
                                                // original string form, so zero padding survives.
                                                // For example, "A0099" and "A0100" give next numbers
                                                // "0100" and "0101", and bucket 0 keeps "0101".
                                                if (aStrPrefix[0] == null || aStrPrefix[0] == aPrefix)
                                                {
                                                    // Record the prefix at 0 and the # at 0 and if the value is bigger
                                                    // then save it as "the next" one
                                                    aStrPrefix[0] = aPrefix;
                                                    aTotalHits[0]++;
                                                    // The next-number string is compared as a long, so
                                                    // the comparison is numeric: "0101" counts as 101
                                                    // and beats "0100".
                                                    long v = Convert.ToInt64(aNumNext);
                                                    if (v > aTotalNext[0])
                                                    {
                                                        aStrNumNext[0] = aNumNext;
                                                        aTotalNext[0] = v;
                                                    }
                                                    aNum++;
                                                }
                                                else if (aStrPrefix[1] == null || aStrPrefix[1] == aPrefix)
                                                {
                                                    // Record the prefix at 1 and the #  and if the value is bigger
                                                    // then save it as "the next" one
                                                    aStrPrefix[1] = aPrefix;
                                                    aTotalHits[1]++;
                                                    long v = Convert.ToInt64(aNumNext);
                                                    if (v > aTotalNext[1])
                                                    {
                                                        aStrNumNext[1] = aNumNext;
                                                        aTotalNext[1] = v;
                                                    }
                                                    aNum++;
                                                }
                                            }
                                        }
                                    }
                                }
                                myDataReader.Close(); myDataReader = null;

                                // return an empty string if no invoice number was found
                                arrReturnSqlResults[i] = "";
                                string aReturn = "";
                                if (aNum > 0)
                                {
                                    // take the prefix with the larger next number
                                    if (aTotalNext[1] > aTotalNext[0])
                                        aReturn = aStrPrefix[1] + aStrNumNext[1];
                                    else
                                        aReturn = aStrPrefix[0] + aStrNumNext[0];

                                    // Make sure that aReturn is not already in the table first!
                                    myCommand.CommandText = 
                                        " SELECT count(OrderTable.InvoiceNo) from OrderTable "
                                                      + " WHERE OrderTable.InvoiceNo = ?; ";
                                    // The candidate is passed as a positional ? parameter, and
                                    // OleDb matches it by order, not by name. The parameters are
                                    // cleared right after the query because this command object is
                                    // reused for every later statement.
                                    myCommand.Parameters.AddWithValue("@InvoiceNo", aReturn);
                                    objReturned = myCommand.ExecuteScalar();
                                    myCommand.Parameters.Clear();
                                    // If the candidate already exists in OrderTable, it is
                                    // advanced once more through GetNextInvoiceNo. For example,
                                    // "A0101" becomes "A0102". The advanced value is stored
                                    // without another lookup.
                                    if (objReturned != null && Util1.ConvertToInt32(objReturned) > 0)
                                    {
                                        // generate the number following the one already used
                                        string aPrefix1 = "", aNumNext1 = "";
                                        string strNextInvoiceNo = GetNextInvoiceNo(aReturn, ref aPrefix1, ref aNumNext1);
                                        arrReturnSqlResults[i] = strNextInvoiceNo;

                                    }
                                    else
                                        arrReturnSqlResults[i] = aReturn;
                                }
                            }
                        }
                        else if (arrSqlType[i] >= 5000 && arrSqlType[i] < 6000)
                        {
                            // Codes 5011..5029 run no SQL and write nothing to their own slot.
                            // Because empty raw text is handled earlier, the empty test here only
                            // matches text that becomes empty after formatting. An example is
                            // "{3}" when slot 3 holds "" from a 101 scalar or a 1000 list with no
                            // rows.
                            int n = arrSqlType[i];
                            if (n >= 5011
                             && n <= 5019 )
                            {
                                // If the sql value is empty, ie ""
                                // then we want to skip the n statements after this one
                                if (strSql.Length == 0)
                                {
                                    // skip the n sqls
                                    int count = n - 5010;
                                    // Code 5011..5019 skips n = code - 5010 statements when the
                                    // formatted text is empty. For example, 5012 clears and skips
                                    // the next two.
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }
                                }
                            }
                            else if (n >= 5021 
                                  && n <= 5029)
                            {
                                // If the sql value is not empty, ie ""
                                // then we want to skip the n statements after this one
                                if (strSql.Length != 0)
                                {
                                    // skip the n sqls
                                    int count = n - 5020;
                                    // Code 5021..5029 skips n = code - 5020 statements when the
                                    // formatted text is not empty. Codes 5010, 5020 and 5030..5999
                                    // do nothing at all.
                                    for (int k = 0; k < count; k++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                            arrReturnSqlResults[i] = 0;
                                    }

                                }
                            }
                        }
                        else
                        {   // unknown processing option: return 0
                            // Only codes of 6000 and above reach this branch and store 0. Negative
                            // codes were already taken by the scalar branch, which tests only for
                            // values below 1000.
                            arrReturnSqlResults[i] = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrowing lets the caller's catch record the message and roll back the
                // transaction.
                throw e;
            }
            finally
            {
                // The finally block closes a reader left open by an exception in the middle of a
                // read, so the connection can be used again.
                if (myDataReader != null)
                {
                    myDataReader.Close(); myDataReader = null;
                }
            }
            // True also covers the case where the arrays were null or mismatched and nothing ran.
            return true;
        }

        // This executes 1..n statements in one transaction, with this syntax:
            
            // arrSqlType 
            //      0 = ExecuteNonQuery
            //      1..999 = ExecuteScalar
            //          2 = If return value == 0 then don't execute next sql
            //          3 = If return value <> 0 then don't execute next sql
            //          21..29, 31..39 = the same for 1..9 sqls
            //      1000..1999 = comma separated list of the first column
            //      2000..2999 = runs the following sqls for each returned row
            //      3001 = get a SSN, 3002 = pass through, 3003 = validate a SSN,
            //      3011 = get the next invoice number
            //      4000..4999 = stop with an error message
            //      5011..5029 = skip the following sqls on an empty or not empty sql
            // The sqls in arrStrSqlVals return their rows and column titles

        public static bool DoCommandsGeneral_local(ref OleDbConnection pDB, ref int nErrorCode,
            ref string strErrorMsg, string[] arrStrSql, int[] arrSqlType,
            ref object[] arrReturnSqlResults, ref long nRowsAffected, string[] arrStrSqlVals, ref ArrayList[] arrArrValReturns,
            ref object[] ArrArrTitles)
        {
            // Runs RunInnerLoop inside one ReadCommitted transaction, then runs the value queries
            // with the statement results as their {n} arguments, and commits only after both steps
            // succeed. Any failure, whether a false from the loop or an exception, rolls back,
            // sets nErrorCode to -1 and returns false.
            nErrorCode = 0;
            nRowsAffected = 0;
            int i, j;
            string cmd;
            OleDbTransaction myTransaction = null;
            OleDbDataReader myDataReader = null;

            // A null connection is reported before any command or transaction is created.
            if ( pDB == null )
            {
                strErrorMsg = "Database is Closed.";
                nErrorCode = -1;
                return false;
            }

            bool bRetValue = true;
            try
            {
                OleDbCommand myCommand = pDB.CreateCommand();
                myCommand.Connection = pDB;
                // The transaction is attached to the command. OleDb refuses to execute a command
                // on a connection with a pending local transaction unless the command carries that
                // transaction.
                myTransaction = pDB.BeginTransaction(IsolationLevel.ReadCommitted);
                myCommand.Transaction = myTransaction;


                // The result array is replaced on every call and sized to the statement count.
                // With no statements it becomes a single 0, so a value query that uses {0} still
                // formats.
                if ( arrStrSql != null && arrStrSql.Length > 0 )
                    arrReturnSqlResults = new Object[arrStrSql.Length];
                else
                {
                    arrReturnSqlResults = new Object[1];
                    arrReturnSqlResults[0] = 0;
                }

                // This is the meat of the work...start the transa
                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    // Top-level statements use earlier results as their format arguments, and
                    // arrParams is not needed here.
                    bRetValue = RunInnerLoop(ref myCommand, arrStrSql, arrSqlType,
                                             ref arrReturnSqlResults, true, null, ref nRowsAffected, ref strErrorMsg);
                    // When the loop returns false, strErrorMsg already holds whatever the loop
                    // set: a 4000 or 4001 message, a 3003 error, or nothing. Errors from the
                    // rollback are swallowed so the false return stands.
                    if (!bRetValue)
                    {
                        nErrorCode = -1;
                        try
                        {
                            if (myTransaction != null)
                                myTransaction.Rollback();
                        }
                        catch (OleDbException) { }
                        catch (Exception) { }

                        return false;
                    }
                }

                // Here is a special select routine to return the results 
                // of a sql in a string
                if (arrStrSqlVals != null && arrStrSqlVals.Length > 0)
                {
                    // Each value query gets its own list of rows, each row an object array, with
                    // its column titles in ArrArrTitles at the same index. If the statement and
                    // code arrays were mismatched, the statements were skipped but these queries
                    // still run and the transaction still commits.
                    int numvals = arrStrSqlVals.Length;
                    arrArrValReturns = new ArrayList[numvals];
                    for (i = 0; i < numvals; i++)
                        arrArrValReturns[i] = new ArrayList();
                    ArrArrTitles = new object[numvals];
                    for (i = 0; i < numvals; i++)
                    {
                        string[] arrTitles = null;
                        long nRows = 0;
                        long nRowsTotal = 0;
                        myDataReader = null;
                        // Value queries are formatted with the final statement results. For
                        // example, "select * from T where ID={0}" reads the ID produced by
                        // statement 0.
                        cmd = string.Format(arrStrSqlVals[i], arrReturnSqlResults);
                        // A query that formats to empty text leaves its titles entry null and its
                        // row list empty.
                        if (cmd.Length > 0)
                        {
                            myCommand.CommandText = cmd;
                            myDataReader = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                            // nRows holds the column count of the result, which sizes both the
                            // titles array and each row array.
                            nRows = myDataReader.FieldCount;
                            if (nRows > 0)
                            {
                                // return the array of titles
                                arrTitles = new string[nRows];
                                for (j = 0; j < nRows; j++)
                                    arrTitles[j] = myDataReader.GetName(j);
                                ArrArrTitles[i] = arrTitles;

                                object[] arr = null;
                                while (myDataReader.Read())
                                {
                                    // create an array of the values of the row
                                    arr = new object[nRows];
                                    // GetValues keeps DBNull values as they are, unlike the 2000
                                    // branch of RunInnerLoop, which turns them into 0.
                                    myDataReader.GetValues(arr);
                                    arrArrValReturns[i].Add(arr);
                                    arr = null;
                                    nRowsTotal++;
                                }
                                myDataReader.Close(); myDataReader = null;
                            }
                        }
                    }
                }

                // The value queries run before the commit and inside the same transaction, so they
                // see the changes the statements just made.
                myTransaction.Commit(); myTransaction = null;
                return true;
            }
            catch (Exception e)
            {
                // An exception's message becomes strErrorMsg and nErrorCode is set to -1. The
                // rollback is attempted and any error it raises is swallowed.
                nErrorCode = -1;
                strErrorMsg = e.Message;
                try
                {
                    if (myTransaction != null)
                        myTransaction.Rollback();
                }
                catch (OleDbException) { }
                catch (Exception) { }

                return false;
            }
            finally
            {
                if (myDataReader != null)
                {
                    myDataReader.Close(); myDataReader = null;
                }
            }
        }

        // Runs the commands in a transaction, without the value queries
        public bool DoCommandsGeneral_local2(ref OleDbConnection pDB, ref int nErrorCode, ref string strErrorMsg, string[] arrStrSql, int[] arrSqlType, ref object[] arrReturnSqlResults, ref long nRowsAffected)
        {
            // Follows the same steps as DoCommandsGeneral_local, with the same transaction and
            // rollback rules and the same rebuilt result array, but runs no value queries and
            // returns no titles.
            nErrorCode = 0;
            nRowsAffected = 0;
            OleDbTransaction myTransaction = null;

            OleDbDataReader myDataReader = null;

            if ( pDB == null )
            {
                strErrorMsg = "Database is Closed.";
                nErrorCode = -1;
                return false;
            }

            bool bRetValue = true;
            try
            {
                OleDbCommand myCommand = pDB.CreateCommand();
                myCommand.Connection = pDB;
                myTransaction = pDB.BeginTransaction(IsolationLevel.ReadCommitted);
                myCommand.Transaction = myTransaction;


                if ( arrStrSql != null && arrStrSql.Length > 0 )
                    arrReturnSqlResults = new Object[arrStrSql.Length];
                else
                {
                    arrReturnSqlResults = new Object[1];
                    arrReturnSqlResults[0] = 0;
                }

                // This is the meat of the work...start the transa
                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    // Statements are formatted with earlier results as their {n} values, the same
                    // as in DoCommandsGeneral_local.
                    bRetValue = RunInnerLoop(ref myCommand, arrStrSql, arrSqlType,
                                             ref arrReturnSqlResults, true, null, ref nRowsAffected, ref strErrorMsg);
                    if (!bRetValue)
                    {
                        nErrorCode = -1;
                        try
                        {
                            if (myTransaction != null)
                                myTransaction.Rollback();
                        }
                        catch (OleDbException) { }
                        catch (Exception) { }

                        return false;
                    }
                }

                myTransaction.Commit(); myTransaction = null;
                return true;
            }
            catch (Exception e)
            {
                nErrorCode = -1;
                strErrorMsg = e.Message;
                try
                {
                    if (myTransaction != null)
                        myTransaction.Rollback();
                }
                catch (OleDbException) { }
                catch (Exception) { }

                return false;
            }
            finally
            {
                if (myDataReader != null)
                {
                    myDataReader.Close(); myDataReader = null;
                }
            }
        }

        // used by the sync routine...sets the client database up for syncing!
        public static bool SerializeDB_Text(OleDbDataReader rd, ref long nRowCount, ref long nColCount, ref string strColData, ref string strDbData)
        {
            // Produces two semicolon-terminated strings. The column string is name;type; for each
            // column. The data string holds every field of every row, in row order, each followed
            // by ";", with no separate row marker. A reader splits the data by nColCount. A
            // semicolon inside a name, type or text value becomes "%3B". For example, the row (1,
            // "a;b") gives "1;a%3Bb;".
            nRowCount = 0;
            nColCount = 0;
            strColData = ""; strDbData = "";
            // The outputs are reset first, so a null reader or a result with no columns returns
            // false with zero counts and empty strings.
            if (rd == null)
                return false;
            nColCount = rd.FieldCount;
            if (nColCount <= 0)
                return false;

            string strColType;

            string[] arrColTypes = new string[nColCount];
            for (int i = 0; i < (int)nColCount; i++)
            {
                strColData += rd.GetName(i).Replace(";", "%3B") + ";";
                strColType = rd.GetDataTypeName(i);
                arrColTypes[i] = strColType;
                strColData += strColType.Replace(";", "%3B") + ";";
            }
            DateTime aDate;
            while (rd.Read())
            {
                for (int i = 0; i < (int)nColCount; i++)
                {
                    Object o = rd[i];
                    // A null or DBNull field is written as an empty field, just the terminating
                    // semicolon.
                    if (o == null || o == System.DBNull.Value)
                        strDbData += ";";
                    else if (Type.GetTypeCode(o.GetType()) == TypeCode.DateTime)
                    {
                        // A DateTime is written through ToOADate, as a number of days in double
                        // form. Reading it back needs DateTime.FromOADate rather than a date
                        // parse.
                        aDate = (DateTime)o;
                        strDbData += aDate.ToOADate().ToString() + ";";
                    }
                    else
                        strDbData += o.ToString().Replace(";", "%3B") + ";";
                }
                nRowCount++;
            }

            return true;
        }

        public static void Bin_Write(ref BinaryWriter b, ref Object obj, TypeCode t)
        {
            // Writes one value in the BinaryWriter form chosen by t. A null or DBNull value
            // becomes that type's zero, or "" for text, so the stream always holds a value of the
            // expected size and later reads stay aligned. The casts are unboxing casts, so obj has
            // to be exactly the named type; a boxed Int16 passed with Int32 throws
            // InvalidCastException.
            bool bIsNull = false;
            if (obj == null || obj == (Object)System.DBNull.Value)
                bIsNull = true;
            if (t == TypeCode.String)
            {
                if (bIsNull) b.Write("");
                else b.Write(obj.ToString());
            }
            else if (t == TypeCode.Int32)
            {
                if (bIsNull) b.Write(0);
                else b.Write((int)obj);
            }
            else if (t == TypeCode.Int64)
            {
                if (bIsNull) b.Write((Int64)0);
                else b.Write((Int64)obj);
            }
            else if (t == TypeCode.Decimal)
            {
                if (bIsNull) b.Write(new Decimal(0));
                else b.Write((Decimal)obj);
            }
            else if (t == TypeCode.Double)
            {
                if (bIsNull) b.Write((double)0);
                else b.Write((double)obj);
            }
            else if (t == TypeCode.Single)
            {
                if (bIsNull) b.Write((Single)0);
                else b.Write((Single)obj);
            }
            else if (t == TypeCode.UInt64)
            {
                if (bIsNull) b.Write((UInt64)0);
                else b.Write((UInt64)obj);
            }
            else if (t == TypeCode.UInt32)
            {
                if (bIsNull) b.Write((UInt32)0);
                else b.Write((UInt32)obj);
            }
            else if (t == TypeCode.UInt16)
            {
                if (bIsNull) b.Write((UInt16)0);
                else b.Write((UInt16)obj);
            }
            else if (t == TypeCode.Boolean)
            {
                if (bIsNull) b.Write(false);
                else b.Write((Boolean)obj);
            }
            else if (t == TypeCode.Char)
            {
                if (bIsNull) b.Write((Char)0);
                else b.Write((Char)obj);
            }
            else if (t == TypeCode.Byte)
            {
                if (bIsNull) b.Write((byte)0);
                else b.Write((byte)obj);
            }
            else if (t == TypeCode.Int16)
            {
                if (bIsNull) b.Write((Int16)0);
                else b.Write((Int16)obj);
            }
            else if (t == TypeCode.SByte)
            {
                if (bIsNull) b.Write((SByte)0);
                else b.Write((SByte)obj);
            }
            else       // write it as a string for the Datetime and extra values
            {
                if (bIsNull) b.Write("");
                else b.Write(obj.ToString());
            }
        }

        public static void Bin_Read(ref BinaryReader b, ref Object obj, TypeCode t)
        {
            // Reads one value in the same form Bin_Write wrote for the same TypeCode, so both
            // sides must use the same sequence of codes. There is no null marker, so a null that
            // was written comes back as zero or "".
            if (t == TypeCode.String)
            {
                obj = b.ReadString();
            }
            else if (t == TypeCode.Int32)
            {
                obj = b.ReadInt32();
            }
            else if (t == TypeCode.Int64)
            {
                obj = b.ReadInt64();
            }
            else if (t == TypeCode.Decimal)
            {
                obj = b.ReadDecimal();
            }
            else if (t == TypeCode.Double)
            {
                obj = b.ReadDouble();
            }
            else if (t == TypeCode.Single)
            {
                obj = b.ReadSingle();
            }
            else if (t == TypeCode.UInt64)
            {
                obj = b.ReadUInt64();
            }
            else if (t == TypeCode.UInt32)
            {
                obj = b.ReadUInt32();
            }
            else if (t == TypeCode.UInt16)
            {
                obj = b.ReadUInt16();
            }
            else if (t == TypeCode.Boolean)
            {
                obj = b.ReadBoolean();
            }
            else if (t == TypeCode.Char)
            {
                obj = b.ReadChar();
            }
            else if (t == TypeCode.Byte)
            {
                obj = b.ReadByte();
            }
            else if (t == TypeCode.Int16)
            {
                obj = b.ReadInt16();
            }
            else if (t == TypeCode.SByte)
            {
                obj = b.ReadSByte();
            }
            else
            {
                obj = b.ReadString();
            }
        }

        // used by the sync routine...sets the client database up for syncing!
        public static bool SerializeDB(OleDbDataReader rd, ref MemoryStream ms, ref BinaryWriter b)
        {
            // The layout written is: int row count, int column count, then for each column its
            // name, its provider type name and its TypeCode as an int, then every value row by
            // row, in the same encoding Bin_Write uses. DeSerializeDB reads exactly this order. b
            // has to write into ms for the saved position to be right.
            int pos = (int)ms.Position;

            int nNumCols = 0;
            int nNumRows = 0;
            if (rd != null)
                nNumCols = rd.FieldCount;

            // A 0 is written as a placeholder for the row count, because the count is only known
            // after the last row. Its position in pos is used later to overwrite it.
            b.Write(nNumRows);   // reserve the first value for the rows, then seek 
            b.Write(nNumCols);
            // With a null reader or no columns, a 0,0 header is still written before returning
            // false. DeSerializeDB then sees a column count of 0 and returns false as well.
            if (rd == null || nNumCols <= 0)
                return false;

            string strColName, strColType;
            string[] arrColTypes = new string[nNumCols];
            TypeCode[] TypeCodes = new TypeCode[nNumCols];
            TypeCode aTypeCode;
            int i;

            // Header for each column:
            // Name, String Type, Int Data Type (of TypeCode)
            for (i = 0; i < (int)nNumCols; i++)
            {
                strColName = rd.GetName(i);

                strColType = rd.GetDataTypeName(i);

                // The TypeCode of each column's .NET field type is saved once and then selects the
                // encoding of every value in that column.
                aTypeCode = Type.GetTypeCode(rd.GetFieldType(i));

                TypeCodes[i] = aTypeCode;
                arrColTypes[i] = strColType;
                // write the string field
                b.Write(strColName);

                // write the string field:
                b.Write(strColType);

                // write the int type code of the value
                int xx = (int)aTypeCode;
                b.Write(xx);
            }
            // header info done
            bool bIsNull = false;
            while (rd.Read())
            {
                for (i = 0; i < (int)nNumCols; i++)
                {
                    // As in Bin_Write, a null becomes the type's zero or "", keeping every row the
                    // same shape for the reader.
                    Object val = rd[i];
                    aTypeCode = TypeCodes[i];
                    bIsNull = false;
                    if (val == null  || val == (Object)System.DBNull.Value)
                        bIsNull = true;

                    if (aTypeCode == TypeCode.String)
                    {
                        if (bIsNull) b.Write("");
                        else b.Write(val.ToString());
                    }
                    else if (aTypeCode == TypeCode.Int32)
                    {
                        if (bIsNull) b.Write((int)0);
                        else b.Write((int)val);
                    }
                    else if (aTypeCode == TypeCode.Int64)
                    {
                        if (bIsNull) b.Write((Int64)0);
                        else b.Write((Int64)val);
                    }
                    else if (aTypeCode == TypeCode.Decimal)
                    {
                        if (bIsNull) b.Write(new Decimal(0));
                        else b.Write((Decimal)val);
                    }
                    else if (aTypeCode == TypeCode.Double)
                    {
                        if (bIsNull) b.Write((double)0);
                        else b.Write((double)val);
                    }
                    else if (aTypeCode == TypeCode.Single)
                    {
                        if (bIsNull) b.Write((Single)0);
                        else b.Write((Single)val);
                    }
                    else if (aTypeCode == TypeCode.UInt64)
                    {
                        if (bIsNull) b.Write((UInt64)0);
                        else b.Write((UInt64)val);
                    }
                    else if (aTypeCode == TypeCode.UInt32)
                    {
                        if (bIsNull) b.Write((UInt32)0);
                        else b.Write((UInt32)val);
                    }
                    else if (aTypeCode == TypeCode.UInt16)
                    {
                        if (bIsNull) b.Write((UInt16)0);
                        else b.Write((UInt16)val);
                    }
                    else if (aTypeCode == TypeCode.Boolean)
                    {
                        if (bIsNull) b.Write(false);
                        else b.Write((Boolean)val);
                    }
                    else if (aTypeCode == TypeCode.Char)
                    {
                        if (bIsNull) b.Write((Char)0);
                        else b.Write((Char)val);
                    }
                    else if (aTypeCode == TypeCode.Byte)
                    {
                        if (bIsNull) b.Write((byte)0);
                        else b.Write((byte)val);
                    }
                    else if (aTypeCode == TypeCode.Int16)
                    {
                        if (bIsNull) b.Write((Int16)0);
                        else b.Write((Int16)val);
                    }
                    else if (aTypeCode == TypeCode.SByte)
                    {
                        if (bIsNull) b.Write((SByte)0);
                        else b.Write((SByte)val);
                    }
                    else       // write it as a string for the Datetime and extra values
                    {
                        if (bIsNull) b.Write("");
                        else b.Write(val.ToString());
                    }
                }
                // finish the row
                nNumRows++;
            }
            // pseek back to the first posisiton and enter the value of the 
            // numberof rows in that element
            b.Seek(pos, SeekOrigin.Begin);
            // Writes the real row count over the placeholder. The next Seek returns to the end, so
            // anything written afterwards is appended after the rows.
            b.Write(nNumRows);
            b.Seek(0, SeekOrigin.End);

            return true;
        }

        public static bool DeSerializeDB(ref BinaryReader b, ref ArrayList objArrArr, ref long nColCount, ref long nRowCount, 
                            ref string[] ArrTypes, ref string[] ArrTitles)
        {
            try
            {
                // Reads the header in the order SerializeDB wrote it. The row count comes first,
                // and the list is pre-sized with it.
                nColCount = 0;
                nRowCount = 0;
                nRowCount = b.ReadInt32();
                nColCount = b.ReadInt32();
                // With no columns, the list is replaced by an empty one and false is returned.
                // ArrTypes and ArrTitles keep whatever the caller passed in.
                if (nColCount <= 0)
                {
                    objArrArr = new ArrayList();
                    return false;
                }

                // reserve enough rows
                objArrArr = new ArrayList((int)nRowCount);
                ArrTypes = new string[nColCount];
                ArrTitles = new string[nColCount];

                string aName, aType;
                TypeCode[] TypeCodes = new TypeCode[nColCount];
                TypeCode aTypeCode;
                int iType;
                int i;
                // Header for each column:
                // Name, String Type, Int Data Type (of TypeCode)
                for (i = 0; i < (int)nColCount; i++)
                {
                    // read the string field
                    aName = b.ReadString();

                    // read the string field:
                    aType = b.ReadString();

                    // Save the results
                    ArrTitles[i] = aName;
                    ArrTypes[i] = aType;

                    // read the int type code of the value
                    iType = b.ReadInt32();

                    // get a TypeCode enum
                    aTypeCode = (TypeCode)iType;
                    // The stored int is cast back to a TypeCode without checking it. Codes that
                    // are not listed fall to the string branch, which matches the writer's
                    // fallback for DateTime and other types.
                    TypeCodes[i] = aTypeCode;
                }
                // header info done

                int r = 0;
                // capture all the data in rows of the databases:
                for (r = 0; r < (int)nRowCount; r++)
                {
                    // Each row becomes an object array of boxed values, in column order, and is
                    // added to objArrArr.
                    Object[] arr = new object[nColCount];
                    for (i = 0; i < (int)nColCount; i++)
                    {
                        aTypeCode = TypeCodes[i];
                        if (aTypeCode == TypeCode.String)
                        {
                            arr[i] = b.ReadString();
                        }
                        else if (aTypeCode == TypeCode.Int32)
                        {
                            arr[i] = b.ReadInt32();
                        }
                        else if (aTypeCode == TypeCode.Int64)
                        {
                            arr[i] = b.ReadInt64();
                        }
                        else if (aTypeCode == TypeCode.Decimal)
                        {
                            arr[i] = b.ReadDecimal();
                        }
                        else if (aTypeCode == TypeCode.Double)
                        {
                            arr[i] = b.ReadDouble();
                        }
                        else if (aTypeCode == TypeCode.Single)
                        {
                            arr[i] = b.ReadSingle();
                        }
                        else if (aTypeCode == TypeCode.UInt64)
                        {
                            arr[i] = b.ReadUInt64();
                        }
                        else if (aTypeCode == TypeCode.UInt32)
                        {
                            arr[i] = b.ReadUInt32();
                        }
                        else if (aTypeCode == TypeCode.UInt16)
                        {
                            arr[i] = b.ReadUInt16();
                        }
                        else if (aTypeCode == TypeCode.Boolean)
                        {
                            arr[i] = b.ReadBoolean();
                        }
                        else if (aTypeCode == TypeCode.Char)
                        {
                            arr[i] = b.ReadChar();
                        }
                        else if (aTypeCode == TypeCode.Byte)
                        {
                            arr[i] = b.ReadByte();
                        }
                        else if (aTypeCode == TypeCode.Int16)
                        {
                            arr[i] = b.ReadInt16();
                        }
                        else if (aTypeCode == TypeCode.SByte)
                        {
                            arr[i] = b.ReadSByte();
                        }
                        else
                        {
                            arr[i] = b.ReadString();
                        }
                    }
                    objArrArr.Add(arr);
                }
                return true;
            }
            catch (Exception e)
            {
                // A truncated or misaligned stream surfaces as an exception. The message is shown,
                // and false is returned in place of the exception.
                if (MyValues.m_formParent == null)
                    MessageBox.Show(e.Message);
                else
                    MessageBox.Show(MyValues.m_formParent, e.Message);
            }
            return false;
        }

        // Puts a sync statement on the command with the row's values as parameters: each {n} of
        // the statement (with the quotes or #s around it) becomes a ? holding value n.
        public static void SetCommandWithValues(IDbCommand myCommand, string strSql, object[] arrValues)
        {
            // Parameters are cleared first, so the previous statement's values are not carried
            // into this one.
            myCommand.Parameters.Clear();
            // The regex matches {n} with an optional ' or # on both sides, and the backreference
            // requires the same mark on each side. Every match becomes ? and adds arrValues[n] as
            // a parameter, in the order the matches appear, which is the order OleDb binds them.
            // For example, "set N='{1}', D=#{2}# where ID={0}" becomes "set N=?, D=? where ID=?",
            // with values 1, 2 and 0. A mismatched pair such as '{1}# keeps both marks, and an
            // index past arrValues throws.
            myCommand.CommandText = Regex.Replace(strSql, @"(['#]?)\{(\d+)\}\1", m =>
            {
                IDbDataParameter param = myCommand.CreateParameter();
                param.Value = arrValues[int.Parse(m.Groups[2].Value)];
                myCommand.Parameters.Add(param);
                return "?";
            });
        }

        // Inserts values in the local DB if the records aren't there, ie sync
        public static bool SynchronizeDBTable(ref OleDbConnection pDB, string strTableName, string strAddSql, string strUpdateSql, 
            string strTestAddUpdate, string strReturnOnAdd, string strReturnOnUpdate, 
            ref ArrayList objArrArr,
            ref ArrayList objArrReturn, bool bAddOnly, ref int nNumRowsAffected )
        {
            // For each row, the test query decides whether to insert or update. The optional
            // return query then records one value per row in objArrReturn, at the row's index.
            // Everything runs in one ReadCommitted transaction, and any exception rolls the whole
            // table back and returns false.
            nNumRowsAffected = 0;
            int numvals = objArrArr.Count;
            objArrReturn = new ArrayList(numvals);
            // An empty row list returns true with an empty return list, before the connection is
            // even checked.
            if (numvals == 0)
                return true;

            if (pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }

            // Get the current count of records in the table
            // if there are no records; the do only add
            OleDbCommand myCommand = pDB.CreateCommand();
            // The transaction begins before the try, so its failure is not caught by this method's
            // rollback handler.
            OleDbTransaction myTransaction = pDB.BeginTransaction(IsolationLevel.ReadCommitted);
            myCommand.Connection = pDB;
            myCommand.Transaction = myTransaction;

            int i;
            object objReturn = null;
            object aVal = null;
            try
            {
                if (!bAddOnly)
                {  // count the number of records in the table
                    myCommand.CommandText = string.Format("Select count(*) from {0}; ", strTableName);
                    aVal = myCommand.ExecuteScalar();
                    // When the table is empty, every row is inserted without running the per-row
                    // test query.
                    if ((int)aVal == 0)
                        bAddOnly = true;
                }

                // if the count != 0 then do the determine
                for (i = 0; i < numvals; i++)
                {
                    // get one row at a time
                    object[] obj = (object[])objArrArr[i];

                    bool bDoAdd = true;
                    if (!bAddOnly)
                    {
                        // then get the return value of the determine command above 
                        SetCommandWithValues(myCommand, strTestAddUpdate, obj);
                        aVal = myCommand.ExecuteScalar();

                        // If nothing returned then add it
                        // If something returned then update it
                        if (aVal != null)
                        {
                            bDoAdd = false;
                        }
                        else
                            bDoAdd = true;
                    }

                    // objReturn is reset for each row, so a row without a return query adds null
                    // to the list and the indexes stay aligned.
                    objReturn = null;
                    if (bDoAdd)
                    {
                        // then apply the add sql:
                        SetCommandWithValues(myCommand, strAddSql, obj);
						int n = myCommand.ExecuteNonQuery();
                        nNumRowsAffected += n;

                        if (strReturnOnAdd != null && strReturnOnAdd.Length > 0)
                        {
                            SetCommandWithValues(myCommand, strReturnOnAdd, obj);
                            objReturn = myCommand.ExecuteScalar();
                        }
                    }
                    else
                    {
                        // apply the update sql:
                        SetCommandWithValues(myCommand, strUpdateSql, obj);
						int n = myCommand.ExecuteNonQuery();
                        nNumRowsAffected += n;

                        if (strReturnOnUpdate != null && strReturnOnUpdate.Length > 0)
                        {
                            SetCommandWithValues(myCommand, strReturnOnUpdate, obj);
                            objReturn = myCommand.ExecuteScalar();
                        }
                    }
                    objArrReturn.Add(objReturn);
                }

                myTransaction.Commit();  // save the work
                return true;
            }
            catch (Exception e)
            {
                try
                {
                    // Only an OleDbException from the rollback is swallowed, and the original
                    // error is then shown.
                    myTransaction.Rollback();
                }
                catch (OleDbException)
                {
                }
                MyMessages.Show(e.Message);
                return false;
            }
        }

        // GATHER answers from the user and package it up for 
        // the original db to sync
        public static bool SyncTable_Serialize(ref MemoryStream ms, string strTableName, string strInsertSql, string strUpdateSql, string strTestInsertUpdateSql,
            string strReturnInsertSql, string strReturnUpdateSql,
            string strLocalGetRecordSql)
        {

            // Writes the six SQL strings in the fixed order SyncTable_Deserialize reads them,
            // followed by the serialized local rows. Both sides use Unicode string encoding, so
            // the length-prefixed strings match. The writer is left undisposed, which keeps ms
            // open for the caller, since disposing a BinaryWriter closes its stream.
            BinaryWriter bWriter = new BinaryWriter(ms, Encoding.Unicode);
            bWriter.Write(strTableName);
            bWriter.Write(strInsertSql);
            bWriter.Write(strUpdateSql);
            bWriter.Write(strTestInsertUpdateSql);
            bWriter.Write(strReturnInsertSql);
            bWriter.Write(strReturnUpdateSql);

            // Get all the records from the respective database
            OleDbDataReader rd = null;
            // If the local records cannot be read, false is returned after the six strings have
            // already been written into ms.
            if (!UtilThisApp.GetRecords_local(strLocalGetRecordSql, ref rd))
                return false;

            // write all the records to the membuffer
            if (!SerializeDB(rd, ref ms, ref bWriter))
                return false;

            // The reader is closed only after serialization, once every row has been copied into
            // the stream.
            rd.Close();
            rd = null;

            return true;
        }
            
        public static bool SyncTable_Deserialize( ref OleDbConnection pDB, ref MemoryStream ms, ref MemoryStream msReturn, ref int nNumRowsAffected)
        {
            // ms has to be positioned at the start of data written by SyncTable_Serialize. The six
            // strings come back in the order they were written: table, insert, update, test,
            // return-on-insert and return-on-update.
            BinaryReader bReader = new BinaryReader(ms, Encoding.Unicode);
            string strTableName = bReader.ReadString();
            string strInsertSql = bReader.ReadString();
            string strUpdateSql = bReader.ReadString();
            string strTestInsertUpdate = bReader.ReadString();
            string strReturnInsertSql = bReader.ReadString();
            string strReturnUpdateSql = bReader.ReadString();

            // put the records and srings into something I could use:
            ArrayList arr = null;
            long nColCount = 0;
            long nRowCount = 0;
            string[] arrTypes = null;
            string[] arrTitles = null;
            // The rows come back as object arrays in column order. These are the arrays that
            // SetCommandWithValues indexes with {n}.
            if (!DeSerializeDB(ref bReader, ref arr, ref nColCount, ref nRowCount, ref arrTypes, ref arrTitles))
                return false;

            ArrayList arrNums = null;

            // apply the sql to sync the databases
            if (!SynchronizeDBTable(ref pDB, strTableName, strInsertSql, strUpdateSql,
                       strTestInsertUpdate, strReturnInsertSql, strReturnUpdateSql,
                       ref arr, ref arrNums, false, ref nNumRowsAffected ))
                return false;

            // convert the return list of the returned values back to 
            // a memory stream
            int iCount = arrNums.Count;
            BinaryWriter bWriter = new BinaryWriter(msReturn, Encoding.Unicode);
            // The reply stream holds an int count and then one string per synced row, with "" for
            // a null return value. For example, returns 5, null and 7 are written as 3, "5", "",
            // "7".
            bWriter.Write(iCount);
            int i;
            string aVal1 = "";
            string aVal2 = "";
            for (i = 0; i < (int)iCount; i++)
            {
                if (arrNums[i] == null)
                    bWriter.Write(aVal1);
                else
                {
                    aVal2 = arrNums[i].ToString();
                    bWriter.Write(aVal2);
                }
            }
            return true;
        }

        public static byte Code_byte(int nVal, int nRotation)
        {
            // Maps a value from 0 to 15 to one byte, using the rotation to pick a range. Rotation
            // 1 gives 65..80. Rotation 2 gives 81..90 for 0..9 and 97..102 for 10..15, since 87 +
            // 10 = 97. Rotation 3 gives 105..120. Any other rotation gives 32, which Decode_byte
            // turns into -1.
            if (nRotation == 1)
            {
                return (byte)((int)65 + nVal);
            }
            else if (nRotation == 2)
            {
                if (nVal < 10)
                    return (byte)((int)81 + nVal);
                else
                    return (byte)((int)87 + nVal);

            }
            else if (nRotation == 3)
            {
                return (byte)((int)105 + nVal);
            }
            else
                return 32;
        }

        public static int Decode_byte(byte b)
        {
            // The four output ranges of Code_byte do not overlap, so the range alone recovers the
            // value and no rotation state is needed. For example, 98 lies in 97..102 and gives 98
            // - 97 + 10 = 11. A byte outside every range gives -1.
            int n = (int)b;
            if (65 <= n && n < 65 + 16)
                return n - 65;
            else if (81 <= n && n < 81 + 10)
                return n - 81;
            else if (97 <= n && n < 97 + 6)
                return n - 97 + 10;
            else if (105 <= n && n < 105 + 16)
                return n - 105;
            else
                return -1;
        }

        public static bool Code_TransferBuffer(ref byte[] buffer, ref byte[] bufferReturn)
        {

            // The rotation table has 14 entries and is walked one step per output byte, wrapping
            // at the end. Each input byte uses two steps, so the pattern repeats every 7 input
            // bytes.
            int[] arrRotation = {1,1,2,3,
                              1,3,2,2,
                              3,1,3,2,
                              3,1
                             };

            int nLenArrRotation = arrRotation.Length;
            int nCurrPosOnRotation = 0;

            // The output is always twice the input length, one byte for each half.
            bufferReturn = new byte[buffer.Length * 2];
            int i;
            int nLen = buffer.Length;
            int x = 0;
            int iVal, iVal1, iVal2;
            for (i = 0; i < nLen; i++)
            {
                iVal = (int)buffer[i];
                // Each byte is split into its high and low halves of 0..15. For example, 183 gives
                // 11 and 7. With rotations 1 and 1 at the start, these become 65 + 11 = 76 and 65
                // + 7 = 72.
                iVal1 = iVal / 16;
                iVal2 = iVal - iVal1 * 16;

                bufferReturn[x] = Code_byte(iVal1, arrRotation[nCurrPosOnRotation]);
                x++;

                nCurrPosOnRotation = ((nCurrPosOnRotation + 1) % nLenArrRotation);

                bufferReturn[x] = Code_byte(iVal2, arrRotation[nCurrPosOnRotation]);
                x++;

                nCurrPosOnRotation = ((nCurrPosOnRotation + 1) % nLenArrRotation);
            }
            return true;

        }

        public static bool Decode_TransferBuffer(ref byte[] buffer, ref byte[] bufferReturn)
        {
            // The length is halved with integer division, so an odd trailing byte is ignored.
            bufferReturn = new byte[buffer.Length / 2];
            int i = 0;
            int nLen = bufferReturn.Length;
            int c = 0;
            int iVal, iVal1 = 0, iVal2 = 0;
            for (i = 0; i < nLen; i++)
            {
                iVal1 = Decode_byte(buffer[c]);
                c++;
                iVal2 = Decode_byte(buffer[c]);
                c++;

                // The high half is multiplied back by 16. For example, 76 and 72 decode to 11 and
                // 7, and 11 * 16 + 7 = 183.
                iVal = iVal2 + iVal1 * 16;
                bufferReturn[i] = (byte)iVal;
            }
            return true;
        }

        // Splits the invoice number into its prefix and its trailing number,
        // and returns the prefix with the next number
        public static string GetNextInvoiceNo(string strLastInvoiceNum, ref string strPrefix, ref string strNumNext)
        {
            // The outputs are cleared first, so an empty invoice number returns "" with an empty
            // prefix and next number.
            string aReturn = "";
            strPrefix = "";
            strNumNext = "";
            int len = strLastInvoiceNum.Length;
            if (len == 0)
                return aReturn;

            // The scan moves back over trailing characters that Char.IsNumber accepts, which
            // includes non-ASCII numeric characters. After the increment, i points to the first
            // digit. An all-digit number therefore has an empty prefix.
            int i = len - 1;
            while (i >= 0 && Char.IsNumber(strLastInvoiceNum[i])) i--;
            i++;
            if (i > 0)
                strPrefix = strLastInvoiceNum.Substring(0, i);
            string strNum = strLastInvoiceNum.Substring(i);
            // The number is incremented and left-padded with zeros to its original digit count.
            // For example, "INV0099" gives "0099", then 100, then "0100", and returns "INV0100".
            // "A999" gives 1000, which is already longer than three digits and stays "A1000".
            strNumNext = (Util1.ConvertToInt32(strNum) + 1).ToString();
            strNumNext.Trim();
            while (strNumNext.Length < strNum.Length)
                strNumNext = "0" + strNumNext;

            aReturn = strPrefix + strNumNext;
            return aReturn;
        }
    }
}
