/*
 * Turns text into a randomized alphanumeric code keyed by a repeating pass string, turns it back,
 * and packs or unpacks name=value pairs around that code. CodeStream first percent-escapes every
 * non-alphanumeric char, then CodeAlpha writes each escaped char as random filler plus two
 * alphanumeric chars whose codes add up to the char's code shifted by the next pass char, mod 65.
 * V8 and V8s put an encoded "lengthXchecksumX" header in front of the body. UnCodeStream checks
 * that header, skips the filler, recombines each pair, subtracts the pass char and unescapes the
 * result. make_stream joins a dictionary into a query string and can code it; parse_stream and
 * StringToMap reverse that. m_nVersion picks two-digit or four-digit hex escapes, and both sides
 * must use the same value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;


namespace MyUtilSpace
{
    /// <summary>
    /// Picks the pass string: V8 and V8s use their own pass and add a length and checksum header;
    /// Type1, and any other value, uses g_szCodePass with no header.
    /// </summary>
    public enum CodeType
    {
        Type1,
        V8,
        V8s
    }

    public class CoderDecoderClass
    {
        /// <summary>
        /// Added to the tick count to form the Random seed. The random values only shape filler and
        /// the split of each code, never what a coded char decodes to, so decoding does not depend
        /// on the seed.
        /// </summary>
        static int m_seedPlus = 5;
        private Random m_rd;

        public CoderDecoderClass()
        {
            m_nVersion = 0;
            // Ticks is a long, so the cast keeps only its low 32 bits before the seed offset is
            // added.
            m_rd = new Random(m_seedPlus + (int)System.DateTime.Now.Ticks);
        }

        public CoderDecoderClass(int nVersion)
        {
            // A nonzero version makes escapes four hex digits wide, so every 16-bit char
            // round-trips.
            m_nVersion = nVersion;
            m_rd = new Random(m_seedPlus + (int)System.DateTime.Now.Ticks);
        }
        /////////////////////////////////////////////////////////////////////
        /// <summary>
        ///  Code & Decode  
        /// </summary>
        static public string CodeString(
            CodeType nType,
            string str1)
        {
            // Empty input is returned at once, because CodeStream reports failure when it writes
            // no coded chars.
            if (str1.Length == 0)
                return "";

            // A new instance has version 0, so text coded here uses %XX escapes and decodes
            // correctly only through a version 0 instance, as DecodeString uses.
            CoderDecoderClass cls = new CoderDecoderClass();
            char[] szOutput = null;
            int nOutputLen = 0;

            // CodeStream returns false only when the coded body is empty, which cannot happen for
            // non-empty input.
            if (cls.CodeStream(
                nType,
                str1.ToCharArray(0, str1.Length),
                str1.Length,
                ref szOutput,
                ref nOutputLen))
            {
                // Capacity and maximum capacity are both the exact coded length, which is all the
                // Insert below needs.
                StringBuilder sb = new StringBuilder(nOutputLen, nOutputLen);

                sb.Insert(0, szOutput, 0, nOutputLen);

                return sb.ToString();
            }
            return string.Empty;
        }

        static public string DecodeString(
            CodeType nType,
            string strCoded)
        {
            if (strCoded.Length == 0)
                return "";

            CoderDecoderClass cls = new CoderDecoderClass();
            char[] szOutput = null;
            int nOutputLen = 0;

            // For V8 and V8s, UnCodeStream fails when the header's length or checksum does not
            // match the body, and the caller then gets an empty string.
            if (cls.UnCodeStream(
                nType,
                strCoded.ToCharArray(0, strCoded.Length),
                strCoded.Length,
                ref szOutput,
                ref nOutputLen))
            {
                StringBuilder sb = new StringBuilder(nOutputLen, nOutputLen);

                sb.Insert(0, szOutput, 0, nOutputLen);

                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// The three pass strings are used only as a cycle of char values: coding adds the value of
        /// the next char and decoding subtracts it, mod 65. Changing any char makes data coded
        /// earlier decode wrongly.
        /// </summary>
        string g_szCodePass = "ResearchShowedTheMagneticFieldBelowASunspotWouldCutOffTheSpotsSupplyOfEnergyFromTheSunsHotCoreTurningItIntoAPlugAnyMatterAboveThePlugWouldThenCoolAndBecomeDenserUntilGravityDraggedItAndAnySurroundingGasesIntoTheCenterOfTheSpotAt3000MilesPerHour";
        string g_szCodePass_V8 = "Partitions Displaying as Unknown in Disk AdministratorError message The page cannot be displayedAn Access Violation Occurs in executable When You First an XML Document Contains LowOrder ASCII CharactersYou receive an Out of memory error message when you try to save a fileDisk is Full not enough resourcesThe save failed due to out of memory or disk space driveCannot start the service Unable to show An error occurred that prevented the file from being savedClose and then restart all related files";

        string g_szCodePass_V8s="112r58IOiuA8g87spa5ceGCuyra7ftis6av6ehicleordevicedesignedforspaceflightOnasuborbitalspaceflightaspacecraftentersouterspacebutthenreturnstotheplanetarysurfacesuchasEarthwithoutmakingacompleteorbitForanorbitalspaceflightaspacecraftentersaclosedorbitaroundtheplanetarybodySpacecraftusedforhumanspaceflightscarrypeopleonboardascreworpassengersSpacecraftusedforroboticspacemissionsoperateeitherautonomouslyorteleroboticallyRoboticspacecraftthatleavethe";

        /// <summary>
        /// 0 means %XX escapes built from the low byte of each char; any other value means %XXXX
        /// escapes of the full 16-bit value. Coder and decoder must agree on it.
        /// </summary>
        public int m_nVersion;

        int GetVersion()
        {
            return m_nVersion;
        }
        void SetVersion(int nVersion)
        {
            m_nVersion = nVersion;
        }

        /// <summary>
        /// Reads two hex digits as one byte, in either case. For example, '4' and '1' give 4*16+1 =
        /// 65, which is 'A'. A digit outside 0-9, A-F and a-f is still taken as its offset from
        /// '0', with no check.
        /// </summary>
        char x2c_V0(char m, char l)
        {
            int iH, iL, iV;

            if (m >= 'A' && m <= 'F')
                iH = m - 'A' + 10;
            else if (m >= 'a' && m <= 'f')
                iH = m - 'a' + 10;
            else
                iH = m - '0';

            iH *= 16;

            if (l >= 'A' && l <= 'F')
                iL = l - 'A' + 10;
            else if (l >= 'a' && l <= 'f')
                iL = l - 'a' + 10;
            else
                iL = l - '0';

            iV = iH + iL;

            return (char)iV;
        }

        /// <summary>
        /// The byte cast keeps only the low eight bits, so under version 0 only chars up to 0xFF
        /// round-trip. For example, a space (32) gives '2' and '0'.
        /// </summary>
        void c2x_V0(char inValue, char[] digits)
        {
            int iL, iH;

            iH = ((byte)inValue) / 16;
            iL = ((byte)inValue) % 16;

            if (iH >= 10)
                digits[0] = (char)(iH - 10 + 'A');
            else
                digits[0] = (char)(iH + '0');

            if (iL >= 10)
                digits[1] = (char)(iL - 10 + 'A');
            else
                digits[1] = (char)(iL + '0');
        }

        /// <summary>
        /// Reads four hex digits as a 16-bit char: the first two give the high byte and the last
        /// two the low byte. For example, "00E9" gives 0*256 + 0xE9 = 233.
        /// </summary>
        char x2c(char hihi, char hilo, char lohi, char lolo)
        {
            int iH, iL, iV;

            if (hihi >= 'A' && hihi <= 'F')
                iH = hihi - 'A' + 10;
            else if (hihi >= 'a' && hihi <= 'f')
                iH = hihi - 'a' + 10;
            else
                iH = hihi - '0';

            iH *= 16;

            if (hilo >= 'A' && hilo <= 'F')
                iH += hilo - 'A' + 10;
            else if (hilo >= 'a' && hilo <= 'f')
                iH += hilo - 'a' + 10;
            else
                iH += hilo - '0';

            if (lohi >= 'A' && lohi <= 'F')
                iL = lohi - 'A' + 10;
            else if (lohi >= 'a' && lohi <= 'f')
                iL = lohi - 'a' + 10;
            else
                iL = lohi - '0';

            iL *= 16;

            if (lolo >= 'A' && lolo <= 'F')
                iL += lolo - 'A' + 10;
            else if (lolo >= 'a' && lolo <= 'f')
                iL += lolo - 'a' + 10;
            else
                iL += lolo - '0';

            iV = iH * 256 + iL;

            return (char)iV;
        }

        /// <summary>
        /// Writes a char as four uppercase hex digits, high byte first. For example, 233 gives iVH
        /// 0 and iVL 233, so the digits are '0', '0', 'E', '9'.
        /// </summary>
        void c2x(char inValue, char[] digits)
        {
            int iVH, iVL, iH, iL, iLH, iLL;

            iVH = ((int)inValue) / 256;
            iVL = ((int)inValue) % 256;

            iH = iVH / 16;
            iL = iVH % 16;

            iLH = iVL / 16;
            iLL = iVL % 16;

            if (iH >= 10)
                digits[0] = (char)(iH - 10 + 'A');
            else
                digits[0] = (char)(iH + '0');

            if (iL >= 10)
                digits[1] = (char)(iL - 10 + 'A');
            else
                digits[1] = (char)(iL + '0');

            if (iLH >= 10)
                digits[2] = (char)(iLH - 10 + 'A');
            else
                digits[2] = (char)(iLH + '0');

            if (iLL >= 10)
                digits[3] = (char)(iLL - 10 + 'A');
            else
                digits[3] = (char)(iLL + '0');
        }

        /// <summary>
        /// Decodes escapes in place and returns the new length. The read index i never falls behind
        /// the write index nCtr, so no char is overwritten before it is read. Each '%' must be
        /// followed by two hex digits (version 0) or four (any other version) inside the array.
        /// </summary>
        public int HTTPUnEscape2(char[] strDestSrc, ref int nLenDestSrc)
        {
            int nCtr = 0;
            for (int i = 0; i < nLenDestSrc; ++i)
            {
                if (strDestSrc[i] == '%')
                {
                    if (m_nVersion == 0)
                    {
                        strDestSrc[nCtr] = x2c_V0(strDestSrc[i + 1], strDestSrc[i + 2]);
                        nCtr++;
                        i += 2;
                    }
                    else
                    {
                        strDestSrc[nCtr] = x2c(
                            strDestSrc[i + 1], strDestSrc[i + 2],
                            strDestSrc[i + 3], strDestSrc[i + 4]);
                        nCtr++;
                        i += 4;
                    }
                }
                else
                {
                    strDestSrc[nCtr] = strDestSrc[i];
                    nCtr++;
                }
            }

            // Callers rely on the length passed back through nLenDestSrc, not on this terminator.
            strDestSrc[nCtr] = '\0';
            nLenDestSrc = nCtr;

            return nLenDestSrc;
        }

        /// <summary>
        /// For example, "a%20b" under version 0 becomes "a b". Input without any '%' is returned as
        /// the same string, and no copy is made.
        /// </summary>
        public string HTTPUnEscape2(string strSrc)
        {
            if (strSrc.Length == 0)
                return "";

            bool bDecodeRequired = false;

            int i;
            for (i = 0; i < strSrc.Length; ++i)
            {
                if (strSrc[i] == '%')
                {
                    bDecodeRequired = true;
                    break;
                }
            }
            if (!bDecodeRequired)
                return strSrc;

            char[] szData = strSrc.ToCharArray();
            int szDataLen = strSrc.Length;

            HTTPUnEscape2(szData, ref szDataLen);

            string strResult = new string(szData, 0, szDataLen);

            return strResult;
        }

        /// <summary>
        /// Maps a code from 0 to 64 back to a char: 0-25 to A-Z, 26-51 to a-z, 52-61 to 0-9, 62 to
        /// '%', 63 to '&amp;' and 64 to '='. This is the inverse of CodeStep1.
        /// </summary>
        char UnCodeStep1(int nCode)
        {
            int i;
            if (0 <= nCode && nCode <= 25)
                i = 'A' + nCode;
            else if (26 <= nCode && nCode <= 51)
                i = 'a' + nCode - 26;
            else if (52 <= nCode && nCode <= 61)
                i = '0' + nCode - 52;
            else
                switch (nCode)
                {
                    case 64:
                        i = '=';
                        break;
                    case 63:
                        i = '&';
                        break;
                    case 62:
                        i = '%';
                        break;
                    default:
                        i = '&';
                        break;
                }

            return (char)i;
        }
        /// <summary>
        /// Inverse of CodeStep2. Any char that is not a letter is taken as a digit; the callers
        /// only pass chars that UnCodeAlpha_GetNextChar has already filtered.
        /// </summary>
        int UnCodeStep2(char ch)
        {
            if ('A' <= ch && ch <= 'Z')
                return ch - 'A';
            else if ('a' <= ch && ch <= 'z')
                return ch - 'a' + 26;
            else
                return ch - '0' + 52;
        }

        /// <summary>
        /// Moves nBufferCtr past the next alphanumeric char and returns it. Every char outside A-Z,
        /// a-z and 0-9 is skipped, so such chars inside coded text are ignored.
        /// </summary>
        bool UnCodeAlpha_GetNextChar(out char ch, char[] szBuffer, ref int nBufferCtr, int nLen)
        {
            while (nBufferCtr < nLen)
            {
                ch = szBuffer[nBufferCtr];
                nBufferCtr++;
                if ((('A' <= ch && ch <= 'Z')
                   || ('a' <= ch && ch <= 'z')
                   || ('0' <= ch && ch <= '9')))
                {
                    return true;
                }
            }
            ch = '\0';
            return false;
        }

        /// <summary>
        /// Mirrors CodeAlpha. The lead char's code mod 3 tells how many filler chars follow it. The
        /// next two alphanumeric chars carry the code. For example, a lead 'B' (1) skips one char;
        /// then 'K' (10) plus 'f' (31) gives 41, and a pass char of value 82 gives (41-82)%65 =
        /// -41, raised to 24, which is 'Y'.
        /// </summary>
        bool UnCodeAlpha(out char ch,
            ref int nBufferCtr, char[] szBuffer, int nLen,
            ref int nPassCtr, int nPassLen, string szCodePass)
        {
            char ch1, ch2;

            if (!UnCodeAlpha_GetNextChar(out ch1, szBuffer, ref nBufferCtr, nLen))
            {
                ch = '\0';
                return false;
            }

            int i1 = UnCodeStep2(ch1);
            int nRandomLen = i1 % 3;

            // The skip counts raw positions, not alphanumeric chars, so it assumes the filler
            // chars sit directly after the lead char, as CodeAlpha writes them.
            nBufferCtr += nRandomLen;
            if (!UnCodeAlpha_GetNextChar(out ch1, szBuffer, ref nBufferCtr, nLen))
            {
                ch = '\0';
                return false;
            }

            if (!UnCodeAlpha_GetNextChar(out ch2, szBuffer, ref nBufferCtr, nLen))
            {
                ch = '\0';
                return false;
            }

            int i2 = UnCodeStep2(ch1) + UnCodeStep2(ch2);

            // The pass index wraps to 0 at nPassLen and then uses pass[0]. It must advance once
            // per coded char, exactly as in CodeAlpha, or every later char decodes wrongly.
            if (nPassCtr < nPassLen)
                i2 = (i2 - szCodePass[nPassCtr++]) % 65;
            else
            {
                nPassCtr = 0;
                i2 = (i2 - szCodePass[nPassCtr++]) % 65;
            }

            // In C#, % keeps the sign of the dividend, so a negative remainder is raised into
            // 0..64 here.
            while (i2 < 0)
            {
                i2 += 65;
            }

            ch = UnCodeStep1(i2);
            return true;

        }

        public bool UnCodeStream(
                    CodeType nType,
                    char[] szCodedInput,
                    int nInputLen,
                    ref char[] szUnCodedOutput,
                    ref int nOutputLen)
        {
            nOutputLen = 0;
            // Every coded char takes at least three input chars (a lead char and a pair), so half
            // the input length is enough room for the output.
            szUnCodedOutput = new char[nInputLen / 2];

            char ch;

            int nBufferCtr = 0;

            int nOutputCtr = 0;

            string szCodePass;
            int nPassLen;
            if (nType == CodeType.V8)
                nPassLen = g_szCodePass_V8.Length;
            else if (nType == CodeType.V8s)
                nPassLen = g_szCodePass_V8s.Length;
            else
                nPassLen = g_szCodePass.Length;

            if (nType == CodeType.V8)
                szCodePass = g_szCodePass_V8;
            else if (nType == CodeType.V8s)
                szCodePass = g_szCodePass_V8s;
            else
                szCodePass = g_szCodePass;

            // nCheckLen1 receives the header's body length and nCheckLen2 its checksum remainder.
            // The header is decoded with its own pass counter starting at 0, matching CodeStream,
            // which resets the counter before coding the header.
            int nCheckLen1 = 0, nCheckLen2 = 0, nPassCtr2 = 0;
            if (nType == CodeType.V8 || nType == CodeType.V8s)
            {
                int nIntLen = 0;

                // Decodes header chars until the second 'X'. Digits before the first 'X' build
                // nCheckLen1, and digits after it build nCheckLen2; for example, "45X17X" gives 45
                // and 17. Any other char fails the decode.
                for (; nBufferCtr < nInputLen; )
                {
                    if (!UnCodeAlpha(out ch, ref nBufferCtr, szCodedInput, nInputLen, ref nPassCtr2, nPassLen, szCodePass))
                        return false;
                    if (ch == 'X')
                    {
                        nIntLen++;
                        if (nIntLen != 2)
                            continue;
                        else
                            break;
                    }

                    if (nIntLen == 0)
                    {
                        if (ch >= '0' && ch <= '9')
                        {
                            nCheckLen1 *= 10;
                            nCheckLen1 += (int)(ch - '0');
                        }
                        else
                            return false;
                    }
                    else if (nIntLen == 1)
                    {
                        if (ch >= '0' && ch <= '9')
                        {
                            nCheckLen2 *= 10;
                            nCheckLen2 += (int)(ch - '0');
                        }
                        else
                            return false;
                    }
                    else
                        return false;
                }

                // The checksum adds the raw char values of everything after the header, as the
                // coder did. For example, a 45-char body summing to 3167 must carry 3167 % 45 =
                // 17. A zero length, a wrong remainder or a wrong body length rejects the input.
                int nCheckSum = 0;
                for (int i = nBufferCtr; i < nInputLen; i++) nCheckSum += szCodedInput[i];
                if (nCheckLen1 == 0
                    || nCheckSum % nCheckLen1 != nCheckLen2
                    || (nInputLen - nBufferCtr) != nCheckLen1)
                    return false;
            }

            ch = '\0';
            nOutputCtr = 0;
            // The body was coded with a pass counter starting at 0, separately from the header, so
            // decoding restarts the counter here too.
            nPassCtr2 = 0;

            // Decoding stops quietly at the first incomplete group at the end of the input instead
            // of failing.
            for (; nBufferCtr < nInputLen; )
            {
                if (!UnCodeAlpha(out ch, ref nBufferCtr, szCodedInput, nInputLen, ref nPassCtr2, nPassLen, szCodePass))
                    break;
                szUnCodedOutput[nOutputCtr++] = ch;
            }

            // The body holds the escaped text, so unescaping here restores the original chars and
            // can only shorten the count.
            HTTPUnEscape2(szUnCodedOutput, ref nOutputCtr);

            nOutputLen = nOutputCtr;
            return true;
        }

        /// <summary>
        /// Holds the raw chars read while matching the function name. On a mismatch it also holds
        /// the rest of the stream.
        /// </summary>
        public string m_strLastParseStream;

        /////////////////////////////////////////////////////////////////////
        /// <summary>
        ///  read stream 
        /// </summary>
        public void ReadRestOfStream(Stream s, ref string strStream)
        {
            // Each byte becomes the char with the same value from 0 to 255; no text encoding is
            // applied.
            while(true)
            {
                int i = s.ReadByte ();
                if (i == -1)
                    break;
                strStream += (char)i;
            }
        }

        public bool parse_stream(
            string strFunctionName,
            Stream streamCodedInput,
            ref StringToStringDictionary mapParamToValue,
            bool bDecode,
            CodeType nType,
            string strLastDataName)
        {
            // Cleared first, so after a successful match it holds only the name prefix.
            m_strLastParseStream = "";

            int n = -1;
            mapParamToValue.Clear();

            // The stream must begin with the bytes of strFunctionName, each compared as a char. If
            // the stream ends early, the result is false and only the part read so far is
            // recorded.
            for (int nStrLen = strFunctionName.Length, j = 0; j < nStrLen; ++j)
            {
                n = streamCodedInput.ReadByte();
                if (n == -1)
                    return false;

                m_strLastParseStream += (char)n;

                if (strFunctionName[j] != (char)n)
                {
                    ReadRestOfStream(streamCodedInput, ref m_strLastParseStream);
                    return false;
                }
            }

            char[] szStream = null;
            int nStreamLength = 0;
            // A seekable stream sizes the buffer from its full Length, which includes the prefix
            // already read. Otherwise the buffer starts at 200 chars and grows by 200 as needed.
            int nPages = streamCodedInput.CanSeek ? (int)streamCodedInput.Length : 200;
            szStream = new char[nPages + 10];

            while (true)
            {
                n = streamCodedInput.ReadByte();
                if (n == -1)
                    break;
                // The buffer always has 10 spare slots beyond nPages, so the write at index nPages
                // still fits. Growing happens one byte later, when the count passes nPages.
                if (nStreamLength > nPages)
                {
                    char[] szStreamNew = new char[nPages + 200 + 10];
                    System.Array.Copy(
                        szStream, 0, szStreamNew, 0, nStreamLength);
                    nPages += 200;
                    szStream = szStreamNew;
                }

                szStream[nStreamLength] = (char)n;
                ++nStreamLength;
            }

            // The bytes, now stored as chars, go through the same path as input given in memory.
            return parse_stream(
                szStream,
                nStreamLength,
                ref mapParamToValue,
                bDecode,
                nType,
                strLastDataName);
        }

        public bool parse_stream(
            char[] szInput,
            int nInputLen,
            ref StringToStringDictionary mapParamToValue,
            bool bDecode,
            CodeType nType,
            string strLastDataName)
        {
            // The map is cleared before decoding, so a failed decode returns false with an empty
            // map.
            mapParamToValue.Clear();
            if (bDecode)
            {
                char[] szDataUnCoded = null;
                int nDataLen = 0;

                if (!UnCodeStream(
                    nType, szInput, nInputLen, ref szDataUnCoded, ref nDataLen))
                    return false;

                // After decoding, the plain query text replaces the coded input for parsing.
                szInput = szDataUnCoded;
                nInputLen = nDataLen;
            }

            bool bReturn = StringToMap(szInput, nInputLen, ref mapParamToValue, strLastDataName);

            return bReturn;
        }

        /// <summary>
        /// Splits "name=value&amp;..." into the map. Names and values are unescaped, '\r' and '\n'
        /// are dropped, and a later duplicate name overwrites an earlier one. When a name equals
        /// strLastDataName, everything after its '=' is stored verbatim with no unescaping and with
        /// any '&amp;' kept, and parsing stops there. This pairs with make_stream, which appends
        /// that last value unescaped.
        /// </summary>
        public bool StringToMap
           (char[] szInput,
            int nLen,
            ref StringToStringDictionary mapParamToValue,
            string strLastDataName)
        {
            int ctr = 0;
            int ch;

            int nName_Ctr = 0;

            int nValue_Ctr = 0;

            // The starting capacities each have 10 slots of slack, and both buffers grow by 200
            // when full.
            long nName_size = 256;
            char[] strName = new char[nName_size + 10];

            long nValue_size = 2000;
            char[] strValue = new char[nValue_size + 10];

            bool b_Stop = false;
            bool b_IsName = true;
            bool b_EndOfPair = false;

            String str1 = null;

            while (!b_Stop)
            {
                // Reaching the end forces a final flush, so the last pair is stored even with no
                // trailing '&'.
                if (ctr >= nLen)
                {
                    b_Stop = true;
                    b_EndOfPair = true;
                }
                else
                {
                    ch = szInput[ctr];
                    ctr++;

                    if (ch == '=')
                    {
                        b_IsName = false;

                        // The name is unescaped as soon as its '=' is seen, so the comparison with
                        // strLastDataName uses the decoded name.
                        HTTPUnEscape2(strName, ref nName_Ctr);

                        str1 = new string(strName, 0, nName_Ctr);

                        if (strLastDataName != null
                            && strLastDataName == str1)
                        {
                            // The rest of the input is taken verbatim, so '&', '=' and '%' inside
                            // this value survive unchanged.
                            string strRest = new string(szInput, ctr, nLen - ctr);
                            mapParamToValue[str1] = strRest;
                            nName_Ctr = 0;
                            nValue_Ctr = 0;
                            b_EndOfPair = false;
                            b_IsName = true;

                            ctr = nLen;
                            break;
                        }
                    }
                    else if (ch == '&')
                    {
                        b_EndOfPair = true;
                    }
                    else if (ch == '\r' || ch == '\n')
                    {
                        continue;
                    }
                    else
                    {
                        if (b_IsName)
                        {
                            if (nName_Ctr >= nName_size)
                            {
                                char[] strName_New = new char[nName_size + 200 + 10];
                                System.Array.Copy(strName, 0, strName_New, 0, nName_Ctr);
                                nName_size += 200;
                                strName = strName_New;
                            }
                            strName[nName_Ctr] = (char)ch;
                            nName_Ctr++;
                        }
                        else
                        {
                            if (nValue_Ctr >= nValue_size)
                            {
                                char[] strValue_New = new char[nValue_size + 200 + 10];
                                System.Array.Copy(strValue, 0, strValue_New, 0, nValue_Ctr);
                                nValue_size += 200;
                                strValue = strValue_New;
                            }
                            strValue[nValue_Ctr] = (char)ch;
                            nValue_Ctr++;
                        }
                    }
                }
                if (b_EndOfPair)
                {
                    HTTPUnEscape2(strValue, ref nValue_Ctr);

                    string str2 = new string(strValue, 0, nValue_Ctr);

                    // Pairs with no name are dropped. For example, the empty segment in "a=1&&b=2"
                    // and a pair like "=x" add nothing.
                    if (nName_Ctr != 0)
                        mapParamToValue[str1] = str2;

                    nName_Ctr = 0;
                    nValue_Ctr = 0;
                    b_EndOfPair = false;
                    b_IsName = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses name=value lines. '&amp;', '\r' and '\n' each end a pair, but only once a name
        /// has been collected, so blank lines add nothing. Tabs are dropped, and names and values
        /// are unescaped and then trimmed. For example, "a = 1\r\nb=2" gives a to "1" and b to "2".
        /// There is no raw-tail option.
        /// </summary>
        public bool StringToMap2(
            char[] szInput,
            int nLen,
            ref StringToStringDictionary mapParamToValue)
        {
            int ctr = 0;
            int ch;

            long nName_size = 256;
            char[] szName = new char[nName_size + 10];
            int nName_Ctr = 0;

            long nValue_size = 256;
            char[] szValue = new char[nValue_size + 10];
            int nValue_Ctr = 0;

            bool b_Stop = false;
            bool b_IsName = true;
            bool b_EndOfPair = false;

            while (!b_Stop)
            {
                if (ctr >= nLen)
                {
                    b_Stop = true;
                    b_EndOfPair = true;
                }
                else
                {
                    ch = szInput[ctr];
                    ctr++;

                    if (ch == '=')
                        b_IsName = false;
                    else if (ch == '&' || ch == '\r' || ch == '\n')
                    {
                        if (nName_Ctr > 0)
                            b_EndOfPair = true;
                    }
                    else if (ch == '\t')
                    {
                        continue;
                    }
                    else
                    {
                        if (b_IsName)
                        {
                            if (nName_Ctr >= nName_size)
                            {
                                char[] szName_New = new char[nName_size + 200 + 10];
                                System.Array.Copy(szName, 0, szName_New, 0, nName_Ctr);
                                nName_size += 200;
                                szName = szName_New;
                            }
                            szName[nName_Ctr] = (char)ch;
                            nName_Ctr++;
                        }
                        else
                        {
                            if (nValue_Ctr >= nValue_size)
                            {
                                char[] szValue_New = new char[nValue_size + 200 + 10];
                                System.Array.Copy(szValue, 0, szValue_New, 0, nValue_Ctr);
                                nValue_size += 200;
                                szValue = szValue_New;
                            }
                            szValue[nValue_Ctr] = (char)ch;
                            nValue_Ctr++;
                        }
                    }
                }
                if (b_EndOfPair)
                {
                    HTTPUnEscape2(szName, ref nName_Ctr);
                    HTTPUnEscape2(szValue, ref nValue_Ctr);


                    string strName = new string(szName, 0, nName_Ctr).Trim();
                    string strValue = new string(szValue, 0, nValue_Ctr).Trim();

                    if (nName_Ctr != 0)
                        mapParamToValue[strName] = strValue;

                    nName_Ctr = 0;
                    nValue_Ctr = 0;
                    b_EndOfPair = false;
                    b_IsName = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps a char to a code from 0 to 64, the inverse of UnCodeStep1. Any other char falls to
        /// 63, like '&amp;'. Only alphanumerics and '%' arrive here, because CodeStream escapes its
        /// input and the header holds only digits and 'X'.
        /// </summary>
        int CodeStep1(char ch)
        {
            int i;
            if ('A' <= ch && ch <= 'Z')
                i = ch - 'A';
            else if ('a' <= ch && ch <= 'z')
                i = ch - 'a' + 26;
            else if ('0' <= ch && ch <= '9')
                i = ch - '0' + 52;
            else
                switch (ch)
                {
                    case '=':
                        i = 64;
                        break;
                    case '&':
                        i = 63;
                        break;
                    case '%':
                        i = 62;
                        break;
                    default:
                        i = 63;
                        break;
                }

            return i;
        }

        /// <summary>
        /// Maps 0..61 to A-Z, a-z and 0-9. Callers keep the code in that range.
        /// </summary>
        char CodeStep2(int nCode)
        {
            if (0 <= nCode && nCode <= 25)
                return (char)('A' + nCode);
            else if (26 <= nCode && nCode <= 51)
                return (char)('a' + nCode - 26);
            else
                return (char)('0' + nCode - 52);
        }

        /// <summary>
        /// Writes one char as a random lead char, then 0 to 2 random filler chars (the lead's code
        /// mod 3), then two chars whose codes add up to the shifted code. Each input char therefore
        /// takes 3 to 5 output chars, which is why the callers size their buffers at ten times the
        /// input.
        /// </summary>
        void CodeAlpha(char ch,
            char[] szBuffer, ref int nBufferCtr,
            ref int nPassCtr, int nPassLen, string szCodePass)
        {
            int i, nRandomLen = 0, nRandom = 0;
            nRandom = m_rd.Next(62);

            szBuffer[nBufferCtr] = CodeStep2(nRandom);
            nBufferCtr++;
            nRandomLen = nRandom % 3;

            for (i = 0; i < nRandomLen; ++i)
            {
                nRandom = m_rd.Next(62);

                szBuffer[nBufferCtr] = CodeStep2(nRandom);

                nBufferCtr++;
            }

            int nCode;
            nCode = CodeStep1(ch);

            // Adding the pass char and taking mod 65 gives a code from 0 to 64, which decoding
            // undoes by subtraction.
            if (nPassCtr < nPassLen)
                nCode = (nCode + szCodePass[nPassCtr++]) % 65;
            else
            {
                nPassCtr = 0;
                nCode = (nCode + szCodePass[nPassCtr++]) % 65;
            }

            // Codes 0 and 1 are written as the fixed pairs 0+0 and 0+1.
            if (nCode == 0)
            {
                szBuffer[nBufferCtr] = 'A';
                nBufferCtr++;
                szBuffer[nBufferCtr] = 'A';
                nBufferCtr++;
                return;
            }
            if (nCode == 1)
            {
                szBuffer[nBufferCtr] = 'A';
                nBufferCtr++;
                szBuffer[nBufferCtr] = 'B';
                nBufferCtr++;
                return;
            }

            // Picks a random first part i in [0, min(nCode, 61)) and retries until the second part
            // is at most 61, so both parts map to alphanumeric chars. For example, 41 can be split
            // as 10+31, giving 'K' and 'f'. For 64, i must be at least 3.
            do
            {
                i = m_rd.Next(nCode < 61 ? nCode : 61);
                nRandom = nCode - i;
            }
            while (nRandom >= 62);

            szBuffer[nBufferCtr] = CodeStep2(i);
            nBufferCtr++;

            szBuffer[nBufferCtr] = CodeStep2(nRandom);
            nBufferCtr++;
        }

        public bool CodeStream(
            CodeType nType,
            char[] szUnCodedInput, int nInputLen,
            ref char[] szCodedOutput,
            ref int nOutputLen)
        {
            nOutputLen = 0;
            char[] szUnCodedInput2 = null;
            int nInput2Len = 0;

            // Escaping first leaves only alphanumerics and '%', the chars CodeStep1 maps one to
            // one.
            HTTPEscape(szUnCodedInput, nInputLen
                , ref szUnCodedInput2, ref nInput2Len);

            int i;

            int nPassLen = 0;
            string szCodePass;

            if (nType == CodeType.V8)
                nPassLen = g_szCodePass_V8.Length;
            else if (nType == CodeType.V8s)
                nPassLen = g_szCodePass_V8s.Length;
            else
                nPassLen = g_szCodePass.Length;

            if (nType == CodeType.V8)
                szCodePass = g_szCodePass_V8;
            else if (nType == CodeType.V8s)
                szCodePass = g_szCodePass_V8s;
            else
                szCodePass = g_szCodePass;

            // Each escaped char takes at most 5 coded chars, so ten times the length is room
            // enough.
            char[] szBuffer = new char[nInput2Len * 10];
            int nPassCtr = 0;

            int nBufferCtr = 0;

            for (i = 0; i < nInput2Len; ++i)
            {
                CodeAlpha(szUnCodedInput2[i],
                    szBuffer, ref nBufferCtr,
                    ref nPassCtr, nPassLen, szCodePass);
            }

            int nTotalBufferCtr = nBufferCtr;

            // Only empty input reaches this, since every input char writes at least three chars.
            if (nTotalBufferCtr == 0)
                return false;

            if (nType == CodeType.V8 || nType == CodeType.V8s)
            {
                int nCheckSum = 0;
                for (i = 0; i < nTotalBufferCtr; i++) nCheckSum += szBuffer[i];

                // The header is "lengthXchecksumX" for the coded body. For example, a 45-char body
                // summing to 3167 gives "45X17X". It is coded with a fresh pass counter and placed
                // before the body.
                string strCheck = nTotalBufferCtr.ToString()
                    + "X" + (nCheckSum % nTotalBufferCtr).ToString() + "X";

                nPassCtr = 0;
                char[] szCheck = new char[strCheck.Length * 10];
                nBufferCtr = 0;

                for (i = 0; i < strCheck.Length; i++)
                {
                    CodeAlpha(strCheck[i],
                        szCheck, ref nBufferCtr,
                        ref nPassCtr, nPassLen, szCodePass);
                }

                int nCheckLen = nBufferCtr;

                szCodedOutput = new char[nCheckLen + nTotalBufferCtr];
                System.Array.Copy(szCheck, 0, szCodedOutput, 0, nCheckLen);
                System.Array.Copy(szBuffer, 0, szCodedOutput, nCheckLen, nTotalBufferCtr);

                nOutputLen = nCheckLen + nTotalBufferCtr;
            }
            else
            {
                // The buffer is returned as allocated and is longer than the coded text, so
                // callers must use nOutputLen.
                szCodedOutput = szBuffer;
                nOutputLen = nTotalBufferCtr;
            }

            return true;
        }

        public void HTTPEscape(char[] szInput, int nInputLen,
            ref char[] szOutput, ref int nOutputLen)
        {
            string strTestData = new string(szInput, 0, nInputLen);

            string strEscape = HTTPEscape(strTestData);

            nOutputLen = strEscape.Length;
            szOutput = strEscape.ToCharArray(0, nOutputLen);

            return;
        }

        /// <summary>
        /// Keeps A-Z, a-z and 0-9 and writes every other char as %XX (version 0) or %XXXX. For
        /// example, "a b" under version 0 becomes "a%20b". No output array is made until the first
        /// char that needs escaping.
        /// </summary>
        public string HTTPEscape(string strSrc)
        {
            int nDestLen = strSrc.Length;
            char[] strDest = null;
            char[] digits = new char[4];
            bool bEscape = false;
            int j = 0;

            for (int i = 0; i < nDestLen; i++)
            {
                char ch = strSrc[i];
                if (
                        (ch >= 'A' && ch <= 'Z') ||
                        (ch >= 'a' && ch <= 'z') ||
                        (ch >= '0' && ch <= '9')
                    )
                {
                    // Until escaping starts, j only counts the kept chars. The prefix is copied
                    // when the array is created, so j already points past it.
                    if (bEscape)
                        strDest[j] = ch;
                    j++;
                    continue;
                }
                else
                {
                    if (!bEscape)
                    {
                        // Allows the worst case in which every remaining char expands, since each
                        // one adds at most 4 chars and 5 are allowed for each.
                        strDest = new char[nDestLen + (nDestLen - i) * 5 + 1];
                        for (int i2 = 0; i2 < i; i2++)
                            strDest[i2] = strSrc[i2];
                        bEscape = true;
                    }
                    if (m_nVersion == 0)
                    {
                        c2x_V0(ch, digits);
                        strDest[j++] = '%';
                        strDest[j++] = digits[0];
                        strDest[j++] = digits[1];
                    }
                    else
                    {
                        c2x(ch, digits);
                        strDest[j++] = '%';
                        strDest[j++] = digits[0];
                        strDest[j++] = digits[1];
                        strDest[j++] = digits[2];
                        strDest[j++] = digits[3];
                    }
                }
            }

            // Input with nothing to escape is returned as the same string.
            if (!bEscape)
                return strSrc;
            strDest[j] = '\0';
            strSrc = new string(strDest, 0, j);
            return strSrc;
        }
        public bool make_stream(
            ref StringToStringDictionary mapParamToValue,
            ref char[] szOutput, ref int nOutputLen,
            bool bCode, CodeType nType,
            string strLastDataName,
            string strLastDataValue)
        {
            int i;

            // Entries are read through the dictionary enumerator, with each key and value cast to
            // string, and written in the order it yields them.
            int nMapCount = mapParamToValue.Count;
            IDictionaryEnumerator i1 = mapParamToValue.GetEnumerator();

            i1.Reset();

            i = 0;
            while (i1.MoveNext())
            {
                i += ((string)i1.Key).Length + ((string)i1.Value).Length + 2;
            }

            if (strLastDataName != null && strLastDataValue != null)
            {
                i += strLastDataName.Length + strLastDataValue.Length + 2;
            }

            // An escaped character takes 3 characters (%XX), or 5 (%XXXX) after version 0.
            char[] szBuffer = new char[i * (m_nVersion == 0 ? 3 : 5) + 5];

            int nBufferCtr = 0;

            i = 0;
            int nLen = 0;

            i1.Reset();

            string str;
            while (i1.MoveNext())
            {
                // '&' is written before every pair except the first.
                if (nBufferCtr != 0)
                {
                    szBuffer[nBufferCtr] = '&';
                    nBufferCtr++;
                }

                str = (string)i1.Key;
                str = HTTPEscape(str);
                nLen = str.Length;

                str.CopyTo(0, szBuffer, nBufferCtr, nLen);
                nBufferCtr += nLen;

                szBuffer[nBufferCtr] = '=';
                nBufferCtr++;

                str = (string)i1.Value;
                str = HTTPEscape(str);
                nLen = str.Length;

                str.CopyTo(0, szBuffer, nBufferCtr, nLen);
                nBufferCtr += nLen;
            }

            // The extra pair always comes last. Its name is escaped but its value is copied
            // verbatim, which StringToMap takes back raw when given the same strLastDataName.
            if (strLastDataName != null && strLastDataValue != null)
            {
                if (nBufferCtr != 0)
                {
                    szBuffer[nBufferCtr] = '&';
                    nBufferCtr++;
                }

                str = HTTPEscape(strLastDataName);
                nLen = str.Length;

                str.CopyTo(0, szBuffer, nBufferCtr, nLen);
                nBufferCtr += nLen;

                szBuffer[nBufferCtr] = '=';
                nBufferCtr++;

                str = strLastDataValue;
                nLen = str.Length;

                str.CopyTo(0, szBuffer, nBufferCtr, nLen);
                nBufferCtr += nLen;
            }


            if (bCode)
            {
                // CodeStream escapes the whole query again, so its '%', '&' and '=' are escaped
                // once more before coding. UnCodeStream's final unescape restores the query, and
                // StringToMap then unescapes the names and values.
                CodeStream(nType, szBuffer, nBufferCtr, ref szOutput, ref nOutputLen);
            }
            else
            {
                szOutput = new char[nBufferCtr];
                System.Array.Copy(szBuffer, 0, szOutput, 0, nBufferCtr);
                nOutputLen = nBufferCtr;
            }

            return true;
        }

        /// <summary>
        /// Adds the value of g_szCodePass[j] to each char. The cast back to char wraps any sum
        /// above 0xFFFF, and DeCode_CaesarShift reverses it by subtraction.
        /// </summary>
        public string Code_CaesarShift(string strData)
        {
            int nLen = strData.Length;
            char[] strCoded = new char[nLen];

            int j = 0;
            int nPassLen = g_szCodePass.Length;

            for (int i = 0; i < nLen; i++)
            {
                if (j >= nPassLen)
                    j = 0;

                strCoded[i] = (char)(strData[i] + g_szCodePass[j]);
            }

            // The maximum capacity leaves one spare slot beyond the text, which also keeps empty
            // input valid.
            StringBuilder sb = new StringBuilder(nLen, nLen + 1);
            sb.Insert(0, strCoded, 0, nLen);

            return sb.ToString();
        }
        public string DeCode_CaesarShift(string strData)
        {
            int nLen = strData.Length;
            char[] strCoded = new char[nLen];

            int j = 0;
            int nPassLen = g_szCodePass.Length;

            for (int i = 0; i < nLen; i++)
            {
                if (j >= nPassLen)
                    j = 0;

                // The subtraction wraps below zero through the char cast, mirroring the wrap in
                // Code_CaesarShift.
                strCoded[i] = (char)(strData[i] - g_szCodePass[j]);
            }

            StringBuilder sb = new StringBuilder(nLen, nLen + 1);
            sb.Insert(0, strCoded, 0, nLen);

            return sb.ToString();
        }
    }

}
