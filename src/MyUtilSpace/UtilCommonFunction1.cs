/*
 * Provides helpers for ArrayLists whose rows are object[] arrays, plus module and serial
 * utilities. The comparers order such rows or their cells. Merge2Arrays walks two sorted lists in
 * step and hands each matching pair to a MyBaseDoMerge subclass, which copies columns from the
 * second row into the first. ModulesBitArray keeps a static module-name table, filled from
 * ProductTable by LoadModulesNames, which the field encoders and decoders use to name modules. The
 * remaining types collect SQL commands, wrap DictionaryBase with typed keys and values, and
 * compute SSNs over decimals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Data.SqlClient;

namespace MyUtilSpace
{
    /// <summary>
    /// Orders objects by their ToString text using culture-sensitive String.Compare; a null
    /// argument throws NullReferenceException.
    /// </summary>
    internal class CompareAsString : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            int nRet = 0;

            nRet = String.Compare(x.ToString(), y.ToString());

            return nRet;
        }
    }

    /// <summary>
    /// Orders objects numerically through Util1.ConvertToInt64; a null value or one with empty text
    /// counts as 0.
    /// </summary>
    internal class CompareAsNum : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            long nVal1 = 0;
            long nVal2 = 0;

            if ((x != null) && (x.ToString().Length > 0))
                nVal1 = Util1.ConvertToInt64(x);

            if ((y != null) && (y.ToString().Length > 0))
                nVal2 = Util1.ConvertToInt64(y);

            // Reduces the difference to -1, 0 or 1; e.g. 7 against 12 gives -1.
            long nRet = nVal1 - nVal2;

            if (nRet > 0)
                return 1;
            else if (nRet < 0)
                return -1;

            return 0;
        }
    }

    /// <summary>
    /// Both arguments must be object[] rows; column m_nIndex of each is compared as a number, with
    /// null or empty cells counting as 0.
    /// </summary>
    internal class SorterAsNum : System.Collections.IComparer
    {
        public int m_nIndex = 1;

        public SorterAsNum(int nIndex)
        {
            m_nIndex = nIndex;
        }

        public int Compare(object x, object y)
        {
            long nVal1 = 0;
            long nVal2 = 0;

            if ((((object[])x)[m_nIndex] != null) && (((object[])x)[m_nIndex].ToString().Length > 0))
                nVal1 = Util1.ConvertToInt64(((object[])x)[m_nIndex]);

            if ((((object[])y)[m_nIndex] != null) && (((object[])y)[m_nIndex].ToString().Length > 0))
                nVal2 = Util1.ConvertToInt64(((object[])y)[m_nIndex]);

            long nRet = nVal1 - nVal2;

            if (nRet > 0)
                return 1;
            else if (nRet < 0)
                return -1;

            return 0;
        }
    }
    /// <summary>
    /// Merge2Arrays calls this for each matched pair. nRow1 and nRow2 index the current rows and
    /// are passed by ref, and param1 carries the caller's data through.
    /// </summary>
    public abstract class MyBaseDoMerge
    {
        public abstract void Merge (ref System.Collections.ArrayList objArrArr1, ref System.Collections.ArrayList objArrArr2, ref int nRow1, ref int nRow2, ref System.Object param1);
    }
    /// <summary>
    /// Copies columns 1, 2 and 3 of the matched second-list row into columns 13, 15 and 16 of the
    /// first-list row, so first-list rows need at least 17 cells.
    /// </summary>
    public class MyMergeByKeys1 : MyBaseDoMerge
    {
        public override void
        Merge (ref System.Collections.ArrayList objArrArr1,
               ref System.Collections.ArrayList objArrArr2,
               ref int nRow1, ref int nRow2, ref System.Object param1)
        {
            object[] arr1 = (object[])(objArrArr1[nRow1]);
            object[] arr2 = (object[])(objArrArr2[nRow2]);
            arr1[13] = arr2[1];
            arr1[15] = arr2[2];
            arr1[16] = arr2[3];
        }
    }
    /// <summary>
    /// Copies column 1 of the matched row into column 17 of the first-list row, which therefore
    /// needs at least 18 cells.
    /// </summary>
    public class MyMergeByKeys2 : MyBaseDoMerge
    {
        public override void
        Merge (ref System.Collections.ArrayList objArrArr1,
               ref System.Collections.ArrayList objArrArr2,
               ref int nRow1, ref int nRow2, ref System.Object param1)
        {
            object[] arr1 = (object[])(objArrArr1[nRow1]);
            object[] arr2 = (object[])(objArrArr2[nRow2]);
            arr1[17] = arr2[1];
        }
    }
    /// <summary>
    /// Overwrites column 13 only when column 2 of the matched row is non-null with non-empty text,
    /// so blank versions keep the existing value.
    /// </summary>
    public class MyMergeByKeysVersion : MyBaseDoMerge
    {
        public override void
        Merge (ref System.Collections.ArrayList objArrArr1,
               ref System.Collections.ArrayList objArrArr2,
               ref int nRow1, ref int nRow2, ref System.Object param1)
        {
            object[] arr1 = (object[])(objArrArr1[nRow1]);
            object[] arr2 = (object[])(objArrArr2[nRow2]);
            if ((arr2[2] != null) && (arr2[2].ToString().Length > 0))
                arr1[13] = arr2[2];
        }
    }
    /// <summary>
    /// Holds up to 200 module flags and a comma-joined description of the module names passed to
    /// Set.
    /// </summary>
    public class ModulesBitArray
    {
        public string m_strDescription = null;

        public ModulesBitArray()
        {
        }

        public BitArray m_a = new BitArray(200);

        /// <summary>
        /// Appends the module's name whatever bVal is, so setting one index twice lists its name
        /// twice.
        /// </summary>
        public void Set (int nIndex, bool bVal)
        {
            m_a[nIndex] = bVal;
            if (m_strDescription == null)
                m_strDescription = m_ModuleNames[nIndex];
            else
                m_strDescription = m_strDescription + "," + m_ModuleNames[nIndex];
        }

        public bool Get (int nIndex)
        {
            return m_a[nIndex];
        }

        public override string ToString()
        {
            return m_strDescription;
        }

        /// <summary>
        /// Module names indexed by module number, shared by all instances and filled by
        /// LoadModulesNames; unloaded slots stay null.
        /// </summary>
        public static string[] m_ModuleNames = new string[200];


        /// <summary>
        /// Module numbers 1..64 set bits in uMask1, 65..128 in uMask2 and 129..192 in uMask3.
        /// Number 0 is stored as 20, and numbers outside these ranges are ignored. Elements must be
        /// boxed ints, or the cast throws InvalidCastException.
        /// </summary>
        public static string MakeModulesField (ref ArrayList arrGetModules)
        {
            int nModule = 0;
            ulong uMask = 0;
            ulong uMask1 = 0;
            ulong uMask2 = 0;
            ulong uMask3 = 0;

            string strModules = "";

            for (int i=0; i<arrGetModules.Count; ++i)
            {
                nModule = (int)arrGetModules[i];
                if (nModule == 0)
                    nModule = 20;

                if ((nModule >= 1) && (nModule <= 64))
                {
                    uMask = 1;
                    uMask <<= nModule - 1;
                    uMask1 |= uMask;
                }
                else if ((nModule >= 65) && (nModule <= 128))
                {
                    nModule -= 64;
                    uMask = 1;
                    uMask <<= nModule - 1;
                    uMask2 |= uMask;
                }
                else if ((nModule >= 129) && (nModule <= 192))
                {
                    nModule -= 128;
                    uMask = 1;
                    uMask <<= nModule - 1;
                    uMask3 |= uMask;
                }
            }
            
            // Each mask becomes 16 zero-padded hex digits, highest mask first. Reversing all 48
            // characters puts the lowest digit first, so character i covers modules 4i+1..4i+4.
            // Example: modules {1, 5} give uMask1 = 0x11 and a field of "11" followed by 46 zeros;
            // module 0, stored as 20, sets bit 19 and puts '8' at character 4.
            string strModules1 = uMask3.ToString("X").PadLeft(16).Replace(' ', '0');
            strModules1 += uMask2.ToString("X").PadLeft(16).Replace(' ', '0');
            strModules1 += uMask1.ToString("X").PadLeft(16).Replace(' ', '0');

            char[] arrChars = strModules1.ToCharArray();
            Array.Reverse (arrChars);

            strModules = new string(arrChars);

            return strModules;
        }


        /// <summary>
        /// Reads each character as one hex digit covering the next four module numbers; a non-hex
        /// character counts as 0 but still advances by four. Each module found is added to
        /// arrGetModules and named in the returned text, followed by ", ". Value 8 at character 4
        /// (module 20) is inserted first as module 0, undoing MakeModulesField's 0-to-20 mapping;
        /// e.g. "11" yields modules 1 and 5.
        /// </summary>
        public static string MakeModulesListFromField(string strModulesField, ref ArrayList arrGetModules)
        {
            int nModule = 0;
            UInt32 nByte;

            string strModules = "";

            for (int i = 0, iLen = strModulesField.Length; i < iLen; ++i)
            {
                char cDigit = strModulesField[i];

                nByte = 0;
                if ((cDigit >= '0') && (cDigit <= '9'))
                    nByte = (UInt32)(cDigit - '0');
                else if ((cDigit >= 'A') && (cDigit <= 'F'))
                    nByte = (UInt32)(cDigit - 'A' + 0x0A);
                else if ((cDigit >= 'a') && (cDigit <= 'f'))
                    nByte = (UInt32)(cDigit - 'a' + 0x0A);

                if ((nByte & 0x01) == 0x01)
                {
                    arrGetModules.Add(nModule + 1);
                    strModules += Util1.ConvertToString(m_ModuleNames[nModule + 1]) + ", ";
                }

                if ((nByte & 0x02) == 0x02)
                {
                    arrGetModules.Add(nModule + 2);
                    strModules += Util1.ConvertToString(m_ModuleNames[nModule + 2]) + ", ";
                }

                if ((nByte & 0x04) == 0x04)
                {
                    arrGetModules.Add(nModule + 3);
                    strModules += Util1.ConvertToString(m_ModuleNames[nModule + 3]) + ", ";
                }

                if ((nByte & 0x08) == 0x08)
                {
                    if (nModule + 4 == 20)
                    {
                        arrGetModules.Insert(0, 0);       //theApp module
                        strModules = Util1.ConvertToString(m_ModuleNames[0]) + ", " + strModules;
                    }
                    else
                    {
                        arrGetModules.Add(nModule + 4);
                        strModules += Util1.ConvertToString(m_ModuleNames[nModule + 4]) + ", ";
                    }
                }

                nModule += 4;
            }

            return strModules;
        }


        /// <summary>
        /// Converts comma-separated ids into comma-joined names. Ids outside
        /// 0..m_ModuleNames.Length-1 are skipped, and Util1.ConvertToInt32 determines the id of
        /// each part.
        /// </summary>
        public static string MakeModulesListFromField2(string strModulesField)
        {
            int nModuleId = 0;
            int nTotalModules = m_ModuleNames.Length;

            string[] arrModuleIDs;
            int i;
            int nCount;
            string strModules;

            arrModuleIDs = strModulesField.Split(new char[] { ',' });
            nCount = arrModuleIDs.Length;
            strModules = "";
            for (i = 0 ; i < nCount ; i++)
            {
                nModuleId = Util1.ConvertToInt32(arrModuleIDs[i]) ;
                if ((nModuleId >= 0) && (nModuleId < nTotalModules))
                {
                    if (strModules.Length > 0)
                        strModules += ",";

                    strModules += Util1.ConvertToString(m_ModuleNames[nModuleId]);
                }
            }

            return strModules;
        }


        /// <summary>
        /// Runs one query through UtilThisApp.DoCommandsGeneral, then stores each row's ProductName
        /// (column 1) at its ModuleNumber (column 4). Rows with negative numbers are skipped. A
        /// failed command returns false and leaves the table untouched. A null or empty strDbName
        /// sets bNoDbName for the call.
        /// </summary>
        public static bool LoadModulesNames (bool bServerDB, string strDbName, string strDbPassword)
        {
            string[] strCmds = new string[1] {
            " SELECT ProductID, ProductName, ProductVersion, PType, ModuleNumber FROM ProductTable order by ModuleNumber; "
            };
            int nErrorCode = 0;
            string strError = "";
            System.Object[] objArrResults = null;
            long nRowsAffected = 0;
            System.Collections.ArrayList[] objArrReceiveArrays = null;
            System.Object[] objArrTitles = null;

            bool bNoDbName = true;
            if (strDbName != null && strDbName.Length > 0)
                bNoDbName = false;

            if (!UtilThisApp.DoCommandsGeneral(
                false,
                bNoDbName,
                bServerDB,
                strDbName,
                strDbPassword,
                ref nErrorCode,
                ref strError,
                null,
                null,
                ref objArrResults,
                ref nRowsAffected,
                strCmds,
                ref objArrReceiveArrays,
                ref objArrTitles))
                return false;

            ArrayList arrList = objArrReceiveArrays[0];
            Int32 iCnt = arrList.Count;
            bool bFound = false;
            for (int i = 0; i < iCnt; ++i)
            {
                int nModuleId = Util1.ConvertToInt32(((object[])arrList[i])[4]);

                if (bFound == false && nModuleId == 0)
                {
                    string s = ((object[])arrList[i])[2].ToString();
                    String[] arrStr = s.Split('.');
                    if (arrStr.Length >= 2)
                    {
                        String strVersion = arrStr[0] + "." + arrStr[1];
                        bFound = true;
                    }
                }

                if (nModuleId == 160)
                {
                    string s = ((object[])arrList[i])[2].ToString();
                    string[] arrStr = s.Split('.');
                    if (arrStr.Length >= 2)
                    {
                        String strVersion = arrStr[0] + "." + arrStr[1];
                    }
                }

                if (0 <= nModuleId)
                    m_ModuleNames[nModuleId] = ((object[])arrList[i])[1].ToString();
            }

            return true;
        }
    }

    public partial class UtilListFunctions
    {
        /// <summary>
        /// Equal when the ToString texts match exactly; a null argument throws.
        /// </summary>
        public static bool CompareTypes(object obj1, object obj2)
        {
            if (obj1.ToString() == obj2.ToString())
                return true;
            return false;
        }

        /// <summary>
        /// Skips blank instructions and acts only on those starting with MERGE, ignoring case and
        /// spaces. Up to two digits after MERGE give the key column for MergeRows, which defaults
        /// to 0; e.g. "merge 12" becomes "MERGE12" and key 12, and "MERGE123" still uses 12.
        /// </summary>
        public static void DoSpecialInstructions(ref ArrayList objArrArr, ref string[] arrSpecialInstructions)
        {
            if (arrSpecialInstructions == null)
                return;

            CompareAsString compareAsString = new CompareAsString();

            int nInstructions = arrSpecialInstructions.Length;
            for (int nPos = 0; nPos < nInstructions; ++nPos)
            {
                String strInstruction = arrSpecialInstructions[nPos];
                strInstruction = strInstruction.Trim();
                if (strInstruction.Length == 0)
                    continue;

                String strUpper = strInstruction.ToUpper();
                strUpper = strUpper.Replace(" ", "");

                if (strUpper.StartsWith("MERGE"))
                {
                    int nPos1 = 5;
                    int nKeyCompareIndexInArr = 0;
                    if (nPos1 < strUpper.Length && strUpper[nPos1] >= '0' && strUpper[nPos1] <= '9')
                    {
                        nKeyCompareIndexInArr = (int)(strUpper[nPos1] - '0');
                        ++nPos1;

                        if (nPos1 < strUpper.Length && strUpper[nPos1] >= '0' && strUpper[nPos1] <= '9')
                        {
                            nKeyCompareIndexInArr *= 10;
                            nKeyCompareIndexInArr += (int)(strUpper[nPos1] - '0');
                            ++nPos1;
                        }
                    }

                    MergeRows(ref objArrArr, nKeyCompareIndexInArr, compareAsString);
                }
            }
        }

        /// <summary>
        /// Sort-merge join that changes rows of the first list through merge. Both lists must
        /// already be ordered consistently with cmp; the optional sorters do this first. A negative
        /// key index returns without any change.
        /// </summary>
        public static void Merge2Arrays (ref ArrayList objArrArr1, ref ArrayList objArrArr2,
            int nCompareIndex1, int nCompareIndex2, IComparer cmp, IComparer sorter1,
            IComparer sorter2, MyBaseDoMerge merge, ref System.Object param1)
        {
            if (nCompareIndex1 < 0)
                return;
            if (nCompareIndex2 < 0)
                return;
            if (sorter1 != null)
                objArrArr1.Sort(sorter1);
            if (sorter2 != null)
                objArrArr2.Sort(sorter2);

            int nRow1 = 0, nRow2 = 0;
            while (nRow1 < objArrArr1.Count && nRow2 < objArrArr2.Count)
            {
                object[] obj1 = (object[])objArrArr1[nRow1];
                object[] obj2 = (object[])objArrArr2[nRow2];
                int nRet = cmp.Compare(obj1[nCompareIndex1], obj2[nCompareIndex2]);

                // After a match, every following first-list row with the same key is merged
                // against this same second-list row. Later second-list rows with that key are
                // skipped without merging. Example: keys [1,2,2,3] and [2,2,4]; both 2s of the
                // first list merge with the first 2 of the second list, and its second 2 is passed
                // over.
                if (nRet == 0)
                {
                    merge.Merge (ref objArrArr1, ref objArrArr2, ref nRow1, ref nRow2, ref param1);
                    if (nRow1 + 1 < objArrArr1.Count && cmp.Compare(((object[])objArrArr1[nRow1 + 1])[nCompareIndex1], obj2[nCompareIndex2]) == 0)
                    {
                        do
                        {
                            ++nRow1;
                            merge.Merge(ref objArrArr1, ref objArrArr2, ref nRow1, ref nRow2, ref param1);
                        } while (nRow1 + 1 < objArrArr1.Count && cmp.Compare(((object[])objArrArr1[nRow1 + 1])[nCompareIndex1], obj2[nCompareIndex2]) == 0);
                    }

                    if (nRow2 + 1 < objArrArr2.Count && cmp.Compare(obj1[nCompareIndex1], ((object[])objArrArr2[nRow2 + 1])[nCompareIndex2]) == 0)
                    {
                        do
                        {
                            ++nRow2;
                        } while (nRow2 + 1 < objArrArr2.Count && cmp.Compare(obj1[nCompareIndex1], ((object[])objArrArr2[nRow2 + 1])[nCompareIndex2]) == 0);
                    }

                    ++nRow1;
                    ++nRow2;
                }
                else if (nRet > 0)
                    ++nRow2;
                else
                    ++nRow1;
            }
        }
    }

    /// <summary>
    /// Stores each SQL text together with an int type code, in two parallel lists that share an
    /// index.
    /// </summary>
    public class SqlCommandList
    {
        protected System.Collections.ArrayList m_arrStrSql;
        protected System.Collections.ArrayList m_arrIntType;

        public SqlCommandList()
        {
            m_arrStrSql = new System.Collections.ArrayList();
            m_arrIntType = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Returns the new command's position, which is also its index in MakeArrays' output.
        /// </summary>
        public int Add(string strSql, int nType)
        {
            int nRet = m_arrStrSql.Add(strSql);
            m_arrIntType.Add(nType);

            return nRet;
        }

        public int Count
        {
            get
            {
                return m_arrStrSql.Count;
            }
        }

        /// <summary>
        /// Fills new arrays in insertion order and returns the count. With no commands it returns 0
        /// and leaves arrStr and arrInt as passed in.
        /// </summary>
        public int MakeArrays(ref string[] arrStr, ref int[] arrInt)
        {
            int nRet = 0;
            nRet = this.Count;

            if (nRet == 0)
                return nRet;

            arrStr = new string[nRet];
            arrInt = new int[nRet];

            for (int i = 0; i < nRet; ++i)
            {
                arrStr[i] = m_arrStrSql[i].ToString();
                arrInt[i] = (int)m_arrIntType[i];
            }

            return nRet;
        }
    }

    /// <summary>
    /// Upper-cases each key passed to its members, so lookups ignore case. DictionaryBase calls the
    /// On* hooks below, which reject keys that are not exactly String and values that are not
    /// exactly Int32.
    /// </summary>
    public class StringToIntDictionary :
        System.Collections.DictionaryBase
    {
        public int this[string key]
        {
            get
            {
                // A missing key reads as -1 instead of throwing, which cannot be told apart from a
                // stored -1.
                key = key.ToUpper();
                object objVal = Dictionary[key];
                if (objVal == null)
                    return -1;
                try
                {
                    return System.Convert.ToInt32(objVal);
                }
                catch (System.Exception)
                {
                    return -1;
                }
            }
            set
            {
                key = key.ToUpper();
                Dictionary[key] = value;
            }
        }

        public System.Collections.ICollection Keys
        {
            get
            {
                return Dictionary.Keys;
            }
        }

        public System.Collections.ICollection Values
        {
            get
            {
                return Dictionary.Values;
            }
        }

        public void Add(string key, int value)
        {
            key = key.ToUpper();
            Dictionary.Add(key, value);
        }

        public bool Contains(string key)
        {
            key = key.ToUpper();
            return Dictionary.Contains(key);
        }

        public void Remove(string key)
        {
            key = key.ToUpper();
            Dictionary.Remove(key);
        }

        /// <summary>
        /// The type checks are exact: a boxed long value fails, and a null value makes GetType
        /// throw NullReferenceException.
        /// </summary>
        protected override void OnInsert(System.Object key, System.Object value)
        {
            if (key.GetType() != System.Type.GetType("System.String"))
                throw new System.ArgumentException("key must be of type String.", "key");
            if (value.GetType() != System.Type.GetType("System.Int32"))
                throw new System.ArgumentException("value must be of type int32.", "value");
        }

        protected override void OnRemove(System.Object key, System.Object value)
        {
            if (key.GetType() != System.Type.GetType("System.String"))
                throw new System.ArgumentException("key must be of type String.", "key");
        }

        protected override void OnSet(System.Object key, System.Object oldValue, System.Object newValue)
        {
            if (key.GetType() != System.Type.GetType("System.String"))
                throw new System.ArgumentException("key must be of type String.", "key");
            if (newValue.GetType() != System.Type.GetType("System.Int32"))
                throw new System.ArgumentException("newValue must be of type int32.", "newValue");
        }

        protected override void OnValidate(System.Object key, System.Object value)
        {
            if (key.GetType() != System.Type.GetType("System.String"))
                throw new System.ArgumentException("key must be of type String.", "key");
            if (value.GetType() != System.Type.GetType("System.Int32"))
                throw new System.ArgumentException("value must be of type in32.", "value");
        }

    }

    /// <summary>
    /// Keys are case-sensitive, and a missing key reads as null because the inner Hashtable returns
    /// null.
    /// </summary>
    public class StringToStringDictionary :
        System.Collections.DictionaryBase
    {
        public string this[string key]
        {
            get
            {
                return (string)Dictionary[key];
            }
            set
            {
                Dictionary[key] = value;
            }
        }

        public void Add(string key, string value)
        {
            Dictionary.Add(key, value);
        }

        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }

        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }
    }

    /// <summary>
    /// Uses the same SSN bit layout as SoftkeySerialNumber.GenerateNewSSN and IsValidSSN, with
    /// serials and SSNs held as decimals. Convert.ToUInt32 throws OverflowException for a negative
    /// decimal or one above uint.MaxValue.
    /// </summary>
    public class SerialNumberUtils
    {
        public SerialNumberUtils()
        {
        }

        private UInt32 IfElse(UInt32 nValue, UInt32 nTest, UInt32 n1, UInt32 n2)
        {
            return ((nValue & nTest) != 0) ? n1 : n2;
        }

        /// <summary>
        /// Reassembles the 16-bit counter from its SSN positions; e.g. 0x2042 gives 1.
        /// </summary>
        private  int GetCounterFromSSN(decimal nSSN1, decimal nSN1)
        {
            UInt32 nSSN = Convert.ToUInt32(nSSN1);
            UInt32 nCounter = 0;

            nCounter |= IfElse(nSSN, (UInt32)0x0040, (UInt32)0x0001
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x0010, (UInt32)0x0002
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x0080, (UInt32)0x0004
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x0004, (UInt32)0x0008
                ,      (UInt32)0x0000);

            nCounter |= IfElse(nSSN, (UInt32)0x0001, (UInt32)0x0010
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x0400, (UInt32)0x0020
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x0100, (UInt32)0x0040
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x1000, (UInt32)0x0080
                ,      (UInt32)0x0000);

            nCounter |= IfElse(nSSN, (UInt32)0x0800, (UInt32)0x0100
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x4000, (UInt32)0x0200
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x8000, (UInt32)0x0400
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x80000, (UInt32)0x0800
                ,      (UInt32)0x0000);

            nCounter |= IfElse(nSSN, (UInt32)0x40000, (UInt32)0x1000
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x200000, (UInt32)0x2000
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x800000, (UInt32)0x4000
                ,      (UInt32)0x0000);
            nCounter |= IfElse(nSSN, (UInt32)0x400000, (UInt32)0x8000
                ,      (UInt32)0x0000);

            return Convert.ToInt32(nCounter);
        }

        /// <summary>
        /// Passes when the counter is at least 1 and SSN bits 0x2, 0x8 and 0x20 equal serial bits
        /// 0x8, 0x1000 and 0x40.
        /// </summary>
        public bool IsValidSSN (decimal nSSN1, decimal nSN1)
        {
            UInt32 nValue1, nValue2;

            UInt32 nSN = Convert.ToUInt32(nSN1);
            UInt32 nSSN = Convert.ToUInt32(nSSN1);

            int nCounter = GetCounterFromSSN((decimal)nSSN, (decimal)nSN);
            if ((nCounter < 1) || (nCounter > 65535))
                return false;


            nValue1 = IfElse(nSN, (UInt32)0x00000008, (UInt32)0x00000001, (UInt32)0x0000000);
            nValue2 = IfElse(nSSN, (UInt32)0x00000002, (UInt32)0x00000001, (UInt32)0x0000000);
            if (nValue1 != nValue2)
                return false;


            nValue1 = IfElse(nSN, (UInt32)0x00001000, (UInt32)0x00000001, (UInt32)0x00000000);
            nValue2 = IfElse(nSSN, (UInt32)0x00000008, (UInt32)0x00000001, (UInt32)0x00000000);
            if (nValue1 != nValue2)
                return false;


            nValue1 = IfElse(nSN, (UInt32)0x00000040, (UInt32)0x00000001, (UInt32)0x00000000);
            nValue2 = IfElse(nSSN, (UInt32)0x00000020, (UInt32)0x00000001, (UInt32)0x00000000);
            if (nValue1 != nValue2)
                return false;


            return true;
        }


        public decimal GenerateNewSSN (decimal nSN1, int nCounter1)
        {
            // A wide counter is cut to its low 16 bits instead of yielding 0; e.g. 0x10001 encodes
            // as counter 1, while 0x10000 encodes as 0, which IsValidSSN rejects.
            UInt32 nCounter = Convert.ToUInt32(nCounter1 & 0xFFFF);
            UInt32 nSN = Convert.ToUInt32(nSN1);

            UInt32 nSSN = 0x2000;

            nSSN |= IfElse(nSN, (UInt32)0x00000008, (UInt32)0x00000002, (UInt32)0x00000000);
            nSSN |= IfElse(nSN, (UInt32)0x00001000, (UInt32)0x00000008, (UInt32)0x00000000);
            nSSN |= IfElse(nSN, (UInt32)0x00000040, (UInt32)0x00000020, (UInt32)0x00000000);

            nSSN |= IfElse(nCounter, 0x01, (UInt32)0x00000040, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x02, (UInt32)0x00000010, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x04, (UInt32)0x00000080, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x08, (UInt32)0x00000004, (UInt32)0x00000000);

            nSSN |= IfElse(nCounter, 0x10, (UInt32)0x00000001, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x20, (UInt32)0x00000400, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x40, (UInt32)0x00000100, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x80, (UInt32)0x00001000, (UInt32)0x00000000);

            nSSN |= IfElse(nCounter, 0x100, (UInt32)0x00000800, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x200, (UInt32)0x00004000, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x400, (UInt32)0x00008000, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x800, (UInt32)0x00080000, (UInt32)0x00000000);

            nSSN |= IfElse(nCounter, 0x1000, (UInt32)0x00040000, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x2000, (UInt32)0x00200000, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x4000, (UInt32)0x00800000, (UInt32)0x00000000);
            nSSN |= IfElse(nCounter, 0x8000, (UInt32)0x00400000, (UInt32)0x00000000);

            return Convert.ToDecimal(nSSN);
        }
    }
}
