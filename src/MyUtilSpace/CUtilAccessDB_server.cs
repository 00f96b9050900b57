using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
//若要使用system.data.OleDb,请在文件的最上面加上uisng System.Data.OleDb 语句;
using System.IO; //必需加上;

using System.Windows.Forms;

namespace MyUtilSpace
{
    /// <summary>
    /// An instance holds at most one open connection, in m_pDB. OpenAccessDatabase replaces it and
    /// CloseDB releases it, and the instance query methods use that field instead of taking a
    /// connection. The static methods ignore instance state and take their connection, command,
    /// reader or writer as arguments.
    /// </summary>
    public class CUtilAccessDB_server
    {
        /// <summary>
        /// Null means closed: each instance query method tests this first and fails with "Database
        /// is Closed." instead of throwing. The field is public, so outside code that closes the
        /// connection directly must also set it back to null for those checks to keep working.
        /// </summary>
        public OleDbConnection m_pDB = null;
        /// <summary>
        /// Set by OpenAccessDatabase to the full file path it built, before the open is attempted,
        /// so it holds the last requested path even when opening failed.
        /// </summary>
        public string m_strDbName;

        public CUtilAccessDB_server()
        {
            m_pDB = null;
        }

        ~CUtilAccessDB_server()
        {
        }

        /// <summary>
        /// Closes the connection and clears the field. Calling it again, or before any open, does
        /// nothing because of the null check.
        /// </summary>
        public void CloseDB()
        {
            if (m_pDB != null)
            {
                m_pDB.Close();
                m_pDB = null;
            }
        }

        /// <summary>
        /// Builds the file path by plain concatenation, so strDbDir must already end with a path
        /// separator: "db\\" plus "shop" gives "db\\shop.mdb". A name containing any dot is used
        /// unchanged, so ".mdb" is added only when there is no dot at all. Returns false after
        /// showing the error if the open fails; any earlier connection has then already been closed
        /// and m_pDB is null.
        /// </summary>
        public bool OpenAccessDatabase(string strDbDir, string strDbName, string strPassword)
        {
            string strDbFile = strDbDir;

            if (strDbName.IndexOf('.') < 0)
            {
                strDbFile = strDbFile + strDbName + ".mdb";
            }
            else
            {
                strDbFile = strDbFile + strDbName;
            }

            this.m_strDbName = strDbFile;
            string strConnName;

            // Uses the Jet 4.0 OLE DB provider and passes the password through the Jet
            // OLEDB:Database Password property of the connection string.
            strConnName = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="
                            + strDbFile
                            + "; Jet OLEDB:Database Password="
                            + strPassword
                            + "; ";

            try
            {
                // An already open connection is closed before the new one is opened, so the field
                // never refers to two files. Because the close comes first, a failed reopen leaves
                // the object closed rather than still attached to the old file.
                if (m_pDB != null)
                {
                    m_pDB.Close();
                    m_pDB = null;
                }
                m_pDB = new OleDbConnection(strConnName);
                m_pDB.Open();
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                m_pDB = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// On success, tr holds a transaction owned by the caller. The caller must later Commit or
        /// Rollback it and pass the same object to GetRecords, GetValueDb, RunCommand or
        /// GetRecordsToArr, because OleDb rejects commands on a connection with a pending local
        /// transaction unless they carry it. GetItem, GetTopRecord and RecordExist attach no
        /// transaction, so use them only while none is pending.
        /// </summary>
        public bool BeginTransaction(ref OleDbTransaction tr)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            try
            {
                tr = m_pDB.BeginTransaction();
                return true;
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an open reader through rd and leaves closing it to the caller.
        /// CommandBehavior.KeyInfo asks the provider for key column metadata along with the rows.
        /// tr may be null for work outside a transaction.
        /// </summary>
        public bool GetRecords(string strSql, ref OleDbDataReader rd, OleDbTransaction tr)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            try
            {
                OleDbCommand command = new OleDbCommand(strSql);
                command.Connection = m_pDB;
                if (tr != null)
                {
                    command.Transaction = tr;
                }
                rd = command.ExecuteReader(CommandBehavior.KeyInfo);
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                // rd is assigned only when ExecuteReader succeeds, so here it still holds whatever
                // the caller passed in. A non-null reader from the caller is closed and rd is
                // cleared.
                if (rd != null)
                {
                    if (rd.IsClosed == false)
                    {
                        rd.Close();
                    }
                    rd = null;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies a whole result set into memory: each row becomes a new object[] of nCols values
        /// appended to objArrArr, which is cleared first, and nRows counts them. Database nulls
        /// stay as DBNull.Value. Returns true with nRows 0 when the query has no columns or no
        /// rows. Returns false when GetRecords fails, and nCols then keeps its previous value. The
        /// finally block closes the reader on every return made inside the try.
        /// </summary>
        public bool GetRecordsToArr(string strSql, OleDbTransaction tr, ref ArrayList objArrArr, ref int nCols, ref int nRows)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            objArrArr.Clear();

            OleDbDataReader rd = null;
            try
            {
                nRows = 0;
                if (GetRecords(strSql, ref rd, tr))
                {
                    nCols = rd.FieldCount;
                    if (nCols == 0) return true;

                    while (rd.Read())
                    {
                        // A new array per row keeps each list entry independent; reusing one array
                        // would make every entry alias the last row read.
                        object[] obj1 = new object[nCols];
                        int i;
                        for (i = 0; i < nCols; i++)
                        {
                            obj1[i] = rd[i];
                        }
                        objArrArr.Add(obj1);
                        nRows++;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    if (rd.IsClosed == false)
                    {
                        rd.Close();
                    }
                    rd = null;
                }
            }
            // Reached only when GetRecords returned false, and GetRecords has already shown its
            // own message.
            return false;
        }

        /// <summary>
        /// Returns the first column of the first row in ret. ExecuteScalar yields null when there
        /// are no rows and DBNull.Value when that value is a database null. Both cases still return
        /// true, so callers must test ret themselves.
        /// </summary>
        public bool GetValueDb(string strSql, ref object ret, OleDbTransaction tr)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            try
            {
                OleDbCommand command = new OleDbCommand(strSql);
                command.Connection = m_pDB;
                if (tr != null)
                {
                    command.Transaction = tr;
                }
                ret = command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Executes a statement that returns no rows and reports how many rows it affected.
        /// nNumRowsAffected is reset to 0 before running, so it reads 0 when execution fails.
        /// </summary>
        public bool RunCommand(string strSql, ref int nNumRowsAffected, OleDbTransaction tr)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            nNumRowsAffected = 0;
            try
            {
                OleDbCommand command = new OleDbCommand(strSql);
                command.Connection = m_pDB;
                if (tr != null)
                {
                    command.Transaction = tr;
                }
                nNumRowsAffected = command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike GetValueDb, this returns false when the query produces no row (ret is null), yet
        /// true when the value is DBNull.Value. ret is cleared first, so it is null on every
        /// failure path. No transaction is attached to the command.
        /// </summary>
        public bool GetItem(string strSql, ref object ret)
        {
            ret = null;
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            try
            {
                OleDbCommand command = new OleDbCommand(strSql);
                command.Connection = m_pDB;
                ret = command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            if (ret == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Copies only the first row into a newly sized objArr, and leaves objArr untouched when
        /// the query has no rows or fails. HasRows is checked before Read, so an empty result
        /// returns false instead of indexing a reader that has no current row.
        /// </summary>
        public bool GetTopRecord(string strSql, ref object[] objArr)
        {
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            OleDbDataReader rd = null;
            try
            {
                if (GetRecords(strSql, ref rd, null))
                {
                    if (rd.HasRows == false)
                    {
                        return false;
                    }
                    rd.Read();
                    objArr = new object[rd.FieldCount];
                    for (int i = 0; i < rd.FieldCount; i++)
                    {
                        objArr[i] = rd[i];
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    if (rd.IsClosed == false)
                    {
                        rd.Close();
                    }
                    rd = null;
                }
            }
            return false;
        }

        /// <summary>
        /// The return value says whether the query ran; whether a record exists is reported
        /// separately in bRecordExist, which is false on every failure path. HasRows is tested
        /// without calling Read, so no row data is fetched.
        /// </summary>
        public bool RecordExist(string strSql, ref bool bRecordExist)
        {
            bRecordExist = false;
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }
            OleDbDataReader rd = null;
            try
            {
                OleDbCommand command = new OleDbCommand(strSql);
                command.Connection = m_pDB;
                rd = command.ExecuteReader(CommandBehavior.KeyInfo);
                if (rd.HasRows)
                {
                    bRecordExist = true;
                }
                else
                {
                    bRecordExist = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    if (rd.IsClosed == false)
                    {
                        rd.Close();
                    }
                    rd = null;
                }
            }
        }

        /// <summary>
        /// Runs every statement on one shared command inside a ReadCommitted transaction and
        /// commits only if all of them succeed. Any exception rolls back the whole batch and shows
        /// the message. nNumRowsAffected is the sum of the counts: statements affecting 2, 0 and 5
        /// rows give 7. After a failure it keeps the partial sum of the statements that ran before
        /// the rollback. An empty array commits an empty transaction and returns true with 0.
        /// </summary>
        public bool RunQueries(string[] strSql, ref int nNumRowsAffected)
        {
            nNumRowsAffected = 0;
            if (m_pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }

            OleDbCommand myDataCommand = m_pDB.CreateCommand();
            // BeginTransaction is called before the try, so an exception from it goes to the
            // caller rather than to the message box.
            OleDbTransaction tr = m_pDB.BeginTransaction(IsolationLevel.ReadCommitted);
            myDataCommand.Connection = m_pDB;
            myDataCommand.Transaction = tr;

            try
            {
                for (int i = 0; i < strSql.Length; i++)
                {
                    myDataCommand.CommandText = strSql[i];
                    nNumRowsAffected = nNumRowsAffected + myDataCommand.ExecuteNonQuery();
                }
                tr.Commit();
            }
            catch (Exception ex)
            {
                // An OleDbException from Rollback is ignored so the original error is still shown;
                // other exception types from Rollback escape.
                try
                {
                    tr.Rollback();
                }
                catch (OleDbException ex_ro1)
                {
                }
                MyMessages.Show(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Interprets a script. Step i formats arrStrSql[i] with string.Format, arrSqlType[i]
        /// decides what is done with the result, and the outcome is stored in
        /// arrReturnSqlResults[i]. With bResultsIsParams true, the results array itself is the
        /// format argument list, so {0} becomes step 0's result; otherwise arrParams, one record's
        /// values, is used. A false return is a stop request and may set strErrorMessage; database
        /// exceptions are thrown to the caller. The command, including its transaction, belongs to
        /// the caller.
        /// </summary>
        static bool RunInnerLoop(
            ref OleDbCommand myCommand,
            string[] arrStrSql,
            int[] arrSqlType,

            ref object[] arrReturnSqlResults,
            bool bResultsIsParams,
            object[] arrParams,

            ref long nRowsAffected,
            ref string strErrorMessage
            )
        {
            int i = 0;
            object retValue1 = null;
            string strSql = "";
            int nCount1 = 0;

            OleDbDataReader rd = null;
            try
            {
                // When either array is null or their lengths differ, nothing runs and the method
                // still returns true. arrReturnSqlResults must be at least as long as arrStrSql;
                // the callers allocate it at that length.
                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    // i starts at -1 and is incremented at the top of the loop because the skip
                    // cases advance i inside the body. A skipped step already has its result set
                    // to 0, and the next increment moves past it.
                    i = -1;

                    while (true)
                    {
                        i++;
                        if (i >= arrStrSql.Length)
                        {
                            break;
                        }
                        // Null or empty steps are checked before formatting, so their type is
                        // ignored, nothing is sent to the database, and their result is 0.
                        if (arrStrSql[i] == null || arrStrSql[i].Length == 0)
                        {
                            arrReturnSqlResults[i] = 0;
                            continue;
                        }

                        // Each step passes through string.Format, so literal braces in SQL must be
                        // doubled, and a placeholder index beyond the argument array throws
                        // FormatException. Null arguments, such as results of steps not yet run,
                        // format as empty text. Example: if step 0 returned 42, the template
                        // "DELETE FROM T WHERE ID={0}" becomes "DELETE FROM T WHERE ID=42". Values
                        // are inserted as text, so string results need quotes written into the
                        // template.
                        strSql = string.Format(arrStrSql[i], bResultsIsParams ? arrReturnSqlResults : arrParams);

                        //0=write records;
                        //1=read top one val;
                        //2=read top one val as int: If val==0  ==> skip next ==> result[++i]=0;
                        //3=read top one val as int: If val!=0  ==> skip next ==> result[++i]=0;
                        //21--29=read top one val as int: If val==0  ==> skip next 1--9 ==> result[++i]=0;
                        //31--39=read top one val as int: If val!=0  ==> skip next 1--9 ==> result[++i]=0;

                        //101=read top one val: if val is null then result=""

                        //1000=read all records and convert the first column to string: val0,val1,val2,..
                        //1001--1999=as 1000, but result="0" when there is no value;
                        //1021--1029=as 1000: When there is no value ,skip 1--9 steps;
                        //1031--1039=as 1000: When there are values ,skip 1--9 steps;

                        //2000=read all records: set result[i]= record count;
                        //2001--2099=read all records: run the next 1--99 steps for each record, result[i+1]=rows affected;

                        //3001=new serial number;3002=0;3003=check password;3011=next invoice number;
                        //4000=stop with strSql as error message;4001=stop with the query value as error message;
                        //5011--5019=skip 1--9 steps if strSql is empty;5021--5029=skip 1--9 steps if strSql is not empty;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_ZERO_START = 20;
                        // Jump ranges use a strict lower bound: types 21 to 29 skip 1 to 9 steps,
                        // and 31 to 39 do the same. Types 20 and 30 themselves are not jump types
                        // and run as plain scalar reads.
                        const int _SQLTYPE_JUMP_N_ON_COUNT_ZERO_END = 29;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_START = 30;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_END = 39;

                        // These repeat the same bounds for the 1000 range, where they are compared
                        // with the type minus 1000, so 1021 to 1029 and 1031 to 1039 are the jump
                        // types there.
                        const int _SQLTYPE_JUMP_N_ON_COUNT_ZERO_INFACT_START = 20;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_ZERO_INFACT_END = 29;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_INFACT_START = 30;
                        const int _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_INFACT_END = 39;

                        const int _SQLTYPE_READ_TOP_X_RECORD_FUNSTION_NAME_STRING = 101;

                        // The branch chain below sorts types into bands: below 1000
                        // single-statement steps, 1000 to 1999 first-column lists, 2000 to 2999
                        // per-record loops, 3000 to 3999 built-in operations, 4000 to 4999 stops,
                        // and 5000 to 5999 conditional skips. Types from 6000 up only store 0.
                        // Negative types fall into the first band.
                        const int _SQLTYPE_GO_ON_WITH_RECORDS_SET_START = 2000;
                        const int _SQLTYPE_GO_ON_WITH_RECORDS_SET_END = 3000;
                        const int _SQLTYPE_JUM_TO_STEP = 4000;
                        const int _SQLTYPE_JUM_WITH_RECORDS_SET_START = 5000;
                        const int _SQLTYPE_JUM_WITH_RECORDS_SET_END = 5999;
                        // Every non-zero type below 1000 runs through ExecuteScalar. Only the
                        // values handled below add a skip or a substitution; any other value just
                        // stores the scalar.
                        if (arrSqlType[i] < 1000)
                        {
                            myCommand.CommandText = strSql;
                            nCount1 = 0;
                            if (arrSqlType[i] == 0)
                            {
                                // Type 0 stores the affected-row count as the step result and adds
                                // it to the running total nRowsAffected, which this method only
                                // ever adds to.
                                nCount1 = myCommand.ExecuteNonQuery();

                                arrReturnSqlResults[i] = nCount1;
                                nRowsAffected += nCount1;
                                continue;
                            }
                            else
                            {
                                retValue1 = myCommand.ExecuteScalar();

                                // A query with no rows gives null, which is stored as 0 so later
                                // templates still format to a number. DBNull.Value is stored
                                // unchanged and formats as empty text.
                                if (retValue1 != null)
                                {
                                    arrReturnSqlResults[i] = retValue1;
                                }
                                else
                                {
                                    arrReturnSqlResults[i] = 0;
                                }
                                if (arrSqlType[i] == 1)
                                {
                                }
                                else if (arrSqlType[i] == 2)
                                {
                                    // Type 2: a value of 0, or no row, skips the next step and
                                    // sets its result to 0, while a value of 3 lets the next step
                                    // run. If this is the last step, i simply moves past the end
                                    // and the loop stops.
                                    if (retValue1 == null || Util1.ConvertToInt32(retValue1) == 0)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                                else if (arrSqlType[i] == 3)
                                {
                                    // Type 3 is the mirror of type 2: a non-zero value skips the
                                    // next step, and a zero or missing value lets it run.
                                    if (retValue1 != null && Util1.ConvertToInt32(retValue1) != 0)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                                else if (_SQLTYPE_JUMP_N_ON_COUNT_ZERO_START < arrSqlType[i] && arrSqlType[i] <= _SQLTYPE_JUMP_N_ON_COUNT_ZERO_END)
                                {
                                    // For 21 to 29 the skip length is the type minus 20. For
                                    // example, 23 with a zero result sets results i+1 to i+3 to 0
                                    // and resumes at i+4. The bounds check stops writes past the
                                    // array when fewer steps remain.
                                    if (retValue1 == null || Util1.ConvertToInt32(retValue1) == 0)
                                    {
                                        int nCount = arrSqlType[i] - _SQLTYPE_JUMP_N_ON_COUNT_ZERO_START;
                                        for (int j = 0; j < nCount; j++)
                                        {
                                            i++;
                                            if (i < arrStrSql.Length)
                                            {
                                                arrReturnSqlResults[i] = 0;
                                            }
                                        }
                                    }
                                }
                                else if (_SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_START < arrSqlType[i] && arrSqlType[i] <= _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_END)
                                {
                                    // For 31 to 39, a present non-zero value skips the type minus
                                    // 30 steps; for example, 32 with a value of 7 zeroes and skips
                                    // the next two steps.
                                    if (retValue1 != null && Util1.ConvertToInt32(retValue1) != 0)
                                    {
                                        int nCount = arrSqlType[i] - _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_START;
                                        for (int j = 0; j < nCount; j++)
                                        {
                                            i++;
                                            if (i < arrStrSql.Length)
                                            {
                                                arrReturnSqlResults[i] = 0;
                                            }
                                        }
                                    }
                                }
                                else if (100 < arrSqlType[i] && arrSqlType[i] <= 199)
                                {
                                    // Only 101 gets extra handling in this band: a missing row
                                    // becomes an empty string instead of 0. Types 102 to 199
                                    // behave like type 1.
                                    if (arrSqlType[i] == _SQLTYPE_READ_TOP_X_RECORD_FUNSTION_NAME_STRING)
                                    {
                                        if (retValue1 == null)
                                        {
                                            arrReturnSqlResults[i] = "";
                                        }
                                    }
                                }

                                continue;
                            }
                        }
                        else if (arrSqlType[i] >= 1000 && arrSqlType[i] < 2000)
                        {

                            // For 1000 to 1999, the reader's first column is joined with commas,
                            // and nulls and DBNull are skipped, so values 5, null, 8 give "5,8".
                            // nHasVal counts the joined values and drives the rules after the
                            // read.
                            arrReturnSqlResults[i] = "";


                            string stringRetValues1 = "";
                            int nHasVal = 0;

                            // nNextStepType is the type minus 1000. A value of 0 keeps an empty
                            // result when nothing was found; any other value turns that empty
                            // result into "0" and may also select a skip.
                            int nNextStepType = arrSqlType[i] - 1000;

                            //运行这个查询;
                            myCommand.CommandText = strSql;
                            //检查并填充返回值;

                            rd = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                            int nCols = rd.FieldCount;
                            if (nCols > 0)
                            {
                                while (rd.Read())
                                {
                                    object tObject = rd[0];

                                    // DBNull is detected by comparing the runtime type name, which
                                    // matches the type of DBNull.Value.
                                    if (tObject != null && tObject.GetType().ToString() != "System.DBNull")
                                    {
                                        if (nHasVal > 0)
                                        {
                                            stringRetValues1 = stringRetValues1 + ",";
                                        }
                                        stringRetValues1 = stringRetValues1 + tObject.ToString();
                                        nHasVal++;
                                    }
                                }
                            }
                            // The reader is closed before the shared command is reused by later
                            // steps. Setting rd to null also keeps the finally block from closing
                            // it a second time.
                            rd.Close();
                            rd = null;

                            arrReturnSqlResults[i] = stringRetValues1;

                            // Example: 1000 with no values leaves "", while 1001 gives "0", so a
                            // template such as IN ({n}) becomes IN (0) rather than IN ().
                            if (nNextStepType != 0)
                            {
                                if (nHasVal == 0)
                                {
                                    stringRetValues1 = "0";
                                    arrReturnSqlResults[i] = stringRetValues1;
                                }
                            }
                            // 1021 to 1029 skip (type minus 1020) steps when no value was found,
                            // and 1031 to 1039 skip that many when at least one value was found.
                            // For example, 1032 with the result "4,9" zeroes and skips the next
                            // two steps.
                            if (_SQLTYPE_JUMP_N_ON_COUNT_ZERO_INFACT_START < nNextStepType
                                && nNextStepType <= _SQLTYPE_JUMP_N_ON_COUNT_ZERO_INFACT_END)
                            {
                                if (nHasVal == 0)
                                {
                                    int nCount = nNextStepType - _SQLTYPE_JUMP_N_ON_COUNT_ZERO_INFACT_START;
                                    for (int j = 0; j < nCount; j++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                            }
                            else if (_SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_INFACT_START < nNextStepType
                                && nNextStepType <= _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_INFACT_END)
                            {
                                if (nHasVal != 0)
                                {
                                    int nCount = nNextStepType - _SQLTYPE_JUMP_N_ON_COUNT_NOT_ZERO_INFACT_START;
                                    for (int j = 0; j < nCount; j++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                            }
                        }
                        else if (arrSqlType[i] >= _SQLTYPE_GO_ON_WITH_RECORDS_SET_START && arrSqlType[i] < _SQLTYPE_GO_ON_WITH_RECORDS_SET_END)
                        {

                            //1.实现一个记录多次处理功能;

                            arrReturnSqlResults[i] = "";

                            //指定有多少步是要每条针对该记录的;
                            int nSetSteps1 = arrSqlType[i] - _SQLTYPE_GO_ON_WITH_RECORDS_SET_START;

                            //运行这个查询;
                            myCommand.CommandText = strSql;
                            //检查并填充返回值;
                            rd = myCommand.ExecuteReader(CommandBehavior.KeyInfo);

                            // For 2000 to 2999, every row of the query is buffered first, with
                            // null and DBNull columns replaced by 0, and the reader is closed
                            // before the following steps reuse the same command. The step result
                            // becomes the row count.
                            System.Collections.ArrayList ar1 = new System.Collections.ArrayList();
                            int nCols = rd.FieldCount;
                            if (nCols > 0)
                            {
                                object[] tValues1 = null;
                                while (rd.Read())
                                {
                                    tValues1 = new object[nCols];
                                    // GetValues copies the whole row in one call, and a new array
                                    // per row keeps the buffered rows independent.
                                    rd.GetValues(tValues1);
                                    for (int j = 0; j < nCols; j++)
                                    {
                                        if (tValues1[j] == null
                                            || tValues1[j].GetType().ToString() == "System.DBNull")
                                        {
                                            tValues1[j] = 0;
                                        }
                                    }
                                    ar1.Add(tValues1);
                                    tValues1 = null;
                                }
                            }
                            rd.Close();
                            rd = null;

                            arrReturnSqlResults[i] = ar1.Count;

                            string[] newSteps1 = null;
                            int[] newSqltypes1 = null;
                            // The type minus 2000 gives how many following steps form the
                            // per-record body, and only 1 to 99 start a loop, so 2000 itself and
                            // 2100 upward only record the count. Example: 2002 over 3 rows runs
                            // steps i+1 and i+2 three times, each time with that row's columns as
                            // {0}, {1}, and so on.
                            if (nSetSteps1 > 0 && nSetSteps1 < 100)
                            {
                                // When fewer steps remain than requested, the body is cut to the
                                // steps that exist. If no step follows, the loop ends and the
                                // method returns true.
                                if (i + 1 + nSetSteps1 > arrStrSql.Length)
                                {
                                    nSetSteps1 = arrStrSql.Length - (i + 1);
                                }
                                if (nSetSteps1 <= 0)
                                    break;

                                newSteps1 = new string[nSetSteps1];
                                newSqltypes1 = new int[nSetSteps1];
                                // The body steps and their types are copied into new arrays for
                                // the nested call, and their results in this script are set to 0,
                                // because the nested runs keep their results in a separate array.
                                for (int j = 0; j < nSetSteps1; j++)
                                {
                                    newSteps1[j] = arrStrSql[i + 1 + j];
                                    newSqltypes1[j] = arrSqlType[i + 1 + j];
                                    arrReturnSqlResults[i + 1 + j] = 0;
                                }
                                long nRowsAffectedInnerLoop = 0;
                                object[] newReturnSqlResults = new object[nSetSteps1];//不需要初始化值;
                                // Each record goes through a recursive RunInnerLoop with
                                // bResultsIsParams false, so body steps see the record's values,
                                // not earlier script results. The nested results array is reused
                                // for every record and is never copied back. A false return from
                                // any record stops the whole script.
                                for (int j = 0; j < ar1.Count; j++)
                                {
                                    if (RunInnerLoop(ref myCommand, newSteps1, newSqltypes1, ref newReturnSqlResults,
                                        false, (object[])ar1[j], ref nRowsAffectedInnerLoop, ref strErrorMessage) == false)
                                    {
                                        return false;
                                    }
                                }
                                // nRowsAffectedInnerLoop is only ever added to by the nested
                                // calls, so result i+1 holds the total over all records, stored as
                                // a long, and results from i+2 onward stay 0. i then jumps past
                                // the body so the top level does not run it again.
                                arrReturnSqlResults[i + 1] = nRowsAffectedInnerLoop;
                                nRowsAffected += nRowsAffectedInnerLoop;
                                i += nSetSteps1;//跳过执行过的步骤;
                            }
                            continue;
                        }
                        else if (arrSqlType[i] >= _SQLTYPE_GO_ON_WITH_RECORDS_SET_END && arrSqlType[i] < _SQLTYPE_JUM_TO_STEP)
                        {
                            // The 3000 band first sets the result to 0. Only 3001, 3002, 3003 and
                            // 3011 are handled, and any other value keeps that 0. 3001 and 3003
                            // read arrStrSql directly, so their text is not formatted.
                            int nMy = arrSqlType[i];
                            arrReturnSqlResults[i] = 0;
                            if (nMy == 3001)
                            {
                                // 3001 converts the step text to a decimal and passes it, with the
                                // current UTIL counter value, to SerialNumberUtils.GenerateNewSSN.
                                // A result of 0 stops the script with false. Otherwise the value
                                // becomes the step result and the counter is incremented inside
                                // the same transaction. If the counter row is missing, nothing is
                                // generated and the result stays 0.
                                decimal nOrgId = Util1.ConvertToDecimal(arrStrSql[i]);


                                myCommand.CommandText = "select VALUE from UTIL where NAME='SSNCOUNTER'; ";
                                retValue1 = myCommand.ExecuteScalar();
                                if (retValue1 != null)
                                {
                                    int nNextNum1 = Util1.ConvertToInt32(retValue1);
                                    SerialNumberUtils util = new SerialNumberUtils();
                                    decimal ssn1 = util.GenerateNewSSN(nOrgId, nNextNum1);
                                    if (ssn1 == 0.0M)
                                    {
                                        return false;
                                    }
                                    arrReturnSqlResults[i] = ssn1;

                                    // The counter is incremented in SQL after the read, so the
                                    // next 3001 step reads a value one higher.
                                    myCommand.CommandText = " UPDATE UTIL SET"
                                        + " [UTIL].[VALUE] = [UTIL].[VALUE]+1"
                                        + " WHERE ( [UTIL].[NAME] = 'SSNCOUNTER' ); ";
                                    nCount1 = myCommand.ExecuteNonQuery();
                                }
                            }
                            else if (nMy == 3002)
                            {
                                arrReturnSqlResults[i] = 0;
                            }
                            else if (nMy == 3003)
                            {
                                //验证两个字段是否源自同一个;
                                if (i == 0)
                                {
                                    // At step 0 there is no previous step to supply the password,
                                    // so the check fails at once.
                                    strErrorMessage = "Invalid password. Error #5569";
                                    return false;
                                }
                                else
                                {
                                    // The previous step's raw text is the password input. This
                                    // step's raw text, converted to a decimal, fills both sn and
                                    // ssn in the lookup. A missing row fails with error #5568.
                                    string pass = arrStrSql[i - 1].ToString();
                                    decimal nSSN = Util1.ConvertToDecimal(arrStrSql[i]);

                                    myCommand.CommandText = string.Format("select pass from ssn where sn={0} and ssn={0}", nSSN);
                                    retValue1 = myCommand.ExecuteScalar();
                                    if (retValue1 == null)
                                    {
                                        strErrorMessage = "Invalid password. Error #5568";
                                        return false;
                                    }
                                    string password2 = retValue1.ToString();
                                    if (password2.Length > 0 || pass.Length > 0)
                                    {
                                        // The stored value is compared, case-sensitively, with the
                                        // result of CoderDecoderClass.DecodeString applied to the
                                        // previous step's text. A mismatch stops the script with
                                        // error #5567.
                                        if (string.Compare(password2, CoderDecoderClass.DecodeString(CodeType.Type1, pass)) != 0)
                                        {
                                            strErrorMessage = "Invalid password. Error #5567";
                                            return false;
                                        }
                                    }
                                    // On success the step result is 3004 instead of 0, and later
                                    // templates can read that value.
                                    arrReturnSqlResults[i] = 3004;//试算成功密码;不过这个可以屏蔽;
                                }
                            }
                            else if (nMy == 3011)//这个不是很恰当啊..;
                            {
                                // 3011 proposes the next invoice number for the DistID given by
                                // the formatted step text. The five most recent orders by
                                // OrderDate are read, and GetNextInvoiceNo splits each InvoiceNo
                                // into its prefix and its already incremented number.
                                myCommand.CommandText = string.Format(
                                    " SELECT Top 5 "
                                    + " OrderTable.InvoiceNo"
                                    + " from OrderTable "
                                    + " WHERE OrderTable.DistID = {0} "
                                    + " order by OrderDate Desc; ",
                                    strSql);
                                rd = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                                string[] invoicePrex = new string[2];
                                string[] invoiceMaxStr = new string[2];
                                long[] invoiceMaxNum = new long[2];
                                int[] invoiceCounter = new int[2];
                                int nRow = 0;
                                invoiceMaxNum[0] = 0;
                                invoiceMaxNum[1] = 0;
                                int nCols = rd.FieldCount;
                                if (nCols > 0)
                                {
                                    while (rd.Read())
                                    {
                                        object tObject = rd[0];

                                        if (tObject != null && tObject.GetType().ToString() != "System.DBNull")
                                        {
                                            string invoiceStr = tObject.ToString();
                                            if (invoiceStr.Length > 0)
                                            {
                                                string p1 = "", Num = "";
                                                GetNextInvoiceNo(invoiceStr, ref p1, ref Num);
                                                // Up to two prefixes are tracked: the first prefix
                                                // seen fills slot 0, the next different one fills
                                                // slot 1, and rows with any third prefix are
                                                // ignored. Each slot keeps its largest incremented
                                                // number. Example: "INV0099", "INV0101" and "A5"
                                                // give slot 0 = INV with "0102" and slot 1 = A with
                                                // "6".
                                                if (invoicePrex[0] == null || invoicePrex[0] == p1)
                                                {
                                                    invoicePrex[0] = p1;
                                                    invoiceCounter[0]++;
                                                    long n1 = Convert.ToInt64(Num);
                                                    if (n1 > invoiceMaxNum[0])
                                                    {
                                                        invoiceMaxStr[0] = Num;
                                                        invoiceMaxNum[0] = n1;
                                                    }
                                                    nRow++;
                                                }
                                                else if (invoicePrex[1] == null || invoicePrex[1] == p1)
                                                {
                                                    invoicePrex[1] = p1;
                                                    invoiceCounter[1]++;
                                                    long n1 = Convert.ToInt64(Num);
                                                    if (n1 > invoiceMaxNum[1])
                                                    {
                                                        invoiceMaxStr[1] = Num;
                                                        invoiceMaxNum[1] = n1;
                                                    }
                                                    nRow++;
                                                }
                                            }
                                        }
                                    }
                                }
                                rd.Close();
                                rd = null;

                                arrReturnSqlResults[i] = "";
                                string strNextInvoice = "";
                                // With no usable rows the result stays "". Otherwise the slot with
                                // the larger number wins and slot 0 wins ties, so the example
                                // above yields "INV0102".
                                if (nRow > 0)
                                {
                                    if (invoiceMaxNum[1] > invoiceMaxNum[0])
                                    {
                                        strNextInvoice = invoicePrex[1] + invoiceMaxStr[1];
                                    }
                                    else
                                    {
                                        strNextInvoice = invoicePrex[0] + invoiceMaxStr[0];
                                    }

                                    // The candidate is passed as an OleDb positional parameter
                                    // (?). The parameters are cleared afterwards so later steps on
                                    // the same command do not carry it. If the number is already
                                    // in use, GetNextInvoiceNo advances it by one more, so
                                    // "INV0102" becomes "INV0103".
                                    myCommand.CommandText =
                                        " SELECT count(OrderTable.InvoiceNo) "
                                        + " from OrderTable "
                                        + " WHERE OrderTable.InvoiceNo = ?; ";
                                    myCommand.Parameters.AddWithValue("@InvoiceNo", strNextInvoice);

                                    retValue1 = myCommand.ExecuteScalar();
                                    myCommand.Parameters.Clear();
                                    if (retValue1 != null && Util1.ConvertToInt32(retValue1) > 0)//兼容SQL SERVER;
                                    {
                                        string p1 = "", Num = "";
                                        string tStr2 = GetNextInvoiceNo(strNextInvoice, ref p1, ref Num);
                                        arrReturnSqlResults[i] = tStr2;
                                    }
                                    else
                                    {
                                        arrReturnSqlResults[i] = strNextInvoice;
                                    }
                                }
                            }
                        }
                        else if (arrSqlType[i] >= _SQLTYPE_JUM_TO_STEP && arrSqlType[i] < _SQLTYPE_JUM_WITH_RECORDS_SET_START)
                        {
                            // Every step from 4000 to 4999 ends the script with false, which makes
                            // the caller roll back. 4000 uses the formatted step text as the
                            // message. 4001 runs that text and uses the scalar as the message,
                            // leaving the message unchanged if there is no row. Other values stop
                            // without a new message.
                            int nMy = arrSqlType[i];
                            if (nMy == 4000)
                            {
                                strErrorMessage = strSql;
                            }
                            else if (nMy == 4001)
                            {
                                myCommand.CommandText = strSql;
                                retValue1 = myCommand.ExecuteScalar();
                                if (retValue1 != null)
                                {
                                    strErrorMessage = retValue1.ToString();
                                }
                            }
                            if (rd != null)
                            {
                                rd.Close();
                                rd = null;
                            }
                            return false;
                        }
                        else if (arrSqlType[i] >= _SQLTYPE_JUM_WITH_RECORDS_SET_START && arrSqlType[i] < _SQLTYPE_JUM_WITH_RECORDS_SET_END + 1)
                        {
                            // 5011 to 5019 skip (type minus 5010) steps when the formatted step
                            // text is empty, and 5021 to 5029 skip (type minus 5020) steps when it
                            // is not; the text is never executed. For example, the template "{2}"
                            // with type 5012 and an empty result at step 2 zeroes and skips the
                            // next two steps. This branch stores nothing for step i itself.
                            int nMy = arrSqlType[i];
                            if (nMy >= 5011 && nMy <= 5019)
                            {
                                //skip 1-9 steps if strSql=="";
                                if (strSql.Length == 0)
                                {
                                    int nCount = nMy - 5010;
                                    for (int j = 0; j < nCount; j++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                            }
                            else if (nMy >= 5021 && nMy <= 5029)
                            {
                                //skip 1-9 steps if strSql!="";
                                if (strSql.Length != 0)
                                {
                                    int nCount = nMy - 5020;
                                    for (int j = 0; j < nCount; j++)
                                    {
                                        i++;
                                        if (i < arrStrSql.Length)
                                        {
                                            arrReturnSqlResults[i] = 0;
                                        }
                                    }
                                }
                            }
                        }
                        else{
                                // Types 6000 and above are not executed; they only store 0.
                                arrReturnSqlResults[i] = 0;                                
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are rethrown to the caller, which rolls back; the finally block still
                // closes any reader the failing step left open.
                throw ex;
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                    rd = null;
                }
            }
            // Reaching this point means every step ran or was skipped without a stop request.
            return true;
        }


        //由于用户输入的可能不是合法的语句，此方法不够安全。危险!
        public bool DoCommandsGeneral_local(
            ref MemoryStream ms,
            ref BinaryWriter bw,

            ref int nErrorCode,
            ref string strErrorMsg,
            string[] arrStrSql,
            int[] arrSqlType,

            ref object[] arrReturnSqlResults,
            ref long nRowsAffected,

            string[] arrStrSqlVals,
            ref ArrayList[] arrArrValReturns,
            ref object[] ArrArrTitles
            )
        {
            // Runs the script, then writes a reply to bw in this order. First comes a long result
            // count, then for each result an int TypeCode followed by the value through
            // CUtilAccessDB.Bin_Write. Next comes a long count of extra queries, each followed by
            // one result set through CUtilAccessDB.SerializeDB, and finally a long total of
            // affected rows. The script and the extra queries share one ReadCommitted transaction,
            // committed only after all writing succeeds. Errors set nErrorCode to -1 and
            // strErrorMsg instead of showing a message.
            nErrorCode = 0;
            nRowsAffected = 0;
            OleDbTransaction tr = null;
            OleDbDataReader rd = null;
            if (m_pDB == null)
            {
                strErrorMsg = "Database is Closed.";
                nErrorCode = -1;
                return false;
            }
            bool _bRetX = true;
            try
            {
                OleDbCommand myCommand = m_pDB.CreateCommand();
                myCommand.Connection = m_pDB;
                tr = m_pDB.BeginTransaction(IsolationLevel.ReadCommitted);
                myCommand.Transaction = tr;

                //返回值;
                if (arrStrSql != null && arrStrSql.Length > 0)
                {
                    // Results always get a new array sized to the script. With no script, a single
                    // 0 is stored so the reply still carries one result.
                    arrReturnSqlResults = new object[arrStrSql.Length];
                }
                else
                {
                    //as default;
                    arrReturnSqlResults = new object[1];
                    arrReturnSqlResults[0] = 0;
                }

                // bResultsIsParams is true, so step templates refer to earlier results by index.
                // If the arrays are missing or differ in length, the script is skipped, but the
                // extra queries and the reply still run.
                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    _bRetX = RunInnerLoop(
                        ref myCommand,
                        arrStrSql,
                        arrSqlType,
                        ref arrReturnSqlResults,
                        true,
                        null,
                        ref nRowsAffected,
                        ref strErrorMsg
                        );
                    // A stop from the script rolls back, and strErrorMsg keeps whatever message
                    // the script set. Rollback errors are swallowed so the caller gets false
                    // either way. Nothing has been written to bw at this point.
                    if (_bRetX == false)
                    {
                        nErrorCode = -1;
                        try
                        {
                            if (tr != null)
                            {
                                tr.Rollback();
                            }
                        }
                        catch (OleDbException ex_r1)
                        {
                        }
                        catch (Exception ex_r1)
                        {
                        }
                        return false;
                    }
                }

                //写结果;
                int i = 0;
                long nLength1 = 0;
                nLength1 = 0;
                if (arrReturnSqlResults != null)
                {
                    nLength1 = arrReturnSqlResults.Length;
                    // The counts are declared long, so each is written as eight bytes and a reader
                    // must read Int64 for them, while type codes are written as four-byte ints.
                    // Example: results {5, "A,B"} produce 2, then Int32's code with 5, then
                    // String's code with "A,B". GetType is called on each entry, so every result
                    // must be non-null here.
                    bw.Write(nLength1);
                    for (i = 0; i < nLength1; i++)
                    {
                        TypeCode t1 = Type.GetTypeCode(arrReturnSqlResults[i].GetType());
                        int t2 = (int)t1;
                        bw.Write(t2);
                        CUtilAccessDB.Bin_Write(ref bw, ref arrReturnSqlResults[i], t1);
                    }
                }
                else
                {
                    bw.Write(nLength1);
                }

                //检查和处理返回的数据集;
                long nLength2 = 0;
                nLength2 = 0;
                if (arrStrSqlVals != null && arrStrSqlVals.Length > 0)
                {
                    // Extra queries are formatted with the final results, so {1} inserts step 1's
                    // result. CUtilAccessDB.SerializeDB is called for every query, with rd null
                    // when the query was empty or formatted to nothing.
                    nLength2 = arrStrSqlVals.Length;
                    arrArrValReturns = new ArrayList[nLength2];
                    for (i = 0; i < nLength2; i++)
                    {
                        arrArrValReturns[i] = new ArrayList();
                    }
                    ArrArrTitles = new object[nLength2];

                    bw.Write(nLength2);
                    string strSql;
                    for (i = 0; i < nLength2; i++)
                    {
                        rd = null;
                        if (arrStrSqlVals[i] != null && arrStrSqlVals[i].Length > 0)
                        {
                            strSql = string.Format(arrStrSqlVals[i], arrReturnSqlResults);
                            if (strSql.Length > 0)
                            {
                                myCommand.CommandText = strSql;
                                rd = myCommand.ExecuteReader(CommandBehavior.KeyInfo);
                            }
                        }
                        CUtilAccessDB.SerializeDB(rd, ref ms, ref bw);
                        if (rd != null)
                        {
                            // Each reader is closed before the next query reuses the command.
                            rd.Close();
                        }
                        rd = null;
                    }
                }
                else
                {
                    bw.Write(nLength2);
                }
                bw.Write(nRowsAffected);

                // Commit comes after the whole reply is written, so a failure while writing also
                // rolls the script back; bytes already written stay in the stream.
                tr.Commit();
                tr = null;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, whether from the script, the writes or the commit, is reported as
                // nErrorCode -1 with the exception message. The transaction is then rolled back,
                // and errors from that rollback are ignored.
                nErrorCode = -1;
                strErrorMsg = ex.Message;
                try
                {
                    if (tr != null)
                    {
                        tr.Rollback();
                    }
                }
                catch (OleDbException ex_r1)
                {
                }
                catch (Exception ex_r1)
                {
                }
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                    rd = null;
                }
            }
        }
        //由于用户输入的可能不是合法的语句，此方法不够安全。危险!
        public bool DoCommandsGeneral_local2(
            ref int nErrorCode,
            ref string strErrorMsg,
            string[] arrStrSql,
            int[] arrSqlType,

            ref object[] arrReturnSqlResults,
            ref long nRowsAffected
            )
        {
            // Uses the same transaction and script handling as DoCommandsGeneral_local, but
            // returns results only through arrReturnSqlResults and nRowsAffected; nothing is
            // serialized and no extra queries run.
            nErrorCode = 0;
            nRowsAffected = 0;
            OleDbTransaction tr = null;
            OleDbDataReader rd = null;
            if (m_pDB == null)
            {
                strErrorMsg = "Database is Closed.";
                nErrorCode = -1;
                return false;
            }
            bool _bRetX = true;
            try
            {
                OleDbCommand myCommand = m_pDB.CreateCommand();
                myCommand.Connection = m_pDB;
                tr = m_pDB.BeginTransaction(IsolationLevel.ReadCommitted);
                myCommand.Transaction = tr;

                //返回值;
                if (arrStrSql != null && arrStrSql.Length > 0)
                {
                    arrReturnSqlResults = new object[arrStrSql.Length];
                }
                else
                {
                    //as default;
                    arrReturnSqlResults = new object[1];
                    arrReturnSqlResults[0] = 0;
                }

                if (arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length)
                {
                    _bRetX = RunInnerLoop(
                        ref myCommand,
                        arrStrSql,
                        arrSqlType,
                        ref arrReturnSqlResults,
                        true,
                        null,
                        ref nRowsAffected,
                        ref strErrorMsg
                        );
                    if (_bRetX == false)
                    {
                        nErrorCode = -1;
                        try
                        {
                            if (tr != null)
                            {
                                tr.Rollback();
                            }
                        }
                        catch (OleDbException ex_r1)
                        {
                        }
                        catch (Exception ex_r1)
                        {
                        }
                        return false;
                    }
                }

                // Commits only after the script finished without a stop. A script skipped because
                // of mismatched arrays still commits an empty transaction and returns true.
                tr.Commit();
                tr = null;

                return true;
            }
            catch (Exception ex)
            {
                nErrorCode = -1;
                strErrorMsg = ex.Message;
                try
                {
                    if (tr != null)
                    {
                        tr.Rollback();
                    }
                }
                catch (OleDbException ex_r1)
                {
                }
                catch (Exception ex_r1)
                {
                }
                return false;
            }
            finally
            {
                if (rd != null)
                {
                    rd.Close();
                    rd = null;
                }
            }
        }

        //用Txt的方式来列集;现在用了好多地方,所以更改起来比较困难;
        public bool SerializeDB_Text(OleDbDataReader rd,
           ref long nRowCount, ref long nColCount,
           ref string strColData, ref string strDbData
            )
        {
            // Produces two ';'-terminated text lists. strColData holds each column's name followed
            // by its provider type name. strDbData holds every value of every row in order, so a
            // reader splits on ';' and uses nColCount to find row boundaries. Semicolons inside
            // names, type names and values are written as %3B. Example: rows (1, "a;b") and (2,
            // null) give the data text "1;a%3Bb;2;;".
            nRowCount = 0;
            nColCount = 0;
            strColData = "";
            strDbData = "";

            // A null reader or zero columns return false, with all outputs already emptied.
            if (rd == null)
            {
                return false;
            }

            nColCount = rd.FieldCount;
            if (nColCount <= 0)
            {
                return false;
            }
            string strTydName;
            string[] arrTypes = new string[nColCount];

            //retrieve field infomation;
            int i;
            for (i = 0; i < nColCount; i++)
            {
                strColData = strColData + rd.GetName(i).Replace(";", "%3B") + ";";
                strTydName = rd.GetDataTypeName(i);
                arrTypes[i] = strTydName;
                strColData = strColData + strTydName.Replace(";", "%3B") + ";";
            }

            //retrieve records;
            while (rd.Read())
            {
                for (i = 0; i < nColCount; i++)
                {
                    object obj = rd[i];
                    if (obj == null || obj == DBNull.Value)
                    {
                        strDbData = strDbData + ";";
                        continue;
                    }
                    else if (Type.GetTypeCode(obj.GetType()) == TypeCode.DateTime)
                    {
                        // Dates are written as their OLE Automation day number from ToOADate
                        // rather than as formatted text; nulls become an empty field.
                        strDbData = strDbData + ((DateTime)obj).ToOADate().ToString() + ";";
                    }
                    else
                    {
                        strDbData = strDbData + obj.ToString().Replace(";", "%3B") + ";";
                    }
                }
                nRowCount++;
            }
            return true;
        }

        //此方法把数据写入;如果连续发生碎片?;还得自己考虑;
        public static void Bin_Write(ref BinaryWriter b, ref object obj, TypeCode t)
        {
            // Writes one value in the BinaryWriter format chosen by t, using a type default for
            // null or DBNull (0, false, char 0 or ""). The casts unbox, so obj must box exactly
            // the type t names: a boxed int with t Int64 throws InvalidCastException. Codes not
            // listed, such as DateTime or Object, are written as ToString text. Whether the value
            // was null is not recorded, so a null Int32 reads back as 0.
            bool bIsNull = false;
            if (obj == null || obj == DBNull.Value)
            {
                bIsNull = true;
            }

            if (t == TypeCode.String)
            {
                if (!bIsNull)
                {
                    b.Write((string)(obj.ToString()));
                }
                else//写0;
                {
                    b.Write((string)(""));
                }
            }
            else if (t == TypeCode.Int32)
            {
                if (!bIsNull)
                {
                    b.Write((int)obj);
                }
                else//写0;
                {
                    b.Write((int)0);
                }
            }
            else if (t == TypeCode.Int64)
            {
                if (!bIsNull)
                {
                    b.Write((Int64)obj);
                }
                else//写0;
                {
                    b.Write((Int64)0);
                }
            }

            else if (t == TypeCode.Decimal)
            {
                if (!bIsNull)
                {
                    b.Write((decimal)obj);
                }
                else//写0;
                {
                    b.Write((decimal)0);
                }
            }
            else if (t == TypeCode.Double)
            {
                if (!bIsNull)
                {
                    b.Write((double)obj);
                }
                else//写0;
                {
                    b.Write((double)0.0);
                }
            }
            else if (t == TypeCode.Single)
            {
                if (!bIsNull)
                {
                    b.Write((Single)obj);
                }
                else//写0;
                {
                    b.Write((Single)0.0);
                }
            }
            else if (t == TypeCode.UInt64)
            {
                if (!bIsNull)
                {
                    b.Write((UInt64)obj);
                }
                else//写0;
                {
                    b.Write((UInt64)0);
                }
            }
            else if (t == TypeCode.UInt32)
            {
                if (!bIsNull)
                {
                    b.Write((UInt32)obj);
                }
                else//写0;
                {
                    b.Write((UInt32)0);
                }
            }
            else if (t == TypeCode.UInt16)
            {
                if (!bIsNull)
                {
                    b.Write((UInt16)obj);
                }
                else//写0;
                {
                    b.Write((UInt16)0);
                }
            }
            else if (t == TypeCode.Boolean)
            {
                if (!bIsNull)
                {
                    b.Write((bool)obj);
                }
                else//写0;
                {
                    b.Write((bool)false);
                }
            }
            else if (t == TypeCode.Char)
            {
                if (!bIsNull)
                {
                    b.Write((char)obj);
                }
                else//写0;
                {
                    b.Write((char)0);
                }
            }
            else if (t == TypeCode.Byte)
            {
                if (!bIsNull)
                {
                    b.Write((byte)obj);
                }
                else
                {
                    b.Write((byte)0);
                }
            }

            else if (t == TypeCode.Int16)
            {
                if (!bIsNull)
                {
                    b.Write((Int16)obj);
                }
                else//写0;
                {
                    b.Write((Int16)0);
                }
            }
            else if (t == TypeCode.SByte)
            {
                if (!bIsNull)
                {
                    b.Write((SByte)obj);
                }
                else//写0;
                {
                    b.Write((SByte)0);
                }
            }
            else//(t == TypeCode.DateTime)//都写成字符串.让转换函数去处理;
            {
                if (!bIsNull)
                {
                    b.Write((string)obj.ToString());
                }
                else//写空字串;
                {
                    b.Write((string)(""));
                }
            }
        }
        //此方法由于编码比较特殊,而且采用引用方式,在传输过程中应该进一步的测试.
        public static void Bin_Read(ref BinaryReader b, ref object obj, TypeCode t)
        {
            // Reads one value written by Bin_Write. t must equal the code used when writing,
            // because the stream carries no marker of its own and a mismatch misaligns every later
            // read. Unlisted codes, DateTime included, come back as strings.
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
            else//(t == TypeCode.DateTime)//都写成字符串.让转换函数去处理;
            {
                obj = b.ReadString();
            }
        }

        //序列dataset;
        public static bool SerializeDB(OleDbDataReader rd,
            ref MemoryStream ms, ref BinaryWriter b)
        {
            // Writes a result set as an int row count, an int column count, then for each column
            // its name, provider type name and the int TypeCode of its .NET field type. Every
            // row's values follow in column order, using the same per-type rules as Bin_Write
            // except DateTime, which is written as "yyyy-MM-dd" text so the time is dropped. The
            // row count is unknown until the rows are read, so 0 is written first and patched
            // afterwards. DeSerializeDB reads this layout back.
            int nPosition1;
            // The patch position is taken from ms before anything is written, so ms must be the
            // stream beneath b, and its offset must fit in an int.
            nPosition1 = (int)(ms.Position);

            int nRows = 0, nCols = 0;
            if (rd != null)
            {
                nCols = rd.FieldCount;
            }

            b.Write((int)nRows);
            b.Write((int)nCols);
            // With no reader or no columns, only the eight header bytes (0, 0) are written and
            // false is returned; DeSerializeDB treats zero columns as an empty table.
            if (rd == null || nCols <= 0)
            {
                return false;
            }
            string strTydName, strFieldName;
            string[] arrTypes;
            TypeCode ttx;
            arrTypes = new string[nCols];
            TypeCode[] tTypeCodes = new TypeCode[nCols];

            //retrieve field infomation;
            int i;
            for (i = 0; i < nCols; i++)
            {
                strFieldName = rd.GetName(i);
                strTydName = rd.GetDataTypeName(i);
                // The TypeCode comes from the column's declared field type, which is the type of
                // the values the reader returns, so the unboxing casts below line up with them.
                ttx = Type.GetTypeCode(rd.GetFieldType(i));
                tTypeCodes[i] = ttx;
                //colname;
                //coltype(stringtype);
                //coltype(typecode);
                arrTypes[i] = strTydName;
                b.Write(strFieldName);
                b.Write(strTydName);
                int Txz = (int)ttx;
                b.Write(Txz);
            }

            //retrieve records;
            bool bIsNull = false;
            while (rd.Read())
            {
                for (i = 0; i < nCols; i++)
                {
                    object obj = rd[i];
                    ttx = tTypeCodes[i];
                    bIsNull = false;
                    if (obj == null || obj == DBNull.Value)
                    {
                        bIsNull = true;
                    }

                    if (ttx == TypeCode.String)
                    {
                        if (!bIsNull)
                        {
                            b.Write((string)(obj.ToString()));
                        }
                        else//写0;
                        {
                            b.Write((string)(""));
                        }
                    }
                    else if (ttx == TypeCode.Int32)
                    {
                        if (!bIsNull)
                        {
                            b.Write((int)obj);
                        }
                        else
                        {
                            b.Write((int)0);
                        }
                    }
                    else if (ttx == TypeCode.Int64)
                    {
                        if (!bIsNull)
                        {
                            b.Write((long)obj);
                        }
                        else
                        {
                            b.Write((long)0);
                        }
                    }

                    else if (ttx == TypeCode.Decimal)
                    {
                        if (!bIsNull)
                        {
                            b.Write((decimal)obj);
                        }
                        else//写0;
                        {
                            b.Write((decimal)0);
                        }
                    }
                    else if (ttx == TypeCode.Double)
                    {
                        if (!bIsNull)
                        {
                            b.Write((double)obj);
                        }
                        else//写0;
                        {
                            b.Write((double)0.0);
                        }
                    }
                    else if (ttx == TypeCode.Single)
                    {
                        if (!bIsNull)
                        {
                            b.Write((Single)obj);
                        }
                        else//写0;
                        {
                            b.Write((Single)0.0);
                        }
                    }
                    else if (ttx == TypeCode.UInt64)
                    {
                        if (!bIsNull)
                        {
                            b.Write((UInt64)obj);
                        }
                        else//写0;
                        {
                            b.Write((UInt64)0);
                        }
                    }
                    else if (ttx == TypeCode.UInt32)
                    {
                        if (!bIsNull)
                        {
                            b.Write((UInt32)obj);
                        }
                        else//写0;
                        {
                            b.Write((UInt32)0);
                        }
                    }
                    else if (ttx == TypeCode.UInt16)
                    {
                        if (!bIsNull)
                        {
                            b.Write((UInt16)obj);
                        }
                        else//写0;
                        {
                            b.Write((UInt16)0);
                        }
                    }
                    else if (ttx == TypeCode.Boolean)
                    {
                        if (!bIsNull)
                        {
                            b.Write((bool)obj);
                        }
                        else//写0;
                        {
                            b.Write((bool)false);
                        }
                    }
                    else if (ttx == TypeCode.Char)
                    {
                        if (!bIsNull)
                        {
                            b.Write((char)obj);
                        }
                        else//写0;
                        {
                            b.Write((char)0);
                        }
                    }
                    else if (ttx == TypeCode.Byte)
                    {
                        if (!bIsNull)
                        {
                            b.Write((byte)obj);
                        }
                        else
                        {
                            b.Write((byte)0);
                        }
                    }

                    else if (ttx == TypeCode.Int16)
                    {
                        if (!bIsNull)
                        {
                            b.Write((Int16)obj);
                        }
                        else//写0;
                        {
                            b.Write((Int16)0);
                        }
                    }
                    else if (ttx == TypeCode.SByte)
                    {
                        if (!bIsNull)
                        {
                            b.Write((SByte)obj);
                        }
                        else//写0;
                        {
                            b.Write((SByte)0);
                        }
                    }
                    else if (ttx == TypeCode.DateTime)
                    {
                        if (!bIsNull)
                        {
                            // Dates keep only the day, in a fixed yyyy-MM-dd pattern, and
                            // DeSerializeDB's default branch reads them back as strings.
                            b.Write(((DateTime)obj).ToString("yyyy-MM-dd"));
                        }
                        else//写空字串;
                        {
                            b.Write((string)(""));
                        }
                    }
                    else//全部使用缺省的string类型
                    {
                        if (!bIsNull)
                        {
                            b.Write((string)obj.ToString());
                        }
                        else//写空字串;
                        {
                            b.Write((string)(""));
                        }
                    }
                }
                nRows++;
            }

            // Seeks back to the placeholder, overwrites it with the real row count, then returns
            // to the end so later writes append. Example: 3 rows make the first four bytes hold 3
            // instead of 0.
            b.Seek(nPosition1, SeekOrigin.Begin);
            b.Write((int)nRows);
            b.Seek(0, SeekOrigin.End);
            return true;
        }

        //反序列化 dataset;
        public static bool DeSerializeDB(ref BinaryReader b,
            ref ArrayList objArrArr, ref long nColCount, ref long nRowCount
            , ref string[] ArrTypes, ref string[] ArrTitles)
        {
            try
            {
                // Reads the SerializeDB layout into objArrArr as one object[] per row, with column
                // names in ArrTitles and provider type names in ArrTypes; each column's TypeCode
                // decides how its values are read. Zero columns give an empty list and false. Any
                // read error, such as a truncated stream, is shown with MyMessages.Show and
                // returns false, leaving the rows read so far in objArrArr.
                nColCount = 0;
                nRowCount = 0;

                nRowCount = b.ReadInt32();
                nColCount = b.ReadInt32();
                if (nColCount <= 0)
                {
                    objArrArr = new ArrayList();
                    return false;
                }

                // The stored row count sizes the list and bounds the loop, so the stream must hold
                // exactly that many rows after the column block.
                objArrArr = new ArrayList((int)nRowCount);

                string strTydName, strFieldName;
                ArrTypes = new string[nColCount];
                ArrTitles = new string[nColCount];

                TypeCode[] tTypeCodes = new TypeCode[nColCount];
                int i, txb;

                //retrieve field infomation;
                for (i = 0; i < nColCount; i++)
                {
                    strFieldName = b.ReadString();
                    strTydName = b.ReadString();
                    ArrTitles[i] = strFieldName;
                    ArrTypes[i] = strTydName;
                    txb = b.ReadInt32();
                    // The int is cast straight to TypeCode; codes that no branch below handles
                    // fall to the string case, which matches SerializeDB's default.
                    TypeCode ttx = (TypeCode)txb;
                    tTypeCodes[i] = ttx;
                }

                //retrieve records;
                int nRows1;
                nRows1 = 0;
                for (nRows1 = 0; nRows1 < nRowCount; nRows1++)
                {
                    object[] objArr1 = new object[nColCount];
                    for (i = 0; i < nColCount; i++)
                    {
                        TypeCode ttx = tTypeCodes[i];
                        if (ttx == TypeCode.String)
                        {
                            objArr1[i] = b.ReadString();
                        }
                        else if (ttx == TypeCode.Int32)
                        {
                            objArr1[i] = b.ReadInt32();
                        }
                        else if (ttx == TypeCode.Int64)
                        {
                            objArr1[i] = b.ReadInt64();
                        }

                        else if (ttx == TypeCode.Decimal)
                        {
                            objArr1[i] = b.ReadDecimal();
                        }
                        else if (ttx == TypeCode.Double)
                        {
                            objArr1[i] = b.ReadDouble();
                        }
                        else if (ttx == TypeCode.Single)
                        {
                            objArr1[i] = b.ReadSingle();
                        }
                        else if (ttx == TypeCode.UInt64)
                        {
                            objArr1[i] = b.ReadUInt64();
                        }
                        else if (ttx == TypeCode.UInt32)
                        {
                            objArr1[i] = b.ReadUInt32();
                        }
                        else if (ttx == TypeCode.UInt16)
                        {
                            objArr1[i] = b.ReadUInt16();
                        }
                        else if (ttx == TypeCode.Boolean)
                        {
                            objArr1[i] = b.ReadBoolean();
                        }
                        else if (ttx == TypeCode.Char)
                        {
                            objArr1[i] = b.ReadChar();
                        }
                        else if (ttx == TypeCode.Byte)
                        {
                            objArr1[i] = b.ReadByte();
                        }
                        else if (ttx == TypeCode.Int16)
                        {
                            objArr1[i] = b.ReadInt16();
                        }
                        else if (ttx == TypeCode.SByte)
                        {
                            objArr1[i] = b.ReadSByte();
                        }
                        else//全部使用缺省的string类型
                        {
                            objArr1[i] = b.ReadString();
                        }
                    }
                    objArrArr.Add(objArr1);
                }
                return true;
            }
            catch (Exception ex)
            {
                MyMessages.Show(ex.Message);
            }
            return false;
        }

        public static bool SynchronizeDBTable(ref OleDbConnection pDB,
            string strTableName,
            string strAddSql,
            string strUpdateSql,
            string strTestAddUpdate,
            string strReturnOnAdd,
            string strReturnOnUpdate,
            ref ArrayList objArrArr,
            ref ArrayList objArrReturn,
            bool bAddOnly,
            ref int nNumRowsAffected
            )
        {
            // Upserts the rows in objArrArr, each an object[] of parameter values, inside one
            // ReadCommitted transaction on pDB. For each row, strTestAddUpdate goes through
            // CUtilAccessDB.SetCommandWithValues and ExecuteScalar. A null result (no row) means
            // insert with strAddSql; anything else, DBNull included, means update with
            // strUpdateSql. The optional return query after each write supplies that row's entry
            // in objArrReturn, or null, so objArrReturn lines up with objArrArr by index.
            nNumRowsAffected = 0;

            int nLength = objArrArr.Count;
            objArrReturn = new ArrayList(nLength);

            // Empty input returns true before the connection is even checked, with an empty
            // objArrReturn and 0 rows affected.
            if (nLength == 0)
            {
                return true;
            }

            if (pDB == null)
            {
                MyMessages.Show("Database is Closed.");
                return false;
            }

            OleDbCommand myDataCommand = pDB.CreateCommand();
            OleDbTransaction tr = pDB.BeginTransaction(IsolationLevel.ReadCommitted);
            myDataCommand.Connection = pDB;
            myDataCommand.Transaction = tr;

            int i;
            object obj1 = null;
            object obj2 = null;

            try
            {
                if (bAddOnly == false)
                {
                    // When not add-only, an empty table switches to add-only so no per-row
                    // existence test runs. The table name is inserted into the SQL text, and the
                    // count is unboxed as int, so the provider must return an Int32 for it.
                    myDataCommand.CommandText = string.Format("Select count(*) from {0}; ", strTableName);
                    obj2 = myDataCommand.ExecuteScalar();
                    if ((int)obj2 == 0)
                    {
                        bAddOnly = true;//表中没有数据,不用查询;;
                    }
                }

                for (i = 0; i < nLength; i++)
                {
                    object[] objParams = (object[])(objArrArr[i]);
                    bool bAdd1 = true;
                    if (bAddOnly == false)
                    {
                        CUtilAccessDB.SetCommandWithValues(myDataCommand, strTestAddUpdate, objParams);

                        obj2 = myDataCommand.ExecuteScalar();
                        if (obj2 != null)
                        {
                            bAdd1 = false;
                        }
                        else
                        {
                            bAdd1 = true;
                        }
                    }

                    obj1 = null;
                    if (bAdd1)
                    {
                        CUtilAccessDB.SetCommandWithValues(myDataCommand, strAddSql, objParams);
                        int n1 = myDataCommand.ExecuteNonQuery();
                        nNumRowsAffected += n1;

                        if (strReturnOnAdd != null && strReturnOnAdd.Length > 0)
                        {
                            CUtilAccessDB.SetCommandWithValues(myDataCommand, strReturnOnAdd, objParams);
                            obj1 = myDataCommand.ExecuteScalar();
                        }
                    }
                    else
                    {
                        CUtilAccessDB.SetCommandWithValues(myDataCommand, strUpdateSql, objParams);
                        int n1 = myDataCommand.ExecuteNonQuery();
                        nNumRowsAffected += n1;

                        if (strReturnOnUpdate != null && strReturnOnUpdate.Length > 0)
                        {
                            CUtilAccessDB.SetCommandWithValues(myDataCommand, strReturnOnUpdate, objParams);
                            obj1 = myDataCommand.ExecuteScalar();
                        }
                    }
                    objArrReturn.Add(obj1);
                }
                // Reached only after every row succeeded, so the whole batch is committed
                // together; any exception rolls back all rows.
                tr.Commit();
                return true;
            }
            catch (Exception ex)
            {
                try
                {
                    // An OleDbException from Rollback is ignored so the original message is still
                    // shown.
                    tr.Rollback();
                }
                catch (OleDbException ex_ro1)
                {
                }
                MyMessages.Show(ex.Message);
                return false;
            }
        }

        public static bool SyncTable_Deserialize(
            ref OleDbConnection pDB,
            ref BinaryReader br,
            ref BinaryWriter bw,
            ref int nNumRowsAffected
            )
        {
            // The request is read in this order: six strings (table name, insert SQL, update SQL,
            // existence test, return-on-insert query, return-on-update query), then a table in the
            // layout CUtilAccessDB.DeSerializeDB reads, whose rows become the parameter sets. The
            // reply written to bw is an int count followed by one string per row: the return
            // query's value as text, or an empty string when there was none.
            string strTableName = br.ReadString();
            string strAddSql = br.ReadString();
            string strUpdateSql = br.ReadString();
            string strTestAddUpdate = br.ReadString();
            string strReturnOnAdd = br.ReadString();
            string strReturnOnUpdate = br.ReadString();
            ArrayList objArrArr = null;
            long nColCount = 0;//not used;
            long nRowCount = 0;//not used;
            string[] ArrTypes = null;
            string[] ArrTitles = null;

            // A table with zero columns, or a read error, ends here with false and nothing written
            // to bw.
            if (CUtilAccessDB.DeSerializeDB(
                ref br,
                ref objArrArr,
                ref nColCount,
                ref nRowCount,
                ref ArrTypes,
                ref ArrTitles) == false)
            {
                return false;
            }

            ArrayList objArrReturn = null;
            // bAddOnly is false, so each row gets an existence test unless the table is empty. On
            // failure no reply is written to bw.
            if (CUtilAccessDB.SynchronizeDBTable(
                ref pDB,
                strTableName,
                strAddSql,
                strUpdateSql,
                strTestAddUpdate,
                strReturnOnAdd,
                strReturnOnUpdate,
                ref objArrArr,
                ref objArrReturn,
                false,
                ref nNumRowsAffected) == false)
            {
                return false;
            }

            //返回结果序列化;
            int nLength1 = objArrReturn.Count;
            bw.Write(nLength1);
            int i;
            string strX1 = "";
            string strX2 = "";
            for (i = 0; i < nLength1; i++)
            {
                if (objArrReturn[i] == null)
                {
                    bw.Write(strX1);
                }
                else
                {
                    strX2 = objArrReturn[i].ToString();
                    bw.Write(strX2);
                }
            }
            return true;
        }

        //此下代码需要考虑编码是否公式化,代码是否容易优化...
        public static byte Code_byte(int nVal, int nRotation)
        {
            // Maps a value from 0 to 15 to one byte whose range depends on the rotation. Rotation
            // 1 gives 65 to 80; rotation 2 gives 81 to 90 for 0 to 9 and 97 to 102 for 10 to 15;
            // rotation 3 gives 105 to 120; any other rotation gives 32. Example: rotation 2 with
            // 12 gives 99. The ranges do not overlap, so Decode_byte can invert a byte without
            // knowing the rotation.
            if (nRotation == 1)
            {
                return (byte)(65 + nVal);
            }
            else if (nRotation == 2)
            {
                if (nVal < 10)
                {
                    return (byte)(81 + nVal);
                }
                else
                {
                    return (byte)(87 + nVal);
                }
            }
            else if (nRotation == 3)
            {
                return (byte)(105 + nVal);
            }
            else
            {
                return (byte)32;
            }
        }

        public static int Decode_byte(byte b)
        {
            // Inverts Code_byte by range: 65 to 80 give 0 to 15, 81 to 90 give 0 to 9, 97 to 102
            // give 10 to 15, and 105 to 120 give 0 to 15. Any other byte, including the 32 used
            // for unknown rotations, gives -1. Example: 99 lies in 97 to 102 and decodes to 12.
            int nCode = b;
            if (65 <= nCode && nCode <= 80)
            {
                return nCode - 65;
            }
            else if (81 <= nCode && nCode <= 90)
            {
                return nCode - 81;
            }
            else if (97 <= nCode && nCode <= 102)
            {
                return nCode - 87;
            }
            else if (105 <= nCode && nCode <= 120)
            {
                return nCode - 105;
            }
            else
            {
                return -1;
            }
        }

        public static bool Code_TransferBuffer(ref byte[] buffer, ref byte[] bufferReturn)
        {
            // The rotation pattern is cycled with one entry per output byte. k keeps advancing
            // across input bytes, so the same input byte can encode differently depending on its
            // position.
            int[] arrRots = new int[] { 1, 1, 2, 3, 1, 3,
                2, 2, 3, 1, 3, 2, 3,
                1};
            int nRotations = arrRots.Length;
            int k = 0;//用来控制使用的电文;

            int nLen = buffer.Length;

            // The output is exactly twice the input length: each byte becomes its high four bits,
            // then its low four bits, each passed through Code_byte. Example: 167 splits into 10
            // and 7, which rotations 1 and 1 turn into 75 and 72.
            bufferReturn = new byte[nLen * 2];

            int g1, i;
            int nValX, nVal1, nVal2;

            int nPos1 = 0;
            for (i = 0; i < nLen; i++)
            {
                g1 = buffer[i];
                nValX = g1 / 16;
                nVal1 = g1 - nValX * 16;
                nVal2 = nValX;
                bufferReturn[nPos1] = Code_byte(nVal2, arrRots[k]);
                nPos1++;
                k = (k + 1) % nRotations;
                bufferReturn[nPos1] = Code_byte(nVal1, arrRots[k]);
                nPos1++;
                k = (k + 1) % nRotations;
            }
            return true;
        }

        public static bool Decode_TransferBuffer(ref byte[] buffer, ref byte[] bufferReturn)
        {
            // Reads pairs: the first byte of each pair gives the high four bits and the second
            // gives the low four bits, so 75, 72 give 10*16+7 = 167. The length is halved with
            // integer division, so a trailing odd byte is ignored. A -1 from Decode_byte enters
            // the arithmetic: -1*16+5 = -11, which the byte cast turns into 245 in an unchecked
            // context.
            bufferReturn = new byte[buffer.Length / 2];

            int bytValue, i;
            int i1, i2, i1x, i2x;

            int nLen = bufferReturn.Length;
            i1 = 0;
            i2 = 0;
            for (i1 = 0; i1 < nLen; i1++)
            {
                i1x = Decode_byte(buffer[i2]);
                i2++;
                i2x = Decode_byte(buffer[i2]);
                i2++;
                bytValue = i2x + i1x * 16;
                bufferReturn[i1] = (byte)(bytValue);
            }
            return true;
        }

        public static string GetNextInvoiceNo(string strLastInvoiceNum,
            ref string strPrefix, ref string strNumNext)
        {
            // Splits the text into a prefix and its trailing run of digits, adds one to the
            // number, and left-pads the result with zeros to the old digit width. Example:
            // "INV0099" gives prefix "INV" and next number "0100", and returns "INV0100"; "A99"
            // grows to "A100"; an all-digit "123" has an empty prefix and returns "124". Empty
            // input returns "" with both outputs empty.
            string strReturn = "";
            strPrefix = "";
            strNumNext = "";

            int strLen = strLastInvoiceNum.Length;
            if (strLen == 0)
            {
                return strReturn;
            }

            int i = strLen - 1;
            for (i = strLen - 1; i >= 0; i--)
            {
                if (Char.IsNumber(strLastInvoiceNum[i]) == false)
                {
                    break;
                }
            }
            // The loop stops on the last non-digit, or at -1 when every character is a digit.
            // Adding one makes i the start of the digit run, for example 3 for "INV0099".
            i++;
            if (i > 0)
            {
                strPrefix = strLastInvoiceNum.Substring(0, i);
            }
            string strNumValue = strLastInvoiceNum.Substring(i);

            strNumNext = (Util1.ConvertToInt32(strNumValue) + 1).ToString();

            strNumNext.Trim();
            // Padding compares with the length of the original digit text, so leading zeros
            // survive the increment; a result that grew wider is left as it is.
            while (strNumNext.Length < strNumValue.Length)
            {
                strNumNext = "0" + strNumNext;
            }
            strReturn = strPrefix + strNumNext;
            return strReturn;
        }
    }
}
