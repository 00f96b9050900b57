using System;
using System.Windows.Forms;

namespace MyUtilSpace
{
	public enum VersionType
	{
		Standard,
		Pro
	}

	/// <summary>
	/// Reads and writes the binary licence file layouts ("E08.00", "E06.00") and the single-line
	/// server licence text file.
	/// </summary>
	public class PSIMLicenseFile
	{
		/// <summary>
		/// Writes one set in the "E08.00" layout: 6-byte tag, NUL, 'L', Int32 set count (always 1),
		/// Int32 serial, Int32 data length, coded bytes, then NUL and 'L'. ReadFile and
		/// ReadLicenseFile depend on this exact byte order.
		/// </summary>
		public static bool WriteFile(string strFilePath, ref StringToStringDictionary strMapWrite, ref int nSN)
		{
			System.IO.FileStream fs = null;
			try
			{
				// A failure to create the file is reported to the user and returns false before
				// any writer exists.
				fs = System.IO.File.Create(strFilePath);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}

			System.IO.BinaryWriter sw = new System.IO.BinaryWriter(fs);
			sw.Write(System.Text.Encoding.ASCII.GetBytes("E08.00"));
			// BinaryWriter writes these chars with its default UTF-8 encoding, so NUL and 'L' take
			// one byte each. The readers take the 7-byte header as tag plus NUL, then read 'L' as
			// a single byte.
			sw.Write((char)0);
			sw.Write('L');
			int ni1 = 1;
			sw.Write(ni1);// set count
			sw.Write(nSN);
			char[] arrUncoded = null;
			int nUncodedLen = 0;
			CoderDecoderClass cod = new CoderDecoderClass();
			// The map is serialised and coded with Type1, the same code type the readers use to
			// decode it.
			if(!cod.make_stream(ref strMapWrite, ref arrUncoded, ref nUncodedLen, true, CodeType.Type1, null, null))
				return false;
			byte[] arrByte = null;
			arrByte = System.Text.Encoding.ASCII.GetBytes(arrUncoded, 0, nUncodedLen);
			int nLenOfData = arrByte.Length;
			// The length is written before the data so a reader can take exactly this many bytes.
			sw.Write(nLenOfData);
			sw.Write(arrByte);
			sw.Write((char)0);
			sw.Write('L');

			sw.Close();
			fs.Close();
			return true;
		}

		/// <summary>
		/// Reads only the first set of an "E08"-style file into strMapRead. Every failure, thrown
		/// exceptions included, gives false. strMapRead is emptied first, so a failed read never
		/// leaves old entries in it.
		/// </summary>
		public static bool ReadFile(string strFilePath, ref StringToStringDictionary strMapRead, ref int nSN)
		{
			try
			{
				nSN = 0;
				if(strMapRead == null)
					strMapRead = new StringToStringDictionary();
				else
					strMapRead.Clear();
				
				System.IO.FileStream fs = System.IO.File.OpenRead(strFilePath);
				System.IO.BinaryReader sr = new System.IO.BinaryReader(fs);

				// check licence file first
				byte[] arrByteCheck = sr.ReadBytes(7);
				if (arrByteCheck.Length < 7)
				{
					return false;
				}
				// Only bytes 0, 1, 2 and 6 are checked. The third byte must be '8' or above, so an
				// "E06.00" file is rejected here; use ReadLicenseFile for that layout.
				if (arrByteCheck[0] != 'E' || arrByteCheck[1] != '0' || arrByteCheck[2] < '8' || arrByteCheck[6] != '\0')
				{
					return false;
				}

				// Skips the 'L' marker, then the set count, which this method ignores.
				byte cR = sr.ReadByte();
				int nl = sr.ReadInt32();
				nSN = sr.ReadInt32();
				int nLength = sr.ReadInt32();
				byte[] arrByte = sr.ReadBytes(nLength);
				// The two bytes after the data are the NUL and 'L' trailer written after each set.
				sr.ReadByte();
				sr.ReadByte();
				sr.Close();
				fs.Close();

				string strResult = System.Text.Encoding.ASCII.GetString(arrByte);
				CoderDecoderClass cod = new CoderDecoderClass();
				char[] arrUncoded = null;
				int nUncodedLen = 0;
				if(!cod.UnCodeStream(CodeType.Type1, strResult.ToCharArray(), nLength, ref arrUncoded, ref nUncodedLen))
					return false;
				// From here on the length is that of the decoded text, not of the coded bytes.
				nLength = nUncodedLen;

				if(!cod.StringToMap(arrUncoded, nLength, ref strMapRead, null))
					return false;
				
				return true;
			}
			catch(Exception ex)
			{
				return false;
			}
			
		}

		// added for java
		public static bool Write_JavaServer_LicenseFile(string strFilePath, string strUncodedText)
		{
			char[] arrUncoded = strUncodedText.ToCharArray();
			char[] arrcoded = null;
			int ncodedLen = 0;
			CoderDecoderClass cod = new CoderDecoderClass();
			
			// A coding failure returns false. An I/O failure is only shown in a message box, and
			// the method still returns true.
			if(!cod.CodeStream(CodeType.V8s, arrUncoded, arrUncoded.Length, ref arrcoded, ref ncodedLen))
				return false;
			try
			{
				System.IO.FileStream fs = System.IO.File.Create(strFilePath);
				System.IO.BinaryWriter sw = new System.IO.BinaryWriter(fs);
				sw.Write(System.Text.Encoding.ASCII.GetBytes("ServerLicense "));
				
				byte[] arrByte = System.Text.Encoding.ASCII.GetBytes(arrcoded, 0, ncodedLen);
				sw.Write(arrByte);
				
				sw.Write((char)'\r');
				sw.Write((char)'\n');

				sw.Close();
				fs.Close();
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
			return true;
		}


		/// <summary>
		/// Builds the semicolon-separated text read back by the "E06.00" branch of ReadLicenseFile.
		/// Example: nSN 255, version 3, subversion 2, group 4, Pro gives
		/// "NEW;FF;30002;;4;REGULAR;".
		/// </summary>
		public static bool WriteSN2Text(int	nSN, int nVersion, int nSubVersion,int nGroup, int nVT, ref string strUncoded)
		{
			int nCtrlValue = 0;
			string[] arrString = new string[20];
			arrString[nCtrlValue++] = "NEW";
			arrString[nCtrlValue++] = nSN.ToString("X");
			// Version goes in the high 16 bits and subversion in the low 16 bits, written as hex:
			// (3 << 16) + 2 = 0x30002.
			arrString[nCtrlValue++] = ((nVersion << 16) + nSubVersion).ToString("X");
			// This empty field is read back as "password" at index 3.
			arrString[nCtrlValue++] = "";
			arrString[nCtrlValue++] = nGroup.ToString();
			// Only Pro maps to REGULAR. Standard and every other value map to TRIAL.
			if(nVT == (int)VersionType.Pro)
				arrString[nCtrlValue] = "REGULAR";
			else if(nVT == (int)VersionType.Standard)
				arrString[nCtrlValue] = "TRIAL";
			else
				arrString[nCtrlValue] = "TRIAL";
			nCtrlValue++;
			strUncoded = "";
			for(int ii = 0; ii < nCtrlValue; ++ii)
			{
				strUncoded += arrString[ii];
				// Every field, the last one included, ends with ';'. Splitting the text on ';'
				// therefore gives one extra empty element at the end.
				strUncoded += ";";
			}
			return true;
		}

		/// <summary>
		/// Same header and trailer layout as WriteFile, but tagged "E06.00" and carrying the plain
		/// field text from WriteSN2Text instead of a coded map. Exceptions from file creation are
		/// not caught here.
		/// </summary>
		public static bool WriteFile_Version6(string strFilePath, int nSN, int nVersion, int nSubVersion,int nGroup, int nVT)
		{
			System.IO.FileStream fs = System.IO.File.Create(strFilePath);
			System.IO.BinaryWriter sw = new System.IO.BinaryWriter(fs);
			sw.Write(System.Text.Encoding.ASCII.GetBytes("E06.00"));
			sw.Write((char)0);
			sw.Write('L');
			int ni1 = 1;
			sw.Write(ni1);// set count
			sw.Write(nSN);
			string strUncoded = "";
			PSIMLicenseFile.WriteSN2Text(nSN, nVersion, nSubVersion, nGroup, nVT, ref strUncoded);

			string strCoded = CoderDecoderClass.CodeString(CodeType.Type1, strUncoded);
			byte[] arrByte = null;
			arrByte = System.Text.Encoding.ASCII.GetBytes(strCoded.ToCharArray(0, strCoded.Length), 0, strCoded.Length);
			int nLenOfData = arrByte.Length;
			sw.Write(nLenOfData);
			sw.Write(arrByte);
			sw.Write((char)0);
			sw.Write('L');

			sw.Close();
			fs.Close();
			return true;
		}


		/// <summary>
		/// Detects the layout from the first 7 bytes and fills at most two maps: set 0 goes to
		/// strMapRead1, set 1 to strMapRead2, and later sets are decoded but discarded. nSN ends as
		/// the serial of the last set read. Any exception gives false.
		/// </summary>
		public static bool ReadLicenseFile(string strFilePath, ref string strVesionText, 
			ref int nSetCount, ref StringToStringDictionary strMapRead1,
			ref StringToStringDictionary strMapRead2, ref int nSN)
		{
			try
			{
				nSN = 0;
				nSetCount = 0;

				System.IO.FileStream fs = System.IO.File.OpenRead(strFilePath);
				System.IO.BinaryReader sr = new System.IO.BinaryReader(fs);

				byte[] arrByte = sr.ReadBytes(7);
				if (arrByte.Length < 7)
					return false;// "E08.00\0L"
				char[] arrVersion = System.Text.Encoding.ASCII.GetChars(arrByte);

				if(arrVersion[0] == 'E' && arrVersion[1]== '0' && arrVersion[2] == '8'
					&& arrVersion[3] == '.' && arrVersion[4] == '0' && arrVersion[5] == '0'
					&& arrVersion[6] == '\0')
				{
					strVesionText = "E08.00";
					string strTemp;
					//version 8
					byte cRet = sr.ReadByte();
					nSetCount = sr.ReadInt32();
					for (int i = 0; i < nSetCount; ++i)
					{
						nSN = sr.ReadInt32();
					
						int nLength = sr.ReadInt32();
						byte[] arrByteB = sr.ReadBytes(nLength);
						sr.ReadByte();
						sr.ReadByte();
					
						string strResult = System.Text.Encoding.ASCII.GetString(arrByteB);
						CoderDecoderClass cod = new CoderDecoderClass();
						char[] arrUncoded = null;
						int nUncodedLen = 0;
						if(!cod.UnCodeStream(CodeType.Type1, strResult.ToCharArray(), nLength, ref arrUncoded, ref nUncodedLen))
							return false;
						nLength = nUncodedLen;

						if(i == 0)
						{
							if(strMapRead1 == null)
								strMapRead1 = new StringToStringDictionary();
							else
								strMapRead1.Clear();
							if(!cod.StringToMap(arrUncoded, nLength, ref strMapRead1, null))
								return false;
							// In set 0 the "LN" value is stored as hex and replaced by its decimal
							// form. A missing "LN" key throws here, and the catch turns that into
							// false.
							strTemp = strMapRead1["LN"];
							strMapRead1.Remove("LN");
							strMapRead1.Add("LN", Util1.StringHexToLong(strTemp).ToString());						
						}
						else if(i == 1)
						{
							if(strMapRead2 == null)
								strMapRead2 = new StringToStringDictionary();
							else
								strMapRead2.Clear();
							if(!cod.StringToMap(arrUncoded, nLength, ref strMapRead2, null))
								return false;
						}
					}
					sr.Close();
					fs.Close();
					return true;
				}
				if (
					arrVersion[0] == 'E' && arrVersion[1]== '0' && arrVersion[2] == '6'
					&& arrVersion[3] == '.' && arrVersion[4] == '0' && arrVersion[5] == '0'
					&& arrVersion[6] == '\0')
				{
					strVesionText = "E06.00";
					//version 6
					byte cR = sr.ReadByte();
					nSetCount = sr.ReadInt32();
					for (int i = 0; i < nSetCount; ++i)
					{
						nSN = sr.ReadInt32();
					
						int nLength = sr.ReadInt32();
						byte[] arrByteB = sr.ReadBytes(nLength);
						sr.ReadByte();
						sr.ReadByte();
					
						string strResult = System.Text.Encoding.ASCII.GetString(arrByteB);
						CoderDecoderClass cod = new CoderDecoderClass();
						char[] arrUncoded = null;
						int nUncodedLen = 0;
						if(!cod.UnCodeStream(CodeType.Type1, strResult.ToCharArray(), nLength, ref arrUncoded, ref nUncodedLen))
							return false;
						nLength = nUncodedLen;
						
						// "E06" sets hold plain ';'-separated fields in WriteSN2Text order rather
						// than a coded map, so fields are mapped by position.
						string strUncoded = new string(arrUncoded,0,nUncodedLen);
						string[] arrString = strUncoded.Split(new char[]{';'});
						StringToStringDictionary obj = null;
						if (i == 0)
						{
							if(strMapRead1 == null)
								strMapRead1 = new StringToStringDictionary();
							else
								strMapRead1.Clear();
							obj = strMapRead1;
						}
						else if(i == 1)
						{
							if(strMapRead2 == null)
								strMapRead2 = new StringToStringDictionary();
							else
								strMapRead2.Clear();
							obj = strMapRead2;
						}
						// Fewer than five fields leaves the map empty but does not fail the read.
						if (obj != null && (arrString.Length >= 5))
						{
							obj.Add("00", arrString[0]);
							obj.Add("LN", Util1.StringHexToLong(arrString[1]).ToString());
							obj.Add("version", arrString[2]);
							obj.Add("password", arrString[3]);
							obj.Add("gp", arrString[4]);
							
							if(arrString[0] == "NEW")
							{
								// Text from WriteSN2Text ends with ';', so its six fields split
								// into seven elements, and index 5 is the version type.
								if(arrString.Length >= 6)
									obj.Add("VersionType", arrString[5]);
							}
							else if(arrString[0] == "ACTIVE" && arrString.Length >= 8)
							{
								obj.Add("HID", Util1.StringHexToLong(arrString[5]).ToString());
								obj.Add("processor", arrString[6]);
								// The module list is stored with 'A' as its separator and is
								// exposed with commas.
								obj.Add("modules", arrString[7].Replace( 'A', ','));
								// The extended "ACTIVE" fields are read only when all of indexes 8
								// to 17 are present.
								if(arrString.Length >= 18)
								{
									obj.Add("PT", Util1.ConvertToInt32(arrString[8]) == (int)VersionType.Pro ?"Pro":"Standard");
									obj.Add("SSN", Util1.StringHexToLong(arrString[9]).ToString());
									obj.Add("Tas", arrString[10]);
									obj.Add("Tlat", arrString[11]);
									obj.Add("Teps", arrString[12]);
									obj.Add("Tetc", arrString[13]);
									obj.Add("Tsls", arrString[14]);
									obj.Add("TstPC", arrString[15]);
									obj.Add("TlPC", arrString[16]);
									obj.Add("VersionType", arrString[17]);
								}
							}
						}
					}
					sr.Close();
					fs.Close();
					return true;
				}
				// java server license
				else if (arrVersion[0] == 'S' && arrVersion[1]== 'e' && arrVersion[2] == 'r' && arrVersion[3] == 'v' && arrVersion[4] == 'e' && arrVersion[5] == 'r' && arrVersion[6] == 'L')
				{
					strVesionText = "ServerLicense";
					arrByte = sr.ReadBytes(7);
					if (arrByte.Length < 7)
						return false;
					string strVersionTemp = new string(System.Text.Encoding.ASCII.GetChars(arrByte), 0, 7); 
					if (strVersionTemp != "icense ")
						return false;
					nSetCount = 1;
					string strData = "";
					int nLength = 0;
					while(true)
					{
						// PeekChar decodes with the reader's UTF-8 default, and ReadByte then
						// takes one byte. The two agree only while the data is single-byte ASCII.
						int nextChar = sr.PeekChar();
						if (nextChar == -1 || nextChar == '\n' || nextChar == '\r')
							break;
						strData += (char)sr.ReadByte();
						nLength++;
					}
					CoderDecoderClass cod = new CoderDecoderClass();
					char[] arrUncoded = null;
					int nUncodedLen = 0;
					if(!cod.UnCodeStream(CodeType.V8s, strData.ToCharArray(), nLength, ref arrUncoded, ref nUncodedLen))
						return false;
					nLength = nUncodedLen;
					if(strMapRead1 == null)
						strMapRead1 = new StringToStringDictionary();
					else
						strMapRead1.Clear();
					if(!cod.StringToMap(arrUncoded, nLength, ref strMapRead1, null))
						return false;
					sr.Close();
					fs.Close();
					return true;
				}
				else
					return false;
			}
			catch(Exception ex)
			{
				return false;
			}
		}
	
	}

}
