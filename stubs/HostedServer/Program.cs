// STAND-IN for the vendor's hosted web server (pa10.aspx, pa.aspx and the licence install
// service ic10.aspx), which can't be had here. Not the vendor's code: written from the
// project's own callers in UtilWeb.cs and LibCLR4.cs.
// It listens on 127.0.0.1 only, and the program reaches it through its own proxy setting
// (UtilWeb.m_bUseProxy, m_strProxyAddress "127.0.0.1", m_nProxyPort), so requests come in
// proxy form. The databases are SQLite files in the data folder, one per database name
// (none given: MAINDB1), made from db/schema.sql; the Access SQL that the
// program sends is run as it is, read the SQLite way (see JetToSqlite).
// The mail service is not rebuilt: a mail is written to the data folder's mail folder.
// The licence install service always refuses.
// Usage: mono HostedServer.exe PORT DATAFOLDER
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;
using MyUtilSpace;

namespace HostedServer
{
    public class Program
    {
        static string m_strDataDir;

        public static void Main(string[] args)
        {
            int nPort = int.Parse(args[0]);
            m_strDataDir = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(m_strDataDir);
            SqliteFunction.RegisterFunction(typeof(LenFunction));
            SqliteFunction.RegisterFunction(typeof(FormatFunction));

            TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
            listener.Start();
            Console.WriteLine("HostedServer stand-in on 127.0.0.1:{0}, data in {1}", nPort, m_strDataDir);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try { Serve(client.GetStream()); }
                    catch (Exception e) { Console.WriteLine("request failed: " + e.Message); }
                }
            }
        }

        // One request a connection: the request line, the headers, the body, then the answer.
        static void Serve(NetworkStream stream)
        {
            string strRequestLine = ReadLine(stream);
            string[] arrParts = strRequestLine.Split(' ');
            int nContentLength = 0;
            string strLine;
            while ((strLine = ReadLine(stream)).Length > 0)
            {
                int nColon = strLine.IndexOf(':');
                string strName = strLine.Substring(0, nColon).Trim().ToLowerInvariant();
                string strValue = strLine.Substring(nColon + 1).Trim();
                if (strName == "content-length")
                    nContentLength = int.Parse(strValue);
            }
            byte[] body = ReadBytes(stream, nContentLength);

            // "http://host/icasp/pa10.aspx/?SqlCommGeneral": the program and the command.
            string strTarget = arrParts[1];
            int nQuery = strTarget.IndexOf('?');
            string strCommand = nQuery < 0 ? "" : strTarget.Substring(nQuery + 1);
            string strPath = (nQuery < 0 ? strTarget : strTarget.Substring(0, nQuery)).TrimEnd('/');
            string strProgram = strPath.Substring(strPath.LastIndexOf('/') + 1).ToLowerInvariant();
            Console.WriteLine("{0} {1}", strProgram, strCommand);

            int nStatus = 200;
            byte[] answer;
            if (strProgram == "ic10.aspx")
            {
                nStatus = 403;
                answer = Encoding.ASCII.GetBytes("Refused: the licence install service is not available here.");
            }
            else
            {
                try { answer = Answer(strProgram, strCommand, body); }
                catch (Exception e) { answer = Encoding.ASCII.GetBytes(e.Message); }
            }

            string strHead = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: application/octet-stream\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                nStatus, nStatus == 200 ? "OK" : "Forbidden", answer.Length);
            byte[] head = Encoding.ASCII.GetBytes(strHead);
            stream.Write(head, 0, head.Length);
            stream.Write(answer, 0, answer.Length);
            stream.Flush();
        }

        static byte[] Answer(string strProgram, string strCommand, byte[] body)
        {
            if (strCommand == "SyncTable")
                return SyncTable(body);

            // The other commands: the command's name, then the coded map.
            string strBody = Encoding.ASCII.GetString(body);
            if (!strBody.StartsWith(strCommand))
                throw new Exception("Unknown request.");
            char[] arrData = strBody.Substring(strCommand.Length).ToCharArray();

            if (strProgram == "pa.aspx" && strCommand == "SendEmail1")
                return SendEmail(arrData);
            if (strCommand == "SqlCommGeneral")
                return SqlCommGeneral(Parse(arrData, null));
            if (strCommand == "GetDataList")
                return GetDataList(Parse(arrData, null));
            if (strCommand == "DoCommands")
                return DoCommands(Parse(arrData, null));
            if (strCommand == "LogMessage1")
                return LogMessage(Parse(arrData, null));
            if (strCommand.StartsWith("SetData"))
                return SetData(strCommand, strCommand.Substring(7), arrData);
            if (strCommand.StartsWith("GetData"))
                return GetData(strCommand, strCommand.Substring(7), Parse(arrData, null));
            throw new Exception("Unknown command: " + strCommand);
        }

        static StringToStringDictionary Parse(char[] arrData, string strLastDataName)
        {
            StringToStringDictionary map = new StringToStringDictionary();
            CoderDecoderClass cod = new CoderDecoderClass(6);
            if (!cod.parse_stream(arrData, arrData.Length, ref map, true, CodeType.Type1, strLastDataName))
                throw new Exception("Bad request data.");
            return map;
        }

        static string Get(StringToStringDictionary map, string strKey)
        {
            return map.Contains(strKey) ? map[strKey] : "";
        }

        // A coded answer map, as UtilWeb reads it with parse_stream.
        static byte[] CodedAnswer(string strCheck, StringToStringDictionary map, string strLastName, string strLastValue)
        {
            char[] arrOut = null;
            int nOutLen = 0;
            CoderDecoderClass cod = new CoderDecoderClass(6);
            cod.make_stream(ref map, ref arrOut, ref nOutLen, true, CodeType.Type1, strLastName, strLastValue);
            return Encoding.ASCII.GetBytes(strCheck + new string(arrOut, 0, nOutLen));
        }

        static SqliteConnection OpenDb(string strDbName)
        {
            if (strDbName == null || strDbName.Length == 0)
                strDbName = "MAINDB1";
            string strFile = Path.Combine(m_strDataDir, Path.GetFileName(strDbName) + ".sqlite");
            bool bNew = !File.Exists(strFile);
            SqliteConnection db = new SqliteConnection("Data Source=" + strFile);
            db.Open();
            if (bNew)
            {
                string strSchema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
                using (SqliteCommand cmd = new SqliteCommand(strSchema, db))
                    cmd.ExecuteNonQuery();
            }
            return db;
        }

        static byte[] SqlCommGeneral(StringToStringDictionary map)
        {
            int nSLen = Util1.ConvertToInt32(Get(map, "SLen"));
            int nBLen = Util1.ConvertToInt32(Get(map, "bLen"));
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode);
            bw.Write((long)nSLen);
            bw.Write((long)nBLen);
            using (SqliteConnection db = OpenDb(Get(map, "DB")))
            using (SqliteTransaction tr = db.BeginTransaction())
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.Transaction = tr;
                long nRowsAffected = 0;
                // S1..Sn: 0 runs a command, 1..999 a scalar query; each is formatted with the
                // results so far.
                object[] arrResults = nSLen > 0 ? new object[nSLen] : new object[] { 0 };
                for (int i = 0; i < nSLen; ++i)
                {
                    string strSql = Get(map, "S" + (i + 1));
                    int nType = Util1.ConvertToInt32(Get(map, "T" + (i + 1)));
                    if (strSql.Length == 0)
                    {
                        arrResults[i] = 0;
                        continue;
                    }
                    cmd.CommandText = JetToSqlite(string.Format(strSql, arrResults));
                    if (nType == 0)
                    {
                        int nRows = cmd.ExecuteNonQuery();
                        arrResults[i] = nRows;
                        nRowsAffected += nRows;
                    }
                    else if (nType < 1000)
                    {
                        object obj = cmd.ExecuteScalar();
                        arrResults[i] = (obj == null || obj == DBNull.Value) ? 0 : obj;
                    }
                    else
                        throw new Exception("SQL type " + nType + " is not served here.");
                }
                bw.Write((long)arrResults.Length);
                for (int i = 0; i < arrResults.Length; ++i)
                {
                    TypeCode t = Type.GetTypeCode(arrResults[i].GetType());
                    bw.Write((int)t);
                    CUtilAccessDB.Bin_Write(ref bw, ref arrResults[i], t);
                }
                // b1..bn: result sets.
                bw.Write((long)nBLen);
                for (int i = 0; i < nBLen; ++i)
                    WriteResultSet(cmd, string.Format(Get(map, "b" + (i + 1)), arrResults), bw);
                bw.Write(nRowsAffected);
                tr.Commit();
            }
            bw.Flush();
            return Concat("SqlCommGeneral", ms.ToArray());
        }

        static byte[] GetDataList(StringToStringDictionary map)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode);
            using (SqliteConnection db = OpenDb(Get(map, "DB")))
            using (SqliteCommand cmd = db.CreateCommand())
                WriteResultSet(cmd, Get(map, "command"), bw);
            bw.Flush();
            return Concat("GetDataList", ms.ToArray());
        }

        static byte[] DoCommands(StringToStringDictionary map)
        {
            StringToStringDictionary answer = new StringToStringDictionary();
            using (SqliteConnection db = OpenDb(Get(map, "DB")))
            using (SqliteTransaction tr = db.BeginTransaction())
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.Transaction = tr;
                int nRows = 0;
                for (int i = 1; map.Contains("c" + i); ++i)
                {
                    cmd.CommandText = JetToSqlite(map["c" + i]);
                    nRows += cmd.ExecuteNonQuery();
                }
                for (int i = 1; map.Contains("b" + i); ++i)
                {
                    cmd.CommandText = JetToSqlite(map["b" + i]);
                    answer.Add("b" + i, Util1.MyDbObjectString(cmd.ExecuteScalar()));
                }
                tr.Commit();
                answer.Add("modifyrows", nRows.ToString());
            }
            answer.Add("status", "ACCEPTED");
            answer.Add("code", Get(map, "code"));
            return CodedAnswer("DoCommands", answer, null, null);
        }

        static byte[] LogMessage(StringToStringDictionary map)
        {
            File.AppendAllText(Path.Combine(m_strDataDir, Path.GetFileName(Get(map, "FileName"))), Get(map, "Message") + Environment.NewLine);
            return Encoding.ASCII.GetBytes("LogMessage1");
        }

        static SqliteConnection OpenWebData()
        {
            SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(m_strDataDir, "WebData.sqlite"));
            db.Open();
            using (SqliteCommand cmd = new SqliteCommand("CREATE TABLE IF NOT EXISTS WebData (ID TEXT, Name TEXT, Value TEXT, PRIMARY KEY (ID, Name));", db))
                cmd.ExecuteNonQuery();
            return db;
        }

        // The value comes as the last, uncoded pair of the map.
        static byte[] SetData(string strCheck, string strName, char[] arrData)
        {
            StringToStringDictionary map = Parse(arrData, strName);
            using (SqliteConnection db = OpenWebData())
            using (SqliteCommand cmd = new SqliteCommand("INSERT OR REPLACE INTO WebData (ID, Name, Value) VALUES (@id, @name, @value);", db))
            {
                cmd.Parameters.AddWithValue("@id", Get(map, "ID"));
                cmd.Parameters.AddWithValue("@name", strName);
                cmd.Parameters.AddWithValue("@value", Get(map, strName));
                cmd.ExecuteNonQuery();
            }
            StringToStringDictionary answer = new StringToStringDictionary();
            answer.Add("status", "ACCEPTED");
            answer.Add("code", Get(map, "code"));
            return CodedAnswer(strCheck, answer, null, null);
        }

        static byte[] GetData(string strCheck, string strName, StringToStringDictionary map)
        {
            object objValue;
            using (SqliteConnection db = OpenWebData())
            using (SqliteCommand cmd = new SqliteCommand("SELECT Value FROM WebData WHERE ID = @id AND Name = @name;", db))
            {
                cmd.Parameters.AddWithValue("@id", Get(map, "ID"));
                cmd.Parameters.AddWithValue("@name", strName);
                objValue = cmd.ExecuteScalar();
            }
            StringToStringDictionary answer = new StringToStringDictionary();
            answer.Add("status", "ACCEPTED");
            answer.Add("code", Get(map, "code"));
            return CodedAnswer(strCheck, answer, strName, Util1.MyDbObjectString(objValue));
        }

        static byte[] SendEmail(char[] arrData)
        {
            StringToStringDictionary map = new StringToStringDictionary();
            CoderDecoderClass cod = new CoderDecoderClass();
            if (!cod.parse_stream(arrData, arrData.Length, ref map, true, CodeType.Type1, null))
                throw new Exception("Bad mail data.");
            string strMailDir = Path.Combine(m_strDataDir, "mail");
            Directory.CreateDirectory(strMailDir);
            string strMail = string.Format("From: {0} <{1}>\r\nTo: {2} <{3}>\r\nSubject: {4}\r\n\r\n{5}\r\n",
                Get(map, "FromName"), Get(map, "FromEmail"), Get(map, "ToName"), Get(map, "ToEmail"), Get(map, "Subject"), Get(map, "Body"));
            File.WriteAllText(Path.Combine(strMailDir, DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Guid.NewGuid().ToString("N") + ".txt"), strMail);
            return Encoding.ASCII.GetBytes("SendEmail1status=MailSent");
        }

        // What CUtilAccessDB.SyncTable_Deserialize and SynchronizeDBTable do, on SQLite.
        static byte[] SyncTable(byte[] body)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(body), Encoding.Unicode);
            string strCode = br.ReadString();
            int nVersion = br.ReadInt32();
            int nDataType = br.ReadInt32();
            bool bCodeSent = br.ReadBoolean();
            bool bCodeReturn = br.ReadBoolean();
            byte[] data = br.ReadBytes(br.ReadInt32());
            if (bCodeSent)
            {
                byte[] decoded = null;
                CUtilAccessDB.Decode_TransferBuffer(ref data, ref decoded);
                data = decoded;
            }

            BinaryReader bReader = new BinaryReader(new MemoryStream(data), Encoding.Unicode);
            string strTableName = bReader.ReadString();
            string strInsertSql = bReader.ReadString();
            string strUpdateSql = bReader.ReadString();
            string strTestSql = bReader.ReadString();
            string strReturnInsertSql = bReader.ReadString();
            string strReturnUpdateSql = bReader.ReadString();
            ArrayList arrRows = null;
            long nColCount = 0, nRowCount = 0;
            string[] arrTypes = null, arrTitles = null;
            if (!CUtilAccessDB.DeSerializeDB(ref bReader, ref arrRows, ref nColCount, ref nRowCount, ref arrTypes, ref arrTitles))
                throw new Exception("Bad table data.");

            List<string> arrReturns = new List<string>();
            using (SqliteConnection db = OpenDb(""))
            using (SqliteTransaction tr = db.BeginTransaction())
            using (SqliteCommand cmd = db.CreateCommand())
            {
                cmd.Transaction = tr;
                cmd.CommandText = JetToSqlite(string.Format("Select count(*) from {0}; ", strTableName));
                bool bAddOnly = Convert.ToInt64(cmd.ExecuteScalar()) == 0;
                foreach (object[] arrRow in arrRows)
                {
                    bool bAdd = bAddOnly;
                    if (!bAddOnly)
                    {
                        CUtilAccessDB.SetCommandWithValues(cmd, strTestSql, arrRow);
                        cmd.CommandText = JetToSqlite(cmd.CommandText);
                        object objTest = cmd.ExecuteScalar();
                        bAdd = objTest == null || objTest == DBNull.Value;
                    }
                    CUtilAccessDB.SetCommandWithValues(cmd, bAdd ? strInsertSql : strUpdateSql, arrRow);
                    cmd.CommandText = JetToSqlite(cmd.CommandText);
                    cmd.ExecuteNonQuery();
                    string strReturnSql = bAdd ? strReturnInsertSql : strReturnUpdateSql;
                    object objReturn = null;
                    if (strReturnSql.Length > 0)
                    {
                        CUtilAccessDB.SetCommandWithValues(cmd, strReturnSql, arrRow);
                        cmd.CommandText = JetToSqlite(cmd.CommandText);
                        objReturn = cmd.ExecuteScalar();
                    }
                    arrReturns.Add(Util1.MyDbObjectString(objReturn));
                }
                tr.Commit();
            }

            MemoryStream msReturn = new MemoryStream();
            BinaryWriter bwReturn = new BinaryWriter(msReturn, Encoding.Unicode);
            bwReturn.Write(arrReturns.Count);
            foreach (string str in arrReturns)
                bwReturn.Write(str);
            bwReturn.Flush();
            byte[] returnData = msReturn.ToArray();
            if (bCodeReturn)
            {
                byte[] coded = null;
                CUtilAccessDB.Code_TransferBuffer(ref returnData, ref coded);
                returnData = coded;
            }

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms, Encoding.Unicode);
            bw.Write(strCode);
            bw.Write(nVersion);
            bw.Write(nDataType);
            bw.Write(bCodeReturn);
            bw.Write(returnData.Length);
            bw.Write(returnData);
            bw.Flush();
            return ms.ToArray();
        }

        // One result set in the layout CUtilAccessDB.DeSerializeDB reads: Int32 rows, Int32
        // columns, per column its name, type name and TypeCode, then the values.
        static void WriteResultSet(SqliteCommand cmd, string strSql, BinaryWriter bw)
        {
            if (strSql.Length == 0)
            {
                bw.Write(0);
                bw.Write(0);
                return;
            }
            cmd.CommandText = JetToSqlite(strSql);
            List<object[]> arrRows = new List<object[]>();
            string[] arrNames, arrTypeNames;
            int nCols;
            using (SqliteDataReader rd = cmd.ExecuteReader())
            {
                nCols = rd.FieldCount;
                arrNames = new string[nCols];
                arrTypeNames = new string[nCols];
                for (int i = 0; i < nCols; ++i)
                {
                    arrNames[i] = rd.GetName(i);
                    arrTypeNames[i] = rd.GetDataTypeName(i);
                }
                while (rd.Read())
                {
                    object[] arrRow = new object[nCols];
                    rd.GetValues(arrRow);
                    arrRows.Add(arrRow);
                }
            }
            bw.Write(arrRows.Count);
            bw.Write(nCols);
            // SQLite types each value: a column takes the type of its first value.
            TypeCode[] arrTypeCodes = new TypeCode[nCols];
            for (int i = 0; i < nCols; ++i)
            {
                arrTypeCodes[i] = TypeCode.String;
                foreach (object[] arrRow in arrRows)
                    if (arrRow[i] != null && arrRow[i] != DBNull.Value)
                    {
                        TypeCode t = Type.GetTypeCode(arrRow[i].GetType());
                        if (t == TypeCode.Int64 || t == TypeCode.Int32 || t == TypeCode.Double)
                            arrTypeCodes[i] = t;
                        break;
                    }
                bw.Write(arrNames[i]);
                bw.Write(string.IsNullOrEmpty(arrTypeNames[i]) ? arrTypeCodes[i].ToString() : arrTypeNames[i]);
                bw.Write((int)arrTypeCodes[i]);
            }
            foreach (object[] arrRow in arrRows)
                for (int i = 0; i < nCols; ++i)
                {
                    object obj = arrRow[i];
                    if (obj != null && obj != DBNull.Value)
                        obj = Convert.ChangeType(obj, arrTypeCodes[i], CultureInfo.InvariantCulture);
                    CUtilAccessDB.Bin_Write(ref bw, ref obj, arrTypeCodes[i]);
                }
        }

        // The program's SQL is Access (Jet) SQL: outside quoted text, [A.B] is read as A.B, a
        // column name after a table name is quoted (INSTALLS.INDEX), and & joins text.
        public static string JetToSqlite(string strSql)
        {
            StringBuilder sb = new StringBuilder();
            int n = strSql.Length;
            for (int i = 0; i < n; ++i)
            {
                char ch = strSql[i];
                if (ch == '\'')
                {
                    int nEnd = strSql.IndexOf('\'', i + 1);
                    while (nEnd >= 0 && nEnd + 1 < n && strSql[nEnd + 1] == '\'')
                        nEnd = strSql.IndexOf('\'', nEnd + 2);
                    if (nEnd < 0)
                        nEnd = n - 1;
                    sb.Append(strSql, i, nEnd - i + 1);
                    i = nEnd;
                }
                else if (ch == '&')
                    sb.Append("||");
                else if (ch == '[')
                {
                    int nEnd = strSql.IndexOf(']', i);
                    string[] arrNames = strSql.Substring(i + 1, nEnd - i - 1).Split('.');
                    for (int k = 0; k < arrNames.Length; ++k)
                        sb.Append(k == 0 ? "" : ".").Append('"').Append(arrNames[k]).Append('"');
                    i = nEnd;
                }
                else if (ch == '.' && i > 0 && IsNameChar(strSql[i - 1]) && !char.IsDigit(strSql[i - 1])
                    && i + 1 < n && (char.IsLetter(strSql[i + 1]) || strSql[i + 1] == '_'))
                {
                    int nEnd = i + 1;
                    while (nEnd < n && IsNameChar(strSql[nEnd]))
                        nEnd++;
                    sb.Append(".\"").Append(strSql, i + 1, nEnd - i - 1).Append('"');
                    i = nEnd - 1;
                }
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }

        static bool IsNameChar(char ch)
        {
            return char.IsLetterOrDigit(ch) || ch == '_';
        }

        static byte[] Concat(string strCheck, byte[] data)
        {
            byte[] check = Encoding.ASCII.GetBytes(strCheck);
            byte[] all = new byte[check.Length + data.Length];
            Array.Copy(check, all, check.Length);
            Array.Copy(data, 0, all, check.Length, data.Length);
            return all;
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) != -1 && c != '\n')
                if (c != '\r')
                    sb.Append((char)c);
            return sb.ToString();
        }

        static byte[] ReadBytes(Stream stream, int nLen)
        {
            byte[] data = new byte[nLen];
            int nRead = 0, n;
            while (nRead < nLen && (n = stream.Read(data, nRead, nLen - nRead)) > 0)
                nRead += n;
            return data;
        }
    }

    // Access's LEN: the length of a text; null stays null.
    [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class LenFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] == DBNull.Value)
                return null;
            return Convert.ToString(args[0], CultureInfo.InvariantCulture).Length;
        }
    }

    // Access's FORMAT for a date number: nn is minutes, and with AM/PM hh counts to 12.
    [SqliteFunction(Name = "FORMAT", Arguments = 2, FuncType = FunctionType.Scalar)]
    public class FormatFunction : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] == null || args[0] == DBNull.Value)
                return null;
            string strFormat = Convert.ToString(args[1]).Replace("nn", "mm").Replace("AM/PM", "tt");
            DateTime dt = DateTime.FromOADate(Convert.ToDouble(args[0], CultureInfo.InvariantCulture));
            return dt.ToString(strFormat, CultureInfo.InvariantCulture);
        }
    }
}
