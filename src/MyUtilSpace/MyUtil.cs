/*
 * Static helpers for a WinForms application. Util1 turns loosely typed values, such as database
 * fields or control text, into numbers, strings and dates, and returns a fixed fallback instead of
 * throwing when a value will not convert. It also checks text boxes, parses and formats hex,
 * numbers and currency, reshapes ArrayList tables, reads and writes text files, checks computer ID
 * and MAC strings, and tidies menu separators. Every helper that reports an error shows a message
 * box owned by MyValues.m_formParent when that is set, and an unowned one otherwise. MyMessages
 * shows messages the same way and keeps the last one.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using Microsoft.Win32;
using LibCLR4;
using System.Resources;

using MyAppData;
using System.Collections.Generic;


namespace MyUtilSpace
{
    public class Util1
    {
        /// <summary>
        /// Returns TRUE if the DB Name(strDbName) is for MySql
        /// </summary>
        /// <param name="strDbName">DB Name</param>
        /// <returns>TRUE if the DB Name(strDbName) is for MySql</returns>
        public static bool IsMySQL(string strDbName)
        {
            // The comparison ignores case, so "maindb1" also matches. Any other name, including
            // null, gives false.
            if (string.Compare(strDbName, "MAINDB1", true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns current module file name (full path)
        /// </summary>
        public static string GetThisModuleFileName()
        {
            // The buffer holds 500 bytes but only 499 are offered, so one byte stays spare.
            byte[] bytesAry    = new byte[ 500 ];
            int    nMaxCount   = 499 ;
            int    nReturn     = Win32.GetModuleFileName(new IntPtr(0), bytesAry, nMaxCount);
            // The count that Win32.GetModuleFileName returns sets the size of the copy. Each byte
            // becomes one char, so the name is read as one byte per character.
            char[] charsAry    = new char[ nReturn ];
            Array.Copy(bytesAry, 0, charsAry, 0, nReturn);
            string strFileName = new String(charsAry);
            return strFileName;
        }

        /// <summary>
        /// Check if control has empty string.
        /// If empty, set focus to the control and return false.
        /// If not empty, return true.
        /// Call this function before use of other Util functions
        /// to check control value is a correct type.
        /// </summary>
        /// <param name="obj">control object</param>
        /// <returns>returns if control text is empty</returns>
        public static bool CheckEmptyControl(Control obj)
        {

            // The trimmed text is written back into the control, so callers later read the trimmed
            // value. Text made only of whitespace counts as empty.
            obj.Text = obj.Text.Trim();
            if (obj.Text.Length == 0)
            {
                obj.Focus();
                // With a parent form set, the warning box is owned by that form. Otherwise it is
                // shown without an owner.
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show("This value can not be Empty.");
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, "This value can not be Empty.");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps 0 to 15 onto the upper-case digits '0' to '9' and 'A' to 'F'. For example, 11 gives
        /// 'A' + 1 = 'B'. Any value outside that range gives '0'.
        /// </summary>
        public static Char GetHexChar(int nValue)
        {
            Char c = '0';

            // int is 0 to 15
            if (nValue >= 0 && nValue <= 9)
            {
                c = (Char)('0' + nValue);
            }
            else if (nValue >= 10 && nValue <= 15)
            {
                c = (Char)('A' + (nValue - 10));
            }
            return c;
        }

        /// <summary>
        /// The inverse of GetHexChar, and it accepts both letter cases. A non-hex character gives
        /// 0, which cannot be told apart from '0'.
        /// </summary>
        public static int GetHexValue(Char ch)
        {
            int n = 0;
            if (ch >= '0' && ch <= '9')
            {
                n = (int)(ch - '0');
            }
            else if (ch >= 'a' && ch <= 'f')
            {
                n = 10 + (int)(ch - 'a');
            }
            else if (ch >= 'A' && ch <= 'F')
            {
                n = 10 + (int)(ch - 'A');
            }
            return n;
        }

        /// <summary>
        /// Reads from the rightmost digit leftwards, and mult grows 1, 16, 256 and so on. For
        /// example, "1F" gives 15*1 + 1*16 = 31. On the first non-hex character it stops and
        /// returns only the value of the digits to its right, so "G12" gives 18. Null and empty
        /// strings give 0.
        /// </summary>
        public static long StringHexToLong(string strHexValue)
        {
            if (strHexValue == null)
            {
                return 0;
            }

            long mult = 1;
            long result = 0;
            int n = strHexValue.Length;
            for (int i = n - 1; i >= 0; i--)
            {
                Char ch = strHexValue[i];
                if (ch >= '0' && ch <= '9')
                {
                    result += (ch - '0') * mult;
                }
                else if (ch >= 'a' && ch <= 'f')
                {
                    result += (ch - 'a' + 10) * mult;
                }
                else if (ch >= 'A' && ch <= 'F')
                {
                    result += (ch - 'A' + 10) * mult;
                }
                else
                {
                    return result;
                }
                mult *= 16;
            }
            return result;
        }

        /// <summary>
        /// Removes every occurrence of any character in anyOf, so "a-b-c" with '-' gives "abc". A
        /// null str throws.
        /// </summary>
        public static string String_Remove(string str, char[] anyOf)
        {
            int pos1 = 0;
            int pos2 = 0;
            while ((pos2 = str.IndexOfAny(anyOf, pos1)) != -1)
            {
                str = str.Remove(pos2, 1);
                // After a removal the next character has shifted into pos2, so the search restarts
                // there rather than one past it. Otherwise adjacent matches such as "--" would be
                // skipped.
                pos1 = pos2;
            }
            return str;
        }

        /// <summary>
        /// True when every character is 0-9, a-f or A-F. An empty string is true, and a null string
        /// throws.
        /// </summary>
        public static bool IsHexString(string strHexValue)
        {
            int n = strHexValue.Length;
            for (int i = n - 1; i >= 0; i--)
            {
                Char ch = strHexValue[i];
                if (ch < '0' || ch > '9')
                {
                    if (ch < 'a' || ch > 'f')
                    {
                        if (ch < 'A' || ch > 'F')
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Converts an object value to an integer, with control of exception
        /// </summary>
        /// <param name="obj">Object to convert</param>
        /// <param name="n">returned integer</param>
        /// <param name="bNoMessage">set to True to hide any error message</param>
        /// <returns>Returns False if (obj) can not be converted to integer</returns>
        public static bool ConvertToInt32(object obj, ref int n, bool bNoMessage)
        {
            try
            {
                n = Convert.ToInt32(obj);
            }
            catch (Exception e)
            {
                if (!bNoMessage)
                {
                    if (MyValues.m_formParent == null)
                    {
                        MessageBox.Show(e.Message);
                    }
                    else
                    {
                        MessageBox.Show(MyValues.m_formParent, e.Message);
                    }
                }
                n = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 both for null and for anything that fails to convert, so a real zero cannot be
        /// told from a failure. Use the ref overload for that. A string such as "12.5" fails and
        /// gives 0. A double 12.5 converts with round-half-to-even and gives 12. DBNull.Value fails
        /// and gives 0.
        /// </summary>
        public static int ConvertToInt32(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToInt32(obj);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Negative numbers overflow UInt32 and fall back to 0, like any other failure.
        /// </summary>
        public static uint ConvertToUInt32(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToUInt32(obj);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same fallback rule as ConvertToInt32, but with the Int64 range.
        /// </summary>
        public static Int64 ConvertToInt64(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToInt64(obj);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Negative values overflow and give 0.
        /// </summary>
        public static UInt64 ConvertToUInt64(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                return Convert.ToUInt64(obj);
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// ConvertToString
        /// </summary>
        public static string ConvertToString(object obj)
        {
            // DBNull.Value is not null and goes through ToString, which gives an empty string.
            if (obj == null)
            {
                return "";
            }
            try
            {
                return obj.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Turns a null string into "" and returns any other string unchanged.
        /// </summary>
        public static string STR(string s)
        {
            if (s == null)
            {
                return "";
            }
            return s;
        }

        /// <summary>
        /// ConvertToString_Escape
        /// </summary>
        public static string ConvertToString_Escape(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            try
            {
                string strReturn = obj.ToString();
                // Double quotes become the token "&quot" without a trailing semicolon.
                // ConvertToString_UnEscape reverses exactly that token, so the pair round-trips
                // text that has no "&quot" of its own.
                strReturn = strReturn.Replace("\"", "&quot");
                return strReturn;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// ConvertToString_UnEscape
        /// </summary>
        public static string ConvertToString_UnEscape(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            try
            {
                string strReturn = obj.ToString();
                // Any "&quot" in the input becomes a quote, including one that was already present
                // before escaping.
                strReturn = strReturn.Replace("&quot", "\"");
                return strReturn;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// ConvertToBool
        /// </summary>
        public static bool ConvertToBool(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            try
            {
                // Strings "true" and "false" parse in any case. Numbers convert as nonzero = true.
                // The string "1" does not parse and gives false.
                return Convert.ToBoolean(obj);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// ConvertToDouble
        /// </summary>
        public static double ConvertToDouble(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            try
            {
                // Null, DBNull and text that will not parse all give 0.
                return Convert.ToDouble(obj);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// ConvertToDateTime
        /// </summary>
        public static DateTime ConvertToDateTime(object obj)
        {
            if (obj == null)
            {
                // MyConstants.m_dtMinDate is the common "no date" value for every
                // ConvertToDateTime overload, so callers compare against it to find a missing or
                // bad date.
                return MyConstants.m_dtMinDate;
            }
            try
            {
                return Convert.ToDateTime(obj);
            }
            catch (Exception)
            {
                return MyConstants.m_dtMinDate;
            }
        }

        /// <summary>
        /// The provider controls how string input is read, for example whether day or month comes
        /// first.
        /// </summary>
        public static DateTime ConvertToDateTime(object obj, IFormatProvider provider)
        {
            if (obj == null)
            {
                return MyConstants.m_dtMinDate;
            }
            try
            {
                return Convert.ToDateTime(obj, provider);
            }
            catch (Exception)
            {
                return MyConstants.m_dtMinDate;
            }
        }

        /// <summary>
        /// A string argument binds to this overload rather than the object one. Both fall back the
        /// same way.
        /// </summary>
        public static DateTime ConvertToDateTime(string str, IFormatProvider provider)
        {
            if (str == null)
            {
                return MyConstants.m_dtMinDate;
            }
            try
            {
                return Convert.ToDateTime(str, provider);
            }
            catch (Exception)
            {
                return MyConstants.m_dtMinDate;
            }
        }

        /// <summary>
        /// Empty text passes, and is set to "0" when bSetEmptyToZero is true. Other text must parse
        /// as a whole Int32 in the current culture, so "1,000" or "12.0" fails. On failure the
        /// control gets focus and the error text is shown.
        /// </summary>
        public static bool CheckNumberControl(Control obj, bool bSetEmptyToZero)
        {
            obj.Text = obj.Text.Trim();
            if (obj.Text.Length == 0)
            {
                if (bSetEmptyToZero)
                {
                    obj.Text = "0";
                }
                return true;
            }
            try
            {
                Convert.ToInt32(obj.Text);
            }
            catch (Exception e)
            {
                obj.Focus();
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like CheckNumberControl, but the text must parse as a decimal in the current culture.
        /// Group and decimal separators are accepted, so "1,234.50" passes in a culture that uses
        /// them that way.
        /// </summary>
        public static bool CheckCurrencyControl(Control obj, bool bSetEmptyToZero)
        {
            obj.Text = obj.Text.Trim();
            if (obj.Text.Length == 0)
            {
                if (bSetEmptyToZero)
                {
                    obj.Text = "0";
                }
                return true;
            }
            try
            {
                Convert.ToDecimal(obj.Text);
            }
            catch (Exception e)
            {
                obj.Focus();
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
                return false;
            }
            return true;

        }

        /// <summary>
        /// Empty text is replaced by strDefaultText and passes without that default being checked.
        /// </summary>
        public static bool CheckCurrencyControl2(Control obj, string strDefaultText)
        {
            obj.Text = obj.Text.Trim();
            if (obj.Text.Length == 0)
            {
                obj.Text = strDefaultText;
                return true;
            }
            try
            {
                Convert.ToDecimal(obj.Text);
            }
            catch (Exception e)
            {
                obj.Focus();
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
                return false;
            }
            return true;

        }

        /// <summary>
        /// Normalizes text that may use a comma as the decimal mark, then parses it in the current
        /// culture. Parse failures give 0.
        /// </summary>
        public static decimal MyToDecimal(string str)
        {
            if (str.Length == 0)
            {
                return new decimal(0);
            }

            if (str.Length > 2)
            {
                // A comma one or two places from the end is taken as the decimal mark and becomes
                // '.'. For example, "1234,5" gives "1234.5", and "1 234,56" gives "1 234.56" and
                // then "1234.56". Any remaining spaces and commas are treated as group separators
                // and removed, so "1,234" gives "1234". Strings of two characters or fewer skip
                // this step.
                if (str[str.Length - 2] == ',')
                {
                    str = str.Remove(str.Length - 2, 1);
                    str = str.Insert(str.Length - 1, ".");
                }
                else if (str[str.Length - 3] == ',')
                {
                    str = str.Remove(str.Length - 3, 1);
                    str = str.Insert(str.Length - 2, ".");
                }
                str = str.Replace(" ", null);
                str = str.Replace(",", null);
            }
            str.Replace(',', ' ');

            decimal d = new decimal(0);
            try
            {
                d = Convert.ToDecimal(str);
            }
            catch (Exception) { }
            return d;
        }

        /// <summary>
        /// Converts directly, with no comma handling. Null, DBNull and unconvertible values give 0.
        /// </summary>
        public static decimal MyToDecimal(object ob)
        {
            if (ob == null)
            {
                return new decimal(0);
            }

            decimal d = new decimal(0);
            try
            {
                d = Convert.ToDecimal(ob);
            }
            catch (Exception) { }
            return d;
        }

        public static decimal ConvertToDecimal(object ob)
        {
            // The parameter is typed object, so this always goes to the object overload. String
            // input therefore skips the comma normalization of the string overload.
            return Util1.MyToDecimal(ob);
        }


        /// <summary>
        /// Rounds to a whole number through double. Convert.ToInt32 rounds halves to even, so 2.5
        /// gives 2 and 3.5 gives 4. Values outside the Int32 range, and unconvertible values, give
        /// 0.
        /// </summary>
        public static int MyRoundMoney(object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            double d = 0;
            try
            {
                d = Convert.ToDouble(obj);
                int n = Convert.ToInt32(d);
                return n;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Null gives "" and blank text gives "0". Otherwise commas are inserted every three digits
        /// in the integer part. Scanning starts just left of the last '.', or at the end when there
        /// is none, and stops at the first non-digit, such as a minus sign.
        /// </summary>
        public static string MyFormatNumber(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            String str = obj.ToString();
            str = str.Trim();
            if (str.Length == 0)
            {
                return "0";
            }

            int nStart = str.Length - 1;
            int nPointPos = str.LastIndexOf('.');
            if (nPointPos != -1)
            {
                nStart = nPointPos - 1;
            }

            int n3 = 0;
            for (int i = nStart; i >= 0; i--)
            {
                if ('0' > str[i] || str[i] > '9')
                {
                    break;
                }
                n3++;

                // A comma goes in only when another digit follows on the left, so no comma leads
                // the number. Inserting at i shifts only the characters to the right, so the
                // leftward scan stays valid. For example, "1234567.89" becomes "1234,567.89" and
                // then "1,234,567.89", and "-1234" becomes "-1,234".
                if (n3 == 3 && i > 0 && '0' <= str[i - 1] && str[i - 1] <= '9')
                {
                    str = str.Insert(i, ",");
                    n3 = 0;
                }
            }

            return str;
       }

        /// <summary>
        /// An empty string gives a one-element array holding '\0' rather than an empty array.
        /// </summary>
        public static char[] ToCharArray(string str)
        {
            if (str.Length == 0)
            {
                char[] ch = new char[1];
                return ch;
            }
            return str.ToCharArray();
        }

        public static string MyCurrencyString(decimal dcCurrency, string strCurrencySymbol, string strCultureString)
        {
            // A culture name such as en-US gives that culture's currency format. Passing false
            // ignores the user's regional overrides. An unknown name throws.
            if (strCultureString.Length > 0)
            {
                CultureInfo cultureInfo = new CultureInfo(strCultureString, false);  //  ko-KR, ja-JP, kr-KR, en-US
                NumberFormatInfo numberFormatInfo = (NumberFormatInfo)cultureInfo.NumberFormat;
                return dcCurrency.ToString("C", numberFormatInfo);
            }

            // With no culture, a fresh NumberFormatInfo supplies the layout, using the given
            // symbol and two decimals. For example, 1234.5 with "$" gives "$1,234.50".
            NumberFormatInfo info = new NumberFormatInfo();
            info.CurrencySymbol         = strCurrencySymbol;
            info.CurrencyDecimalDigits  = 2;

            return dcCurrency.ToString("C", info);
        }

        public static string MyCurrencyString2(decimal dcCurrency)
        {
            // Number format "N" has no currency symbol. With two decimals, 1234.5 gives
            // "1,234.50".
            CultureInfo cultureInfo = new CultureInfo("en-US", false);  //  ko-KR, ja-JP, kr-KR, en-US
            NumberFormatInfo numberFormatInfo = (NumberFormatInfo)cultureInfo.NumberFormat;
            numberFormatInfo.NumberDecimalDigits = 2;     
            return dcCurrency.ToString("N", numberFormatInfo);
        }

        /// <summary>
        /// Builds a custom format string. For example, 2 gives "#,##0.00", and zero or a negative
        /// count gives "#,##0".
        /// </summary>
        public static string CurrencyFormat(int ndecimalPlaces)
        {
            if (ndecimalPlaces <= 0) return "#,##0";
            string str = "#,##0.";
            for (int i = 0; i < ndecimalPlaces; i++)
            {
                str += "0";
            }
            return str;
        }

        public static string MyDbObjectString(object obj)
        {
            // Both null and DBNull.Value give "". Any other value uses its default string form.
            if (obj != null && obj != DBNull.Value)
            {
                string str = string.Format("{0}", obj);
                return str;
            }
            return "";
        }


        public static void CenterOnParent(Form owner, Form dlg)
        {
            // Centers dlg over owner. For example, an owner at Left 100 with width 800 and a
            // dialog of width 300 gives x = 100 + 400 - 150 = 350. Only negative positions are
            // clamped to 0; the right and bottom edges are not adjusted.
            int x = owner.Left + owner.Size.Width / 2 - dlg.Size.Width / 2;
            int y = owner.Top + owner.Size.Height / 2 - dlg.Size.Height / 2;
            x = x < 0 ? 0 : x;
            y = y < 0 ? 0 : y;
            dlg.Left = x;
            dlg.Top = y;
        }

        public static void CenterOnParent(Form dlg)
        {
            // Reads dlg.Owner, so the owner must be set before the call, or the null owner throws.
            Form owner = dlg.Owner;
            int x = owner.Left + owner.Size.Width / 2 - dlg.Size.Width / 2;
            int y = owner.Top + owner.Size.Height / 2 - dlg.Size.Height / 2;
            x = x < 0 ? 0 : x;
            y = y < 0 ? 0 : y;
            dlg.Left = x;
            dlg.Top = y;
        }

        /// <summary>
        /// Converts a string ArrayList to string[] array
        /// </summary>
        /// <param name="objArrList">source ArrayList</param>
        /// <param name="arrStr">target String array</param>
        public static int StringListToArray(ArrayList objArrList, ref string[] arrStr)
        {
            // For an empty list arrStr is left as it was, not replaced with an empty array. The
            // return value is always the list's count.
            if (objArrList.Count == 0)
            {
                return objArrList.Count;
            }

            arrStr = new string[objArrList.Count];

            for (int a = 0; a < objArrList.Count; a++)
            {
                arrStr[a] = objArrList[a].ToString();
            }

            return objArrList.Count;
        }

        /// <summary>
        /// IntListToArray
        /// </summary>
        public static int IntListToArray(ArrayList objArrList, ref int[] arrInt)
        {
            if (objArrList.Count == 0)
            {
                return objArrList.Count;
            }

            arrInt = new int[objArrList.Count];

            for (int a = 0; a < objArrList.Count; a++)
            {
                // The unboxing cast needs every element to be a boxed Int32. Other types, even a
                // long, throw InvalidCastException. An empty list leaves arrInt unchanged.
                arrInt[a] = (Int32)objArrList[a];
            }

            return objArrList.Count;
        }


        /// <summary>
        /// given 2D array in objArrList,inverse(transpose) 2D array 
        /// ie) given objArrList[ coumns ][ rows ], returns objArrList[ rows ][ columns ]
        /// </summary>
        public static bool InverseArray2D(ArrayList objArrList, ref ArrayList returnObjArrList)
        {
            // An empty list returns false and leaves returnObjArrList untouched.
            int n1Count = objArrList.Count;
            if (n1Count == 0)
            {
                return false;
            }

            // The length of the first inner array sets the output row count. A shorter inner array
            // later throws, and extra entries in a longer one are ignored. For example, 2 arrays
            // of length 3 become 3 arrays of length 2.
            int nMaxCount = ((object[])objArrList[0]).Length;


            // result array is inversed array
            returnObjArrList = new ArrayList(nMaxCount);
            for (int k = 0; k < nMaxCount; k++)
            {
                object[] objAryRow = new object[n1Count];
                for (int a = 0; a < n1Count; a++)
                {
                    objAryRow[a] = ((Object[])objArrList[a])[k];
                }
                returnObjArrList.Add(objAryRow);
            }
            return true;
        }

        /// <summary>
        /// given two dimensional object array list objArrList[ rows ][ columns ],
        /// eliminates the columns from nFirstCol to nLastCol that hold no value in any row
        /// </summary>
        public static bool EliminateCols(ArrayList objArrList, int nFirstCol, int nLastCol, ref int[] arrElm, ref int nElm)
        {
            // arrElm has one slot per column up to nLastCol. Columns before nFirstCol are set to 1
            // so they always count as kept. Slots in the range start at 0 and then count non-null
            // cells in that column. nElm ends as the number of columns in the range that are null
            // in every row.
            nElm = 0;
            int nColCount = (nLastCol + 1);
            arrElm = new int[nColCount];

            for (int i = 0; i < nFirstCol; i++)
            {
                arrElm[i] = 1;
            }
            for (int i = nFirstCol; i < nColCount; i++)
            {
                arrElm[i] = 0;
            }

            int n1Count = objArrList.Count;
            if (n1Count == 0)
            {
                // An empty list returns false after arrElm has already been filled.
                return false;
            }

            int a, b;

            for (a = 0; a < n1Count; a++)
            {
                object[] oAryRow = (object[])objArrList[a];
                for (b = nFirstCol; b <= nLastCol; b++)
                {
                    // Rows shorter than nLastCol are scanned only as far as their own length.
                    if (b >= oAryRow.Length) break;
                    if (oAryRow[b] != null)
                    {
                        arrElm[b]++;
                    }
                }
            }
            int n = 0;
            for (int i = 0; i < nColCount; i++)
            {
                if (arrElm[i] != 0)
                {
                    n++;
                }
                else
                {
                    nElm++;
                }
            }
            // When every column holds some value, nothing is removed, the rows are left as they
            // were, and the method returns false.
            if (n == nColCount)
            {
                return false;
            }

            // Each row is compacted in place: kept columns slide left, starting at nFirstCol.
            // Cells past the last kept column keep their previous contents. For example, with
            // nFirstCol 1, nLastCol 3 and column 2 empty in all rows, row [a,b,null,d] becomes
            // [a,b,d,d] and nElm is 1.
            for (a = 0; a < n1Count; a++)
            {
                int p = nFirstCol;
                object[] objAryRow = (object[])objArrList[a];
                for (b = nFirstCol; b <= nLastCol; b++)
                {
                    if (b >= objAryRow.Length) break;
                    if (arrElm[b] != 0)
                    {
                        if (p != b)
                        {
                            objAryRow[p] = objAryRow[b];
                        }
                        p++;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Expects exactly three parts split on '-'. The first is stored as the MAC text, and the
        /// other two are read as hex. For example, "001122334455-1A-FF" gives nDistID 26 and
        /// nProcessorID 255. The ref values are left unchanged when the part count is wrong. A null
        /// ID throws inside the try and returns false.
        /// </summary>
        public static bool SplitComputerID(string strComputerID, ref string strMACAddress, ref Int64 nDistID, ref Int64 nProcessorID)
        {
            try
            {
                string[] strSplit = strComputerID.Split(new Char[] { '-' });
                if (strSplit.Length != 3)
                {
                    return false;
                }
                strMACAddress = strSplit[0];
                nDistID = Util1.StringHexToLong(strSplit[1]);
                nProcessorID = Util1.StringHexToLong(strSplit[2]);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one text block from message rows, showing at most nMax of them; nMax of zero or
        /// less shows all.
        /// </summary>
        public static string LoadMessages(ArrayList arrChainData, int nMax)
        {
            string strData = "";
            int nCount = arrChainData.Count;
            if (nMax <= 0)
            {
                nMax = nCount;
            }
            for (int a = 0; a < nCount && a < nMax ; a++)
            {
                object[] objData = (object[])arrChainData[a];
                // Each row must be an object[] with at least six entries. The heading uses entries
                // 5 and 4, the sender 3, the date 1 and the body 2, and entry 0 is not shown. A
                // shorter row makes string.Format throw, and nothing here catches it.
                string strItem = string.Format("{5}  {4}\r\nFrom: {3}     Date: {1}\r\n-----------------------\r\n{2}\r\n=======================\r\n", objData);
                // The replacement runs over the whole formatted item, so a <BR> or <br> tag in any
                // field becomes a line break.
                strItem = strItem.Replace("<BR>", "\r\n");
                strItem = strItem.Replace("<br>", "\r\n");
                strData = strData + strItem;
            }
            // For example, 5 rows with nMax 3 gives three items followed by "2 more messages...".
            int n2 = nCount - nMax;
            if (n2 > 0)
            {
                strData = strData + string.Format("\r\n {0} more messages...", n2);
            }
            return strData;
        }

        public static bool WriteStringToFile(string strText, string strFilePath)
        {

            try
            {
                // File.Create replaces any existing file. The ASCII encoding writes each non-ASCII
                // character as '?', and no newline is added.
                FileStream f = System.IO.File.Create(strFilePath);
                BinaryWriter w = new BinaryWriter(f);
                Byte[] bAry = System.Text.Encoding.ASCII.GetBytes(strText);
                w.Write(bAry);
                w.Close();
                f.Close();
            }
            catch (Exception e)
            {
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
                return false;
            }
            return true;
        }

        public static bool AppendStringToFile( string strText, string strFilePath ) 
        {
			try 
			{
                // File.AppendText creates the file if it is missing and writes UTF-8. WriteLine
                // adds a newline after the text, unlike WriteStringToFile.
                StreamWriter sw = System.IO.File.AppendText(strFilePath) ;
				sw.WriteLine( strText ) ;
				sw.Flush() ;
				sw.Close();
			}
			catch( Exception e )
			{
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
                return false;
			}
            return true;
        }

        public static bool ReadTextFileToString(ref string strText, string strFilePath)
        {

            try
            {
                // strText changes only on success and is left unchanged when reading fails.
                strText = File.ReadAllText(strFilePath);
                return true;
            }
            catch (Exception e)
            {
                if (MyValues.m_formParent == null)
                {
                    MessageBox.Show(e.Message);
                }
                else
                {
                    MessageBox.Show(MyValues.m_formParent, e.Message);
                }
            }
            return false;
        }

        public static bool VerifyMAC(string strMAC, ref int nError)
        {
            // MAC string is at least 12 characters
            // [0-9,A-F], when forming total 12 characters
            nError = 0;
            // Upper-casing and trimming come first, so lower-case hex passes. Separators such as
            // ':' or '-' make the length check fail.
            strMAC = strMAC.ToUpper().Trim();
            if (strMAC.Length != 12)
            {
                // nError is 0 when the MAC is valid, -2 for a wrong length, and otherwise the
                // 1-based position of the first non-hex character. For example, "00112233445G"
                // gives 12.
                nError = -2;
                return false;
            }

            for (int i = 0; i < 12; i++)
            {
                Char ch = strMAC[i];
                if (ch < '0' || ch > '9')
                {
                    if (ch < 'A' || ch > 'F')
                    {
                        nError = i + 1;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Hides separators ("-") that would lead, repeat or trail in a menu, and hides submenus
        /// left with no visible item. It only ever sets Visible to false, so a later call never
        /// brings back hidden items. It returns whether mi stays visible. A visible item with no
        /// children is hidden too, because bVisible is never set for it.
        /// </summary>
        public static bool MenuItem_UpdateVisible(MenuItem mi)
        {
            bool bVisible = false;
            // Starting as true means a separator before any visible item is hidden.
            bool bLinePrev = true;
            MenuItem miLast = null;
            if (mi.Visible == false)
            {
                return false;
            }
            if (mi.IsParent)
            {
                int n1Count = mi.MenuItems.Count;
                for (int i = 0; i < n1Count; i++)
                {
                    MenuItem miChild = mi.MenuItems[i];
                    if (miChild.Visible == false)
                    {
                        // Children that are already hidden are skipped. A hidden item between two
                        // separators therefore does not stop the second one from being hidden.
                        continue;
                    }
                    if (miChild.IsParent)
                    {
                        // Update visibility of the child submenu.
                        // if the child submenu has any visible menuitem, parent must be visibile too
                        bool bVisibleChild = MenuItem_UpdateVisible(miChild);
                        if (bVisibleChild == true)
                        {
                            bLinePrev = false;
                            miLast = null;
                            bVisible = true;
                        }
                    }
                    else
                    {
                        if (miChild.Text == "-")
                        {
                            if (bLinePrev == true)
                            {
                                miChild.Visible = false;
                            }
                            else
                            {
                                // This separator is kept for now, but it is remembered in case
                                // nothing visible follows it. For example, children [-, A, -, -,
                                // B, -] end up showing A, -, B.
                                miLast = miChild;
                                bLinePrev = true;
                            }
                        }
                        else
                        {
                            bLinePrev = false;
                            miLast = null;
                            bVisible = true;
                        }
                    }
                }
            }

            if (bVisible == false)
            {
                mi.Visible = false;
            }
            else if (miLast != null)
            {
                // A separator with no visible item after it is the trailing one and is hidden.
                miLast.Visible = false;
            }
            return mi.Visible;
        }
    }


    /// <summary>
    /// Shows a message box owned by MyValues.m_formParent when that is set, and keeps the text.
    /// </summary>
    public class MyMessages
    {
        /// <summary>
        /// Static and shared across the application. It holds the text passed to the latest Show
        /// call, or "" before any call.
        /// </summary>
        public static string m_strLastMessage = "";
        public static void Show(string strMsg)
        {
            // The text is stored before the box is shown, so it is already readable while the box
            // is open.
            m_strLastMessage = strMsg;
            if (MyValues.m_formParent == null)
            {
                MessageBox.Show(strMsg);
            }
            else
            {
                MessageBox.Show(MyValues.m_formParent, strMsg);
            }
        }
    }
}
