/*
 * Sends requests from a Windows Forms client to one HTTP endpoint by POST and turns the replies
 * into results. Most methods follow the same path. They build a URL whose query names the call,
 * apply the proxy described by the shared static fields, and write an ASCII check word followed by
 * a key/value body encoded by make_stream. They then accept the reply either because it starts
 * with the same check word or because a parsed dictionary carries "ACCEPTED" and the random code
 * that was sent. A SecondThreadDialog is hidden and then ended on the exit paths of each call that
 * creates one. Failures mostly appear in a message box owned by MyValues.m_formParent when that is
 * set, while the _basic senders return the text in strErrorMsg instead.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Net;


namespace MyUtilSpace
{
    /// <summary>
    /// All members are static, so the proxy fields are shared by every request; a change to them
    /// takes effect on the next call.
    /// </summary>
    public class UtilWeb
    {

        /// <summary>
        /// Joined with m_strKeyProgram by DoCommandsGeneral_Web, and used by SendWebCommands_basic
        /// whenever its caller passes a null or empty base.
        /// </summary>
        private const string m_strBaseUrl 		= "http://www.service-host.example/icasp/";
		private const string m_strKeyProgram    = "pa10.aspx";

        /// <summary>
        /// Sent as the first dictionary entry of each encoded request, keyed by the title and
        /// holding the version as the text "6".
        /// </summary>
        public const string INTERNETCONNECT_VERSIONTITLE = "VI";
        public const int INTERNETCONNECT_VERSION = 6;

		/// <summary>
		/// Read at the start of every request; when false, the request keeps its default proxy.
		/// Address and port are joined as "address:port", e.g. "proxyhost" and 8080 give
		/// "proxyhost:8080", and credentials are attached only when the username is non-empty.
		/// </summary>
		public static bool m_bUseProxy = false;
		public static string m_strProxyAddress = "";
		public static int    m_nProxyPort      = 80;
		public static string m_strProxyUsername = "";
		public static string m_strProxyPassword = "";


        /// <summary>
        /// Exposes the private constants so callers can pass them to the _basic methods.
        /// </summary>
        public static string GetBaseUrl() { return m_strBaseUrl; }
        public static string GetAspx() { return m_strKeyProgram; }

        
        /// <summary>
        /// Exchanges a byte buffer with the server in a length-prefixed binary format. bCodeSent
        /// decides whether sendBuffer first goes through CUtilAccessDB.Code_TransferBuffer.
        /// bCodeReturn is only written as a flag; the flag in the reply picks between
        /// Decode_TransferBuffer and a raw copy into receiveBuffer. Returns false when the echoed
        /// code differs or on any exception, and only an exception produces a message box.
        /// </summary>
        public static bool SyncTable(ref byte[] sendBuffer, bool bCodeSent, ref byte[] receiveBuffer, bool bCodeReturn)
        {
			SecondThreadDialog objDlg = new SecondThreadDialog();            


			try 
			{
                // Process-wide setting that stops the client from sending an Expect: 100-continue
                // header and waiting for an interim reply before posting the body.
                System.Net.ServicePointManager.Expect100Continue = false;

                string strCheck  = "SyncTable";
				// The query carries the call name; unlike the dictionary-based methods, no check
				// word is written into this body.
				string strUrl = "http://www.service-host.example/icasp/pa10.aspx?"
					                + strCheck;


				Uri uriObj = new Uri ( strUrl );


				// Cast to HttpWebRequest because AllowWriteStreamBuffering exists only on that
				// type.
				HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(uriObj);
				WebProxy myProxy = null;
				if (m_bUseProxy)
				{
					// The true argument bypasses the proxy for local addresses.
					myProxy = new WebProxy(String.Format("{0}:{1}",m_strProxyAddress,m_nProxyPort), true );
					if (m_strProxyUsername.Length > 0)
					{
						myProxy.Credentials = new NetworkCredential(m_strProxyUsername,m_strProxyPassword);
					}
					httpReq.Proxy = myProxy;
				}

                // No ContentLength is set, so buffering lets the framework collect the whole body
                // written below and send it with its length.
                httpReq.AllowWriteStreamBuffering = true;

				httpReq.Method = "POST";
				httpReq.ContentType = "application/x-www-form-urlencoded";


				//Send Request
				Stream  strmRequest = httpReq.GetRequestStream();
				// Unicode only affects strings: each is written as a 7-bit encoded byte count
				// followed by UTF-16 bytes, so "42" costs 1 + 4 bytes. Ints take 4 bytes
				// little-endian and bools 1 byte. The server must read the same order: code,
				// version 1, data type 0, two flags, length, then the bytes.
				BinaryWriter binWrite = new BinaryWriter(strmRequest, System.Text.Encoding.Unicode);

				Random rnd = new Random();
				// Next(9999) yields 0 to 9998, so the code has one to four digits (42 becomes
				// "42"). The reply must start with the same string.
				string sCode = rnd.Next(9999).ToString();
                binWrite.Write(sCode);	// Code
                int nVersionNumber1 = 1;
                binWrite.Write(nVersionNumber1);
                int nDataType = 0;
                binWrite.Write(nDataType );
                binWrite.Write(bCodeSent);
                binWrite.Write(bCodeReturn);
                // The length written is that of the buffer actually sent, so with encoding it is
                // destbuff's length, not sendBuffer's.
                if (bCodeSent)
                {
                    byte[] destbuff = null;
                    CUtilAccessDB.Code_TransferBuffer(ref sendBuffer, ref destbuff);
                    int len = destbuff.Length;
                    binWrite.Write(len);
                    binWrite.Write(destbuff);
                }
                else
                {

                    int len = sendBuffer.Length;
                    binWrite.Write(len);
                    binWrite.Write(sendBuffer);
                }

				// Closing the writer also closes the request stream, which completes the body
				// before GetResponse is called.
				binWrite.Close();
			    
	

				//Receive Response
				WebResponse  webRes =  httpReq.GetResponse();
				Stream  strmResponse = webRes.GetResponseStream();
                BinaryReader binRead = new BinaryReader(strmResponse, System.Text.Encoding.Unicode);
                // A different code means the reply does not match this request; false is returned
                // without a message and receiveBuffer is left untouched.
                string sResponse = binRead.ReadString();
				if ( sResponse != sCode )
				{
					binRead.Close();
					objDlg.HideConnectDlg();
					return false;
                }
                // Version and data type are read only to move past them; the server's flag, not
                // bCodeReturn, decides how the payload is handled.
                Int32 nVersionNumber = binRead.ReadInt32();
                Int32 nDataType2 = binRead.ReadInt32();
                bool bCodeReturn2 = binRead.ReadBoolean();
                if (bCodeReturn2)
                {
                    int len = binRead.ReadInt32();
                    byte[] fetchedBuff = binRead.ReadBytes(len);
                    CUtilAccessDB.Decode_TransferBuffer(ref fetchedBuff, ref receiveBuffer);
                }
                else
                {
                    int len = binRead.ReadInt32();
                    // ReadBytes returns fewer bytes than len if the stream ends early, so
                    // receiveBuffer can be shorter than announced.
                    receiveBuffer = binRead.ReadBytes(len);
                }
				binRead.Close();
				// The dialog is hidden here, and the finally block still calls EndConnectDlg after
				// the return.
				objDlg.HideConnectDlg();
				return true;
			    
			    
			}	
			catch (Exception e)
			{
				objDlg.HideConnectDlg();

                // When a parent form is set, it owns the message box so the box stays above that
                // form.
                if (MyValues.m_formParent == null)  
                    System.Windows.Forms.MessageBox.Show ( e.Message );
				else
					System.Windows.Forms.MessageBox.Show ( MyValues.m_formParent, e.Message );
                return false;
			}
			finally
			{
				objDlg.EndConnectDlg();
			}

        }


		/// <summary>
		/// Runs one SQL text against the named database and fills the table outputs through
		/// CUtilAccessDB.DeSerializeDB. The body is the ASCII check word followed by the dictionary
		/// encoded by make_stream. If the reply does not start with the same word, its whole text
		/// is shown as an error. Returns DeSerializeDB's result, or false on an encoding failure, a
		/// mismatched reply or an exception.
		/// </summary>
		public static bool GetDataList ( 
			string strSql, string strDB, string strPassword, 
			ref System.Collections.ArrayList objArrArr,
			ref long nColCount, ref long nRowCount, 
			ref string[] ArrTypes,
			ref string[] ArrTitles )        
		{
						
			SecondThreadDialog objDlg = new SecondThreadDialog();            

			
			try	
			{
                System.Net.ServicePointManager.Expect100Continue = false;
        
				// password is encoded, so decode it
				strPassword = CoderDecoderClass.DecodeString ( CodeType.Type1, strPassword );

                string strCheck = "GetDataList";
				string strUrl = "http://www.service-host.example/icasp/pa10.aspx?"
					   + strCheck;

				Uri uriObj = new Uri ( strUrl );
				System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
				WebProxy myProxy = null;
				if (m_bUseProxy)
				{
					myProxy = new WebProxy(String.Format("{0}:{1}",m_strProxyAddress,m_nProxyPort), true );
					if (m_strProxyUsername.Length > 0)
					{
						myProxy.Credentials = new NetworkCredential(m_strProxyUsername,m_strProxyPassword);
					}
					webReq.Proxy = myProxy;
				}

				webReq.Method = "POST";
				webReq.ContentType = "application/x-www-form-urlencoded";


				// create byte string of StringToStringDictionary
                StringToStringDictionary d = new StringToStringDictionary();
                CoderDecoderClass sed = new CoderDecoderClass(6);


                // The version entry goes first, as in the other dictionary requests.
                d.Add(UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());

				// Keys the server reads: the SQL under "command", the database name under "DB" and
				// the decoded password under "Pass".
				d.Add ("command",	strSql);
				d.Add ("DB",		strDB);
				d.Add ("Pass",		strPassword );
				// create string array of strings in StringToStringDictionary using separators
				Random rnd = new Random();
				string sCode = rnd.Next(9999).ToString();
				// Sent with the request only; this method judges the reply by its leading check
				// word, not by this code.
				d.Add ("code", sCode );
				char[] bytevalues=null;
				int outlength=0;
				// make_stream fills bytevalues and sets outlength to the count of chars to send.
				// On false, the dialog is hidden and false is returned without a message.
				if (!sed.make_stream  ( ref d , ref bytevalues , ref outlength, true, CodeType.Type1, null, null ) )
				{
					objDlg.HideConnectDlg();
					return false;
				}




				// ASCII gives one byte per char and maps any char above 127 to '?', so
				// data1.Length equals outlength.
				byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues,0,outlength);
				byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
				// The length covers the check word plus the encoded data: "GetDataList" is 11
				// bytes, so with outlength 300 ContentLength is 311. It must match exactly what is
				// written next.
				webReq.ContentLength = data1.Length + data2.Length;
				
				//Send Request
				Stream  strmRequest = webReq.GetRequestStream();
				// The check word goes first, and the reply is expected to start with the same
				// word.
				strmRequest.Write (data2, 0, data2.Length);
				strmRequest.Write (data1, 0, data1.Length);
				strmRequest.Close();
				

				//Receive Response
				WebResponse  webRes =  webReq.GetResponse();
				
				Stream  strmResponse = webRes.GetResponseStream();
                // Buffering lets the check word be read one byte at a time without a network read
                // per byte. The same buffered stream then goes to the BinaryReader, so no bytes
                // are skipped.
                Stream strmBuffered = new BufferedStream(strmResponse);
				string sResponse = "";
				bool bCorrectResponse = true;
				for (int i = 0; i < strCheck.Length; ++i)
				{
					int c = strmBuffered.ReadByte();
					if ( c != -1 )
					{
						sResponse += (char) c;
					}
					if ( strCheck[i] != (char) c )
					{
						bCorrectResponse = false;
						break;
					}
				}

				if ( bCorrectResponse )
				{
					// Uses the same UTF-16 string encoding as SyncTable. DeSerializeDB reads the
					// rest of the reply from this reader and fills all the ref outputs.
					BinaryReader binRead = new BinaryReader(strmBuffered, System.Text.Encoding.Unicode);

					bool bDone = CUtilAccessDB.DeSerializeDB( ref binRead, ref objArrArr, ref nColCount, ref nRowCount, ref ArrTypes, ref ArrTitles );
					webRes.Close();
					objDlg.HideConnectDlg();
					return bDone;
				}
				else
				{
					// Drains the rest of the body, casting each byte straight to a char, so the
					// user sees the server's whole text.
					while (true)
					{
						int c = strmBuffered.ReadByte();
						if ( c == -1 )
						{
							break;
						}
						sResponse += (char) c;
					}
					webRes.Close();
					objDlg.HideConnectDlg();

                    if (MyValues.m_formParent == null)
                        System.Windows.Forms.MessageBox.Show ( sResponse );
					else
						System.Windows.Forms.MessageBox.Show ( MyValues.m_formParent, sResponse );
                    return false;
				}
			    
			}	
			catch (Exception e)
			{
				objDlg.HideConnectDlg();

                if (MyValues.m_formParent == null)  
                    System.Windows.Forms.MessageBox.Show ( e.Message );
				else
					System.Windows.Forms.MessageBox.Show ( MyValues.m_formParent, e.Message );
                return false;

			}
			finally
			{
				objDlg.EndConnectDlg();
			}

		}


		/// <summary>
		/// Makes the same request as GetDataList for callers that only need the rows; the counts,
		/// types and titles go into locals and are dropped.
		/// </summary>
		public static bool GetDataList2 ( 
			string strSql, string strDB, string strPassword, 
			ref System.Collections.ArrayList objArrArr )        
		{
			long nColCount = 0;
			long nRowCount = 0;
			string[] ArrTypes = null;
			string[] ArrTitles = null;

			return GetDataList
				( strSql, strDB, strPassword, 
				ref objArrArr,
				ref nColCount, ref nRowCount, 
				ref ArrTypes,
				ref ArrTitles );
		}


		/// <summary>
		/// Posts a message and file name under the check word "LogMessage1" and reports success
		/// once any response arrives. The body is never read. An HTTP error status makes
		/// GetResponse throw a WebException, which ends in the catch with false.
		/// </summary>
		public static bool WriteLogMessage ( string strFileName, string strMessage )
		{
						
			SecondThreadDialog objDlg = new SecondThreadDialog();            

			
			try	
			{
                System.Net.ServicePointManager.Expect100Continue = false;

				string strCheck = "LogMessage1";
				string strUrl = "http://www.service-host.example/icasp/pa10.aspx?"
					   + strCheck;

				Uri uriObj = new Uri ( strUrl );
				System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
				WebProxy myProxy = null;
				if (m_bUseProxy)
				{
					myProxy = new WebProxy(String.Format("{0}:{1}",m_strProxyAddress,m_nProxyPort), true );
					if (m_strProxyUsername.Length > 0)
					{
						myProxy.Credentials = new NetworkCredential(m_strProxyUsername,m_strProxyPassword);
					}
					webReq.Proxy = myProxy;
				}

				webReq.Method = "POST";
				webReq.ContentType = "application/x-www-form-urlencoded";


				// create byte string of StringToStringDictionary
				StringToStringDictionary d = new StringToStringDictionary();
				CoderDecoderClass sed = new CoderDecoderClass(6);


				d.Add (UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());
				d.Add ("Message",		strMessage);
				d.Add ("FileName",		strFileName);
				// create string array of strings in StringToStringDictionary using separators
				Random rnd = new Random();
				string sCode = rnd.Next(9999).ToString();
				d.Add ("code", sCode );
				char[] bytevalues=null;
				int outlength=0;
				if (!sed.make_stream  ( ref d , ref bytevalues , ref outlength, true, CodeType.Type1, null, null ) )
				{
					objDlg.HideConnectDlg();
					return false;
				}




				byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues,0,outlength);
				byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
				webReq.ContentLength = data1.Length + data2.Length;
				
				//Send Request
				Stream  strmRequest = webReq.GetRequestStream();
				strmRequest.Write (data2, 0, data2.Length);
				strmRequest.Write (data1, 0, data1.Length);
				strmRequest.Close();


				//Receive Response
				WebResponse  webRes =  webReq.GetResponse();
				
				// Closing the response releases the connection; nothing else is needed from it.
				webRes.Close();
				objDlg.HideConnectDlg();
				return true;
			    
			}	
			catch (Exception e)
			{
				objDlg.HideConnectDlg();

                if (MyValues.m_formParent == null)  
                    System.Windows.Forms.MessageBox.Show ( e.Message );
				else
					System.Windows.Forms.MessageBox.Show ( MyValues.m_formParent, e.Message );
                return false;
			}
			finally
			{
				objDlg.EndConnectDlg();
			}

		}



        /// <summary>
        /// Passes no values, so DoCommandsVal leaves arrStrValReturn null and only nRowsAffected is
        /// reported.
        /// </summary>
        public static bool DoCommands(string[] arrStrSql, string strDB, string strPassword, ref int nRowsAffected)
        {
            string[] ArrStrValReturn = null;
            return DoCommandsVal(arrStrSql, strDB, strPassword, ref nRowsAffected, null,  ref ArrStrValReturn);
        }

   
			
		/// <summary>
		/// Sends one or more SQL commands plus optional values and checks a dictionary reply filled
		/// by parse_stream. Success needs "status" equal to "ACCEPTED" and "code" equal to the code
		/// sent. nRowsAffected is zeroed first, so a failure reports 0 rows. Parse or status
		/// failures show scopy.m_strLastParseStream, and exceptions show their message.
		/// </summary>
		public static bool DoCommandsVal ( 
			string[] arrStrSql, 
			string strDB, string strPassword, 
			ref int nRowsAffected, 
			string[] arrStrVals, ref string[] arrStrValReturn )      
		{
						
            SecondThreadDialog objDlg = new SecondThreadDialog();            

            nRowsAffected = 0;
			
			try	
			{
                System.Net.ServicePointManager.Expect100Continue = false;

				strPassword = CoderDecoderClass.DecodeString ( CodeType.Type1, strPassword );
                string strCheck = "DoCommands";
				// This URL puts "/?" after the program name, where SyncTable, GetDataList and
				// WriteLogMessage use only "?".
				string strUrl = "http://www.service-host.example/icasp/pa10.aspx/?"
					   + strCheck;

				Uri uriObj = new Uri ( strUrl );
				System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
				WebProxy myProxy = null;
				if (m_bUseProxy)
				{
					myProxy = new WebProxy(String.Format("{0}:{1}",m_strProxyAddress,m_nProxyPort), true );
					if (m_strProxyUsername.Length > 0)
					{
						myProxy.Credentials = new NetworkCredential(m_strProxyUsername,m_strProxyPassword);
					}
					webReq.Proxy = myProxy;
				}


				webReq.Method = "POST";
				webReq.ContentType = "application/x-www-form-urlencoded";


				// create byte string of StringToStringDictionary
                StringToStringDictionary d = new StringToStringDictionary();

                d.Add(UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());
				
				d.Add ("DB", strDB);
				d.Add ("Pass", strPassword );
				// Commands are keyed c1, c2 and so on in array order, e.g. two commands give c1
				// and c2; a null array sends none.
				if ( arrStrSql != null )
				{
					for (int ii=0; ii<arrStrSql.Length; ++ii)
					{
						string strName = String.Format("c{0}",ii+1);
						d.Add (strName,arrStrSql[ii]);
					}
				}
				if ( arrStrVals != null )
				{
					// Values are keyed b1, b2 and so on in the same way, and the reply returns
					// them under the same keys.
					for (int ii=0; ii<arrStrVals.Length; ++ii)
					{
						string strName = String.Format("b{0}",ii+1);
						d.Add (strName,arrStrVals[ii]);
					}
				}
				// create string array of strings in StringToStringDictionary using separators
				Random rnd = new Random();
				string sCode = rnd.Next(9999).ToString();
				d.Add ("code", sCode );
				char[] bytevalues=null;
				int outlength=0;
                CoderDecoderClass sed = new CoderDecoderClass(6);
				if (!sed.make_stream  ( ref d , ref bytevalues , ref outlength, true, CodeType.Type1, null, null ) )
				{
					objDlg.HideConnectDlg();
					return false;
				}



				byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues,0,outlength);
				byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
				webReq.ContentLength = data1.Length + data2.Length;
				
				//Send Request
				Stream  strmRequest = webReq.GetRequestStream();
				strmRequest.Write (data2, 0, data2.Length);
				strmRequest.Write (data1, 0, data1.Length);
				strmRequest.Close();


				//Receive Response
				WebResponse  webRes =  webReq.GetResponse();
				long nContentLen = webRes.ContentLength;
				Stream  strmResponse = webRes.GetResponseStream();
                Stream strmBuffered = new BufferedStream(strmResponse);

				StringToStringDictionary descOut = new StringToStringDictionary();

                CoderDecoderClass scopy = new CoderDecoderClass(6);
				// parse_stream receives the check word and the buffered reply and fills descOut.
				// The code comparison ties the accepted reply to this request's random code.
				if ( scopy.parse_stream(strCheck, strmBuffered, ref descOut ,true, CodeType.Type1, null) )
				{
					if ( descOut.Contains("status") 
						&& descOut.Contains("code")
						&& descOut["status"] == "ACCEPTED"
						&& descOut["code"] == sCode )
					{
						// "modifyrows" is optional; when it is absent, nRowsAffected keeps the 0
						// set at the start.
						if ( descOut.Contains("modifyrows") )
						{
							string s1 = descOut["modifyrows"];
                            Util1.ConvertToInt32(s1, ref nRowsAffected,true);
						}
						// The returned array always has arrStrVals' length, and any b key missing
						// from the reply becomes "" rather than null. For example, sending b1 and
						// b2 and getting only b1 back yields {value, ""}.
						if ( arrStrVals != null )
						{
							arrStrValReturn = new string[arrStrVals.Length];
							for (int ii=0; ii<arrStrVals.Length; ++ii)
							{
								string strName = String.Format("b{0}",ii+1);
								if ( descOut.Contains(strName))
								{
									arrStrValReturn[ii] = descOut[strName];
								}
								else
								{
									arrStrValReturn[ii] = "";
								}
							}
						}
						
						webRes.Close();
						objDlg.HideConnectDlg();
						return true;
					}
				}

				{
					// Reached when parsing fails or when the status or code does not match; the
					// text shown is scopy.m_strLastParseStream.
					webRes.Close();
					objDlg.HideConnectDlg();

                    if (MyValues.m_formParent == null)
                        System.Windows.Forms.MessageBox.Show( scopy.m_strLastParseStream );
					else
						System.Windows.Forms.MessageBox.Show( MyValues.m_formParent, scopy.m_strLastParseStream );
                    return false;
				}

			}	
			catch (Exception e)
			{
				objDlg.HideConnectDlg();

                if (MyValues.m_formParent == null)  
                    System.Windows.Forms.MessageBox.Show ( e.Message );
				else
					System.Windows.Forms.MessageBox.Show ( MyValues.m_formParent, e.Message );
                return false;
			}
			finally
			{
				objDlg.EndConnectDlg();
			}

		}




        /// <summary>
        /// Supplies the check word "SqlCommGeneral" and the class's base URL and program, and
        /// forwards every other argument unchanged to DoCommandsGeneral_Web_basic.
        /// </summary>
        public static bool DoCommandsGeneral_Web ( 
			bool bShowSecondThreadDlg, ref int nErrorCode, ref string strErrorMsg, 
			string[] arrStrSql, int[] arrSqlType,
			ref object[] arrReturnSqlResults,      
		    string strDB, string strPassword, ref long nRowsAffected, 

            string[] arrStrSqlVals, 
			ref System.Collections.ArrayList[] arrArrValReturns,
			ref object[] ArrArrTitles )
        {

            string strBasicCheck = "SqlCommGeneral";
            return UtilWeb.DoCommandsGeneral_Web_basic(bShowSecondThreadDlg, strBasicCheck, m_strBaseUrl, m_strKeyProgram,
                ref nErrorCode, ref strErrorMsg,
                arrStrSql, arrSqlType, ref arrReturnSqlResults,
                strDB, strPassword, ref nRowsAffected,
                arrStrSqlVals, ref arrArrValReturns, ref ArrArrTitles);
        }



        /// <summary>
        /// Runs a batch of typed SQL commands and returns scalar results, result tables with their
        /// titles, and a row count. It shows no message box: reply or exception text goes to
        /// strErrorMsg. The progress dialog exists only when bShowSecondThreadDlg is true, hence
        /// the null checks around each dialog call. After the check word, the reply is read with a
        /// UTF-16 BinaryReader, so its layout must match the server's writer field for field.
        /// </summary>
        public static bool DoCommandsGeneral_Web_basic(
            bool bShowSecondThreadDlg, string strCheck, 
            string strBaseUrl, string strKeyProgram,
            ref int nErrorCode, ref string strErrorMsg,
            string[] arrStrSql, int[] arrSqlType,
            ref object[] arrReturnSqlResults,
            string strDB, string strPassword, ref long nRowsAffected,
            string[] arrStrSqlVals,
            ref System.Collections.ArrayList[] arrArrValReturns,
            ref object[] ArrArrTitles)
        {

            SecondThreadDialog objDlg = null;
            if (bShowSecondThreadDlg)
            {
                objDlg = new SecondThreadDialog();
            }

            // Reset before any work so that every failure path reports 0 rows.
            nRowsAffected = 0;

            try
            {
                System.Net.ServicePointManager.Expect100Continue = false;

                strPassword = CoderDecoderClass.DecodeString(CodeType.Type1, strPassword);
                nErrorCode = 0;
                nRowsAffected = 0;
                // strBaseUrl must end with a slash: a base ending in "/" plus "pa10.aspx" and
                // "SqlCommGeneral" gives "…pa10.aspx/?SqlCommGeneral".
                string strUrl = strBaseUrl + strKeyProgram + "/?"
                       + strCheck;

                Uri uriObj = new Uri(strUrl);
                System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
                WebProxy myProxy = null;
                if (m_bUseProxy)
                {
                    myProxy = new WebProxy(String.Format("{0}:{1}", m_strProxyAddress, m_nProxyPort), true);
                    if (m_strProxyUsername.Length > 0)
                    {
                        myProxy.Credentials = new NetworkCredential(m_strProxyUsername, m_strProxyPassword);
                    }
                    webReq.Proxy = myProxy;
                }


                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded";


                // create byte string of StringToStringDictionary
                StringToStringDictionary d = new StringToStringDictionary();
                d.Add(UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());

                d.Add("DB", strDB);
                d.Add("Pass", strPassword);

                // The app code is sent only when the name is longer than one character, so an
                // empty or one-letter name is left out.
                if (MyAppData.MyConstants.m_strAppCodeName.Length > 1)
                {
                    d.Add("AppCode", MyAppData.MyConstants.m_strAppCodeName);
                }

                // Commands and their types go in pairs S1/T1, S2/T2 and so on, with SLen giving
                // the count. If either array is null or their lengths differ, none are sent and
                // SLen is "0". For example, two commands with types {1, 3} send SLen "2", S1, T1
                // "1", S2 and T2 "3".
                if ( arrStrSql != null && arrSqlType != null && arrStrSql.Length == arrSqlType.Length )
                {
                    d.Add("SLen", arrStrSql.Length.ToString());
                    for (int ii = 0; ii < arrStrSql.Length; ++ii)
                    {
                        string strName = String.Format("S{0}", ii + 1);
                        d.Add(strName, arrStrSql[ii]);
                        strName = String.Format("T{0}", ii + 1);
                        d.Add(strName, arrSqlType[ii].ToString());
                    }
                }
                else
                {
                    d.Add("SLen", "0");
                }
                int nLen = 0;
                // Values follow the same pattern with bLen and b1, b2 and so on; a null array
                // sends bLen "0".
                if ( arrStrSqlVals != null )
                {
                    nLen = arrStrSqlVals.Length;
                    d.Add("bLen", nLen.ToString());
                    for (int ii = 0; ii < nLen; ++ii)
                    {
                        string strName = String.Format("b{0}", ii + 1);
                        d.Add(strName, arrStrSqlVals[ii]);
                    }
                }
                else
                {
                    d.Add("bLen", "0");
                }
                // create string array of strings in StringToStringDictionary using separators
                Random rnd = new Random();
                // The reply here is checked only by its leading check word, not by this code.
                string sCode = rnd.Next(9999).ToString();

                d.Add("code", sCode);
                char[] bytevalues = null;
                int outlength = 0;
                CoderDecoderClass sed = new CoderDecoderClass(6);
                // On failure, strErrorMsg keeps whatever value the caller passed in.
                if (!sed.make_stream(ref d, ref bytevalues, ref outlength, true, CodeType.Type1, null, null))
                {
                    if (objDlg != null)
                    {
                        objDlg.HideConnectDlg();
                    }
                    return false;
                }




                byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues, 0, outlength);
                byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
                webReq.ContentLength = data1.Length + data2.Length;

                //Send Request
                Stream strmRequest = webReq.GetRequestStream();
                strmRequest.Write(data2, 0, data2.Length);
                strmRequest.Write(data1, 0, data1.Length);
                strmRequest.Close();


                //Receive Response
                WebResponse webRes = webReq.GetResponse();
                Stream strmResponse = webRes.GetResponseStream();
                Stream strmBuffered = new BufferedStream(strmResponse);

                string strResponse = "";

                bool bCorrectResponse = true;
                for (int ii = 0; ii < strCheck.Length; ++ii)
                {
                    int cc = strmBuffered.ReadByte();
                    if (cc != -1)
                    {
                        strResponse += (char)cc;
                    }
                    if (strCheck[ii] != (char)cc)
                    {
                        bCorrectResponse = false;
                        break;
                    }
                }

                if (bCorrectResponse)
                {
                    BinaryReader binRead = new BinaryReader(strmBuffered, System.Text.Encoding.Unicode);

                    // Three Int64 counts start the binary part. Only the third, the number of
                    // scalar results, is used; the first two are read to keep the reader in step.
                    long count0 = binRead.ReadInt64();
                    long count1 = binRead.ReadInt64();
                    long count2 = binRead.ReadInt64();

                    // get string results
                    if (count2 > 0)
                    {
                        // Each result is an Int32 System.TypeCode followed by a value that
                        // CUtilAccessDB.Bin_Read reads for that type into the array slot, e.g. 18
                        // is TypeCode.String. When count2 is 0, arrReturnSqlResults keeps whatever
                        // the caller passed.
                        arrReturnSqlResults = new object[count2];
                        for (int ii = 0; ii < count2; ++ii)
                        {
                            int nDataType = binRead.ReadInt32();
                            System.TypeCode typecode = (TypeCode)nDataType;
                            CUtilAccessDB.Bin_Read(ref binRead, ref arrReturnSqlResults[ii], typecode);
                        }
                    }

                    // countX tables follow, each deserialized in turn from the same reader. The
                    // column and row counts and types are reset for each table and then dropped,
                    // while each table's titles go into ArrArrTitles at the same index as its
                    // rows.
                    long countX = binRead.ReadInt64();
                    if (countX > 0)
                    {
                        arrArrValReturns = new System.Collections.ArrayList[countX];
                        ArrArrTitles = new object[countX];

                        long nColCount = 0;
                        long nRowCount = 0;
                        string[] ArrTypes = null;
                        string[] ArrTitles = null;
                        for (int ii = 0; ii < countX; ++ii)
                        {
                            ArrTypes = null;
                            ArrTitles = null;
                            nColCount = 0;
                            nRowCount = 0;
                            bool bDone = CUtilAccessDB.DeSerializeDB(
                                ref binRead, ref arrArrValReturns[ii],
                                ref nColCount, ref nRowCount,
                                ref ArrTypes, ref ArrTitles);
                            ArrArrTitles[ii] = ArrTitles;
                        }
                    }
                    // The trailing row count is read on its own, so a reply that ends right after
                    // the tables makes ReadInt64 throw here. The call still returns true, with
                    // nRowsAffected left at 0.
                    try
                    {
                        nRowsAffected = binRead.ReadInt64();
                    }
                    catch (Exception)
                    {

                    }
                    webRes.Close();
                    if (objDlg != null)
                    {
                        objDlg.HideConnectDlg();
                    }

                    return true;
                }
                else
                {
                    while (true)
                    {
                        int cc = strmBuffered.ReadByte();
                        if (cc == -1)
                        {
                            break;
                        }
                        strResponse += (char)cc;
                    }
                    webRes.Close();
                    if (objDlg != null)
                    {
                        objDlg.HideConnectDlg();
                    }
                    // On a mismatched prefix, the full reply text becomes strErrorMsg and nothing
                    // is shown.
                    strErrorMsg = strResponse;
                    return false;
                }

            }
            catch (Exception e34)
            {
                if (objDlg != null)
                {
                    objDlg.HideConnectDlg();
                }

                // Exceptions, including HTTP error statuses raised by GetResponse, end here and
                // return their message through strErrorMsg.
                strErrorMsg = e34.Message;
                return false;
            }
            finally
            {
                if (objDlg != null)
                {
                    objDlg.EndConnectDlg();
                }
            }

        }



        /// <summary>
        /// Posts data the caller has already encoded and returns the reply body as text. strCommand
        /// goes into the query, and strCheck both leads the body and must lead the reply, followed
        /// by the first nDataLen chars of szData as ASCII. On success, strReturnData holds
        /// everything after the check word; otherwise strErrorMsg holds the reply text or the
        /// exception message.
        /// </summary>
        public static bool SendWebCommands_basic(
            string strBaseUrl, string strKeyProgram,
            string strCommand, 
            ref int nErrorCode, ref string strErrorMsg,
            string strCheck, char[] szData, int nDataLen, ref string strReturnData  )
		{
            // A null or empty base falls back to the class's own base URL.
            if (strBaseUrl == null || strBaseUrl.Length == 0)
            {
                strBaseUrl = UtilWeb.m_strBaseUrl;
            }

            // Cleared first, so every failure path returns an empty result.
            strReturnData = "";
			SecondThreadDialog objDlg = new SecondThreadDialog();            


			try 
			{
                nErrorCode = 0;
                System.Net.ServicePointManager.Expect100Continue = false;

                string strUrl = strBaseUrl + strKeyProgram + "/?"
						+ strCommand;


				Uri uriObj = new Uri ( strUrl );


				WebRequest httpReq = WebRequest.Create(uriObj);
				WebProxy myProxy = null;
				if (m_bUseProxy)
				{
					myProxy = new WebProxy(String.Format("{0}:{1}",m_strProxyAddress,m_nProxyPort), true );
					if (m_strProxyUsername.Length > 0)
					{
						myProxy.Credentials = new NetworkCredential(m_strProxyUsername,m_strProxyPassword);
					}
					httpReq.Proxy = myProxy;
				}

				httpReq.Method = "POST";
				httpReq.ContentType = "application/x-www-form-urlencoded";


				// Only the first nDataLen chars are sent, so szData may be longer than the data.
				// An nDataLen beyond its length makes GetBytes throw, which ends in the catch.
				byte[] sendBytes = System.Text.Encoding.ASCII.GetBytes(szData, 0, nDataLen);
                byte[] sendBytes2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
				httpReq.ContentLength = sendBytes.Length + sendBytes2.Length;
				
				//Send Request
				Stream  strmRequest = httpReq.GetRequestStream();
                strmRequest.Write(sendBytes2, 0, sendBytes2.Length);
				strmRequest.Write (sendBytes, 0, sendBytes.Length);
				strmRequest.Close();
				

				//Receive Response
				WebResponse  webRes =  httpReq.GetResponse();
				Stream  strmResponse = webRes.GetResponseStream();
                Stream strmBuffered = new BufferedStream(strmResponse);

                string sResponse = "";
				bool bCorrectResponse = true;
				for (int i = 0; i < strCheck.Length; ++i)
				{
					int c = strmBuffered.ReadByte();
					if ( c != -1 )
					{
						sResponse += (char) c;
					}
					if ( strCheck[i] != (char) c )
					{
						bCorrectResponse = false;
						break;
					}
				}
				if ( bCorrectResponse )
				{
					// Everything after the check word is returned with each byte cast to a char,
					// so a multi-byte UTF-8 sequence appears as separate chars.
					strReturnData = "";
					while (true)
					{
						int c = strmBuffered.ReadByte();
						if ( c == -1 )
						{
							break;
						}
						strReturnData += (char) c;
					}
					webRes.Close();
					objDlg.HideConnectDlg();
					return true;
				}
				else
				{
					while (true)
					{
						int c = strmBuffered.ReadByte();
						if ( c == -1 )
						{
							break;
						}
						sResponse += (char) c;
					}
					webRes.Close();
					objDlg.HideConnectDlg();
					strErrorMsg = sResponse;
					return false;
				}
			    
			}	
			catch (Exception e)
			{
				objDlg.HideConnectDlg();
                strErrorMsg = e.Message;
				return false;
			}
			finally
			{
				objDlg.EndConnectDlg();
			}

		}


        

        /// <summary>
        /// Asks the server to send one email. The fields are encoded with make_stream and posted by
        /// SendWebCommands_basic under the check word "SendEmail1" to "pa.aspx" at the default base
        /// URL. Transport errors or a mismatched reply are shown in a message box; otherwise
        /// success means the reply text begins with "status=MailSent".
        /// </summary>
        public static bool SendEmail_Ralrorix ( string  strFromEmail,string  strFromPassword,
			string  strFromName,	string  strToEmail,	
			string  strUserName,	string  strSubject,	string  strBody,
			bool bBodyIsHtml
			 )
		{
            StringToStringDictionary arrData = new StringToStringDictionary();


            arrData.Add("FromEmail", strFromEmail);
            arrData.Add("FromPassword", strFromPassword);
            arrData.Add("FromName", strFromName);
            arrData.Add("ToEmail", strToEmail);
            arrData.Add("ToName", strUserName);
            arrData.Add("Subject", strSubject);
            arrData.Add("Body", strBody);
            // The HTML flag travels as "1" or "0".
            arrData.Add("HTMLmail", bBodyIsHtml ? "1" : "0"); 
			

            string strCheck = "SendEmail1";
            CoderDecoderClass sCoder = new CoderDecoderClass();
			char[] szData = null;
			int nDataLen = 0;
			// The nDataLen set here decides how many chars of szData SendWebCommands_basic sends.
			sCoder.make_stream ( ref arrData, ref szData, ref nDataLen, true, CodeType.Type1, null, null );
			
            int nErrorNumber = 0;
			string strErrorMsg = "";
			string strReturndata = "";
            // An empty base URL makes SendWebCommands_basic use m_strBaseUrl, and the check word
            // doubles as the query command. Success is judged from strErrorMsg and the returned
            // text, not from the bool result.
            SendWebCommands_basic("", "pa.aspx", strCheck, ref nErrorNumber, ref strErrorMsg, strCheck, szData, nDataLen, ref strReturndata);

            // Any error text, from a mismatched reply or an exception, counts as failure.
            if (strErrorMsg.Length > 0)
            {
                if (MyValues.m_formParent == null)
                    System.Windows.Forms.MessageBox.Show(strErrorMsg);
                else
                    System.Windows.Forms.MessageBox.Show(MyValues.m_formParent, strErrorMsg);
                return false;
            }

            // A reply of zero or one char returns false. Otherwise only a reply starting with
            // "status=MailSent" counts, so "status=Failed" returns false.
            if (strReturndata.Length > 1)
            {
                if ( strReturndata.StartsWith("status=MailSent") )
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }


			return false;
		}


		/// <summary>
		/// Stores one named value for a key ID on the server. The check word is "SetData" plus the
		/// name, e.g. "Color" gives "SetDataColor". The name and value go to make_stream as its
		/// last two arguments rather than as dictionary entries. Success needs a parsed reply with
		/// "status" equal to "ACCEPTED" and the matching code.
		/// </summary>
		public static bool Web_SetData ( 
			string strKeyID,
			string strDataName,
			string strDataValue )
        {
            System.Net.ServicePointManager.Expect100Continue = false;

            string strCheck = "SetData" + strDataName;

            SecondThreadDialog objDlg = new SecondThreadDialog();
            try
            {

                string strUrl = "http://www.service-host.example/icasp/pa10.aspx/?"
                      + strCheck;


                Uri uriObj = new Uri(strUrl);
                System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
                WebProxy myProxy = null;
                if (m_bUseProxy)
                {
                    myProxy = new WebProxy(String.Format("{0}:{1}", m_strProxyAddress, m_nProxyPort), true);
                    if (m_strProxyUsername.Length > 0)
                    {
                        myProxy.Credentials = new NetworkCredential(m_strProxyUsername, m_strProxyPassword);
                    }
                    webReq.Proxy = myProxy;
                }

                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded";


                // create byte string of StringToStringDictionary
                StringToStringDictionary d = new StringToStringDictionary();
                d.Add(UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());
                
                d.Add("ID", strKeyID);
                // create string array of strings in StringToStringDictionary using separators
                Random rnd = new Random();
                string sCode = rnd.Next(9999).ToString();
                d.Add("code", sCode);
                char[] bytevalues = null;
                int outlength = 0;
                CoderDecoderClass sed = new CoderDecoderClass(6);

                // link in the datavalue
                if (!sed.make_stream(ref d, ref bytevalues, ref outlength, true, CodeType.Type1, strDataName, strDataValue))
                {
                    objDlg.HideConnectDlg();
                    return false;
                }




                byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues, 0, outlength);
                byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
                webReq.ContentLength = data1.Length + data2.Length;

                //Send Request
                Stream strmRequest = webReq.GetRequestStream();
                strmRequest.Write(data2, 0, data2.Length);
                strmRequest.Write(data1, 0, data1.Length);
                strmRequest.Close();


                //Receive Response
                WebResponse webRes = webReq.GetResponse();
                long nContentLen = webRes.ContentLength;
                Stream strmResponse = webRes.GetResponseStream();
                Stream strmBuffered = new BufferedStream(strmResponse);

                StringToStringDictionary descOut = new StringToStringDictionary();


                CoderDecoderClass scopy = new CoderDecoderClass(6);

                // Passes null as the last argument because, unlike Web_GetData, no named value is
                // expected back.
                if (scopy.parse_stream(strCheck, strmBuffered, ref descOut, true, CodeType.Type1, null))
                {
                    if (descOut.Contains("status")
                        && descOut.Contains("code")
                        && descOut["status"] == "ACCEPTED"
                        && descOut["code"] == sCode)
                    {
                        webRes.Close();
                        objDlg.HideConnectDlg();
                        return true;
                    }
                }


                {
                    // Reached on a parse failure or a wrong status or code; the parser's text is
                    // shown and false is returned.
                    webRes.Close();
                    objDlg.HideConnectDlg();

                    if (MyValues.m_formParent == null)
                        System.Windows.Forms.MessageBox.Show(scopy.m_strLastParseStream);
                    else
                        System.Windows.Forms.MessageBox.Show(MyValues.m_formParent, scopy.m_strLastParseStream);
                    return false;
                }

            }
            catch (Exception e76)
            {
                objDlg.HideConnectDlg();

                if (MyValues.m_formParent == null)
                    System.Windows.Forms.MessageBox.Show(e76.Message);
                else
                    System.Windows.Forms.MessageBox.Show(MyValues.m_formParent, e76.Message);
                return false;
            }
            finally
            {
                objDlg.EndConnectDlg();
            }
        }

		/// <summary>
		/// Reads one named value for a key ID. strDataValue is cleared first and sent under that
		/// name, and the name is also passed to parse_stream. On an accepted reply with the
		/// matching code, the value under that name is copied back, or stays "" if the reply lacks
		/// it. Failures show the parser text or the exception message and return false.
		/// </summary>
		public static bool Web_GetData ( 
			string strKeyID,
			string strDataName,
			ref string strDataValue )
		{
            System.Net.ServicePointManager.Expect100Continue = false;
			
            strDataValue = "";

            string strCheck = "GetData" + strDataName;

            SecondThreadDialog objDlg = new SecondThreadDialog();
            try
            {

                string strUrl = "http://www.service-host.example/icasp/pa10.aspx/?"
                      + strCheck;


                Uri uriObj = new Uri(strUrl);
                System.Net.WebRequest webReq = System.Net.WebRequest.Create(uriObj);
                WebProxy myProxy = null;
                if (m_bUseProxy)
                {
                    myProxy = new WebProxy(String.Format("{0}:{1}", m_strProxyAddress, m_nProxyPort), true);
                    if (m_strProxyUsername.Length > 0)
                    {
                        myProxy.Credentials = new NetworkCredential(m_strProxyUsername, m_strProxyPassword);
                    }
                    webReq.Proxy = myProxy;
                }

                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded";


                // create byte string of StringToStringDictionary
                StringToStringDictionary d = new StringToStringDictionary();
                d.Add(UtilWeb.INTERNETCONNECT_VERSIONTITLE, UtilWeb.INTERNETCONNECT_VERSION.ToString());
                d.Add("ID", strKeyID);

                // strDataValue was just cleared, so this entry always carries "" and only names
                // the wanted value.
                d.Add(strDataName, strDataValue);
                // create string array of strings in StringToStringDictionary using separators
                Random rnd = new Random();
                string sCode = rnd.Next(9999).ToString();
                d.Add("code", sCode);
                char[] bytevalues = null;
                int outlength = 0;
                CoderDecoderClass sed = new CoderDecoderClass(6);

                if (!sed.make_stream(ref d, ref bytevalues, ref outlength, true, CodeType.Type1, null, null))
                {
                    objDlg.HideConnectDlg();
                    return false;
                }




                byte[] data1 = System.Text.Encoding.ASCII.GetBytes(bytevalues, 0, outlength);
                byte[] data2 = System.Text.Encoding.ASCII.GetBytes(strCheck);
                webReq.ContentLength = data1.Length + data2.Length;

                //Send Request
                Stream strmRequest = webReq.GetRequestStream();
                strmRequest.Write(data2, 0, data2.Length);
                strmRequest.Write(data1, 0, data1.Length);
                strmRequest.Close();


                //Receive Response
                WebResponse webRes = webReq.GetResponse();
                long nContentLen = webRes.ContentLength;
                Stream strmResponse = webRes.GetResponseStream();
                Stream strmBuffered = new BufferedStream(strmResponse);

                StringToStringDictionary descOut = new StringToStringDictionary();


                CoderDecoderClass scopy = new CoderDecoderClass(6);

                // The name is passed to parse_stream so it can pick out the returned value, which
                // is then looked up in descOut under the same key.
                if (scopy.parse_stream(strCheck, strmBuffered, ref descOut, true, CodeType.Type1, strDataName) )
                {
                    if (descOut.Contains("status")
                        && descOut.Contains("code")
                        && descOut["status"] == "ACCEPTED"
                        && descOut["code"] == sCode)
                    {
                        if (descOut.Contains(strDataName))
                        {
                            strDataValue = descOut[strDataName];
                        }
                        webRes.Close();
                        objDlg.HideConnectDlg();
                        return true;
                    }
                }

                {
                    webRes.Close();
                    objDlg.HideConnectDlg();

                    if (MyValues.m_formParent == null)
                        System.Windows.Forms.MessageBox.Show(scopy.m_strLastParseStream);
                    else
                        System.Windows.Forms.MessageBox.Show(MyValues.m_formParent, scopy.m_strLastParseStream);
                    return false;
                }

            }
            catch (Exception e79)
            {
                objDlg.HideConnectDlg();

                if (MyValues.m_formParent == null)
                    System.Windows.Forms.MessageBox.Show(e79.Message);
                else
                    System.Windows.Forms.MessageBox.Show(MyValues.m_formParent, e79.Message);
                return false;
            }
            finally
            {
                objDlg.EndConnectDlg();
            }
		}

    }
}
