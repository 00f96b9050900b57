/*
 * Builds and checks 32-bit serial numbers. Each serial scatters a 16-bit counter, a 4-bit database
 * index, random filler bits and a fixed pattern across its bits. GenerateNewSerialNumber places
 * the bits that GetCounterFromSerialNumber and GetdbIndexFromSerialNumber read back. The database
 * index comes from static round-robin state that every instance shares, seeded at random by the
 * first constructor. GenerateNewSSN copies three serial bits into the SSN so that IsValidSSN can
 * tie an SSN to its serial.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Data.SqlClient;

namespace MyUtilSpace
{
    public class SoftkeySerialNumber
    {
        public SoftkeySerialNumber()
        {
            // Only the first instance picks a start index, while m_nDbIndex is still -1; later
            // instances keep the rotating value. The seed is the clock's low 32 bits and the start
            // lands in 0..5.
            if (m_nDbIndex == -1)
	        {
                System.Random rnd = new System.Random((int)System.DateTime.Now.Ticks);
                m_nDbIndex = rnd.Next(m_nMaxDbIndex);
	        }
        }

        /// <summary>
        /// Shared next database index for GenerateNewSerialNumber; -1 means no constructor has
        /// seeded it yet.
        /// </summary>
        public static int m_nDbIndex = -1;
        /// <summary>
        /// Indices run 0..m_nMaxDbIndex-1, and the serial holds them in four bits.
        /// </summary>
        public static int m_nMaxDbIndex = 6;

        /// <summary>
        /// Gathers the 16 scattered bits back into the counter, inverting the placement in
        /// GenerateNewSerialNumber; e.g. serial bits 0x41614 give 0x3E8 = 1000.
        /// </summary>
        public uint GetCounterFromSerialNumber (uint nSN)
        {
            uint counter = (uint) 0;

            counter |= (uint) (((nSN & (uint) 0x10000000) != (uint) 0) ? 0x0001 : 0);
            counter |= (uint) (((nSN & (uint) 0x04000000) != (uint) 0) ? 0x0002 : 0);
            counter |= (uint) (((nSN & (uint) 0x00100000) != (uint) 0) ? 0x0004 : 0);
            counter |= (uint) (((nSN & (uint) 0x00040000) != (uint) 0) ? 0x0008 : 0);

            counter |= (uint) (((nSN & (uint) 0x00008000) != (uint) 0) ? 0x0010 : 0);
            counter |= (uint) (((nSN & (uint) 0x00001000) != (uint) 0) ? 0x0020 : 0);
            counter |= (uint) (((nSN & (uint) 0x00000400) != (uint) 0) ? 0x0040 : 0);
            counter |= (uint) (((nSN & (uint) 0x00000010) != (uint) 0) ? 0x0080 : 0);

            counter |= (uint) (((nSN & (uint) 0x00000004) != (uint) 0) ? 0x0100 : 0);
            counter |= (uint) (((nSN & (uint) 0x00000200) != (uint) 0) ? 0x0200 : 0);
            counter |= (uint) (((nSN & (uint) 0x00000800) != (uint) 0) ? 0x0400 : 0);
            counter |= (uint) (((nSN & (uint) 0x00002000) != (uint) 0) ? 0x0800 : 0);

            counter |= (uint) (((nSN & (uint) 0x00010000) != (uint) 0) ? 0x1000 : 0);
            counter |= (uint) (((nSN & (uint) 0x00080000) != (uint) 0) ? 0x2000 : 0);
            counter |= (uint) (((nSN & (uint) 0x02000000) != (uint) 0) ? 0x4000 : 0);
            counter |= (uint) (((nSN & (uint) 0x08000000) != (uint) 0) ? 0x8000 : 0);

            return counter;
        }


        /// <summary>
        /// Reads bits 0..3 of the index from serial bits 0x20000, 0x20, 0x1000000 and 0x4000, where
        /// GenerateNewSerialNumber writes them; e.g. 0x20 and 0x4000 set give 2|8 = 10.
        /// </summary>
        public int GetdbIndexFromSerialNumber(int nSN)
        {
            int db = 0;

            db |= (((nSN & 131072) != 0) /*0x20000*/ ? 0x0001 : 0);
            db |= (((nSN & 32) != 0) /*0x00000020*/ ? 0x0002 : 0);
            db |= (((nSN & 16777216) != 0) /*0x1000000*/ ? 0x0004 : 0);
            db |= (((nSN & 16384) != 0) /*0x4000*/ ? 0x0008 : 0);

            return db;
        }


        /// <summary>
        /// Requires the counter to be in 1000..32000 and, among the bits of 0xC000CA, exactly those
        /// of 0x8000C8 to be set. Both generator branches produce that pattern, so validity then
        /// depends on the counter passed in.
        /// </summary>
        public bool IsValidSN(uint nSN)
        {
            uint counter = GetCounterFromSerialNumber(nSN);
            if ((1000 <= counter) && (counter <= 32000) && ((nSN & 0xC000CA) == 0x8000C8))
                return true;
            return false;
        }

        public bool IsSN_Type2(uint nSN)
        {
            if ((nSN & 0x2000000) == 0x2000000)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns n1 if any bit of nTest is set in nValue, else n2.
        /// </summary>
        private uint IfElse (uint nValue, uint nTest, uint n1, uint n2)
        {
            return ((nValue & nTest) != 0) ? n1 : n2;
        }

        /// <summary>
        /// Starts from a fixed mask chosen by bDSIM, then adds license-type bits, random filler,
        /// the low 16 counter bits and the next database index. Counter bits above 0xFFFF are
        /// dropped, and a negative nCounter1 makes Convert.ToUInt32 throw OverflowException.
        /// Example: 1000 (0x3E8) adds serial bits 0x40000, 0x1000, 0x400, 0x10, 0x4 and 0x200.
        /// </summary>
        public uint GenerateNewSerialNumber (bool bDSIM, int nCounter1, int nLicenseType)
        {
            uint nSN = Convert.ToUInt32(nCounter1);

            uint nMask = 0;

            if (bDSIM)
            {
                nMask = 0x8000C8;
                if ((nLicenseType & 1) != 0)
                    nMask |= 0x1;

                if ((nLicenseType & 2) != 0)
                {
                    nMask |= 0x02000000;
                }
            }
            else
                nMask = 0x408000C8;

            // One clock-seeded generator yields four random bytes; each is shifted to a byte
            // position and masked so only that branch's filler bits survive.
            System.Random rnd = new System.Random((int)System.DateTime.Now.Ticks);
            uint rnd1 = (uint)(rnd.Next(256));
            rnd1 <<= 24;

            if (bDSIM)
                nMask |= rnd1 & 0x20000000;
            else
                nMask |= rnd1 & 0x01000000;


            rnd1 = (uint)(rnd.Next(256));
            rnd1 <<= 16;

            if (bDSIM)
                nMask |= rnd1 & 0x00220000;
            else
                nMask |= rnd1 & 0x00200000;

            rnd1 = (uint)(rnd.Next(256));
            rnd1 <<= 8;

            if (bDSIM)
                nMask |= rnd1 & 0x4100;
            else
                nMask |= rnd1 & 0x0100;

            rnd1 = (uint)(rnd.Next(256));

            if (bDSIM)
                nMask |= rnd1 & 0x20;
            else
                nMask |= rnd1 & 0x01;

            // Each counter bit moves to a fixed serial bit; GetCounterFromSerialNumber reads these
            // positions in reverse.
            nMask |= IfElse(nSN, 0x0001, (uint)0x10000000, (uint)0);    //1
            nMask |= IfElse(nSN, 0x0002, (uint)0x04000000, (uint)0);    //2
            nMask |= IfElse(nSN, 0x0004, (uint)0x00100000, (uint)0);    //4
            nMask |= IfElse(nSN, 0x0008, (uint)0x00040000, (uint)0);    //8

            nMask |= IfElse(nSN, 0x0010, (uint)0x00008000, (uint)0);    //16
            nMask |= IfElse(nSN, 0x0020, (uint)0x00001000, (uint)0);    //32
            nMask |= IfElse(nSN, 0x0040, (uint)0x00000400, (uint)0);    //64
            nMask |= IfElse(nSN, 0x0080, (uint)0x00000010, (uint)0);    //128

            nMask |= IfElse(nSN, 0x0100, (uint)0x00000004, (uint)0);     //256
            nMask |= IfElse(nSN, 0x0200, (uint)0x00000200, (uint)0);     //512
            nMask |= IfElse(nSN, 0x0400, (uint)0x00000800, (uint)0);     //1024
            nMask |= IfElse(nSN, 0x0800, (uint)0x00002000, (uint)0);     //2048

            nMask |= IfElse(nSN, 0x1000, (uint)0x00010000, (uint)0);    //4096
            nMask |= IfElse(nSN, 0x2000, (uint)0x00080000, (uint)0);    //8192
            nMask |= IfElse(nSN, 0x4000, (uint)0x02000000, (uint)0);    //16384
            nMask |= IfElse(nSN, 0x8000, (uint)0x08000000, (uint)0);    //32768

            //Choose a random database and add it's index number to the serial number.
            int nDbIndex = m_nDbIndex % m_nMaxDbIndex;
            // Uses the current shared index, then advances it modulo m_nMaxDbIndex so successive
            // serials cycle through databases; e.g. a start of 4 gives 4, 5, 0, 1.
            ++m_nDbIndex;
            m_nDbIndex %= m_nMaxDbIndex;

            // Index bits 1, 2, 4 and 8 go to serial bits 0x20000, 0x20, 0x1000000 and 0x4000.
            nMask |= Convert.ToUInt32((nDbIndex & 01) != 0 ? 0x20000 : 0);
            nMask |= Convert.ToUInt32((nDbIndex & 02) != 0 ? 0x00000020 : 0);
            nMask |= Convert.ToUInt32((nDbIndex & 04) != 0 ? 0x1000000 : 0);
            nMask |= Convert.ToUInt32((nDbIndex & 0x08) != 0 ? 0x4000 : 0);


            return nMask;
        }
        ///////////

        public int GetCounterFromSSN(int nSSN, int nSN)
        {
            // Rebuilds the 16-bit counter from the SSN positions that GenerateNewSSN writes; e.g.
            // SSN 0x2042 gives counter 1, because bit 0x40 maps to 0x0001.
            int nCounter = 0;

            nCounter |= (((nSSN & 0x40) != 0) ? 0x0001 : 0);
            nCounter |= (((nSSN & 0x10) != 0) ? 0x0002 : 0);
            nCounter |= (((nSSN & 0x80) != 0) ? 0x0004 : 0);
            nCounter |= (((nSSN & 0x04) != 0) ? 0x0008 : 0);

            nCounter |= (((nSSN & 0x01) != 0) ? 0x0010 : 0);
            nCounter |= (((nSSN & 0x400) != 0) ? 0x0020 : 0);
            nCounter |= (((nSSN & 0x100) != 0) ? 0x0040 : 0);
            nCounter |= (((nSSN & 0x1000) != 0) ? 0x0080 : 0);

            nCounter |= (((nSSN & 0x800) != 0) ? 0x0100 : 0);
            nCounter |= (((nSSN & 0x4000) != 0) ? 0x0200 : 0);
            nCounter |= (((nSSN & 0x8000) != 0) ? 0x0400 : 0);
            nCounter |= (((nSSN & 0x80000) != 0) ? 0x0800 : 0);

            nCounter |= (((nSSN & 0x40000) != 0) ? 0x1000 : 0);
            nCounter |= (((nSSN & 0x200000) != 0) ? 0x2000 : 0);
            nCounter |= (((nSSN & 0x800000) != 0) ? 0x4000 : 0);
            nCounter |= (((nSSN & 0x400000) != 0) ? 0x8000 : 0);

            return nCounter;
        }


        /// <summary>
        /// Requires SSN bits 0x2, 0x8 and 0x20 to equal serial bits 0x8, 0x1000 and 0x40, which
        /// binds the SSN to the serial it came from.
        /// </summary>
        public bool IsValidSSN(int nSSN, int nSN)
        {
            int nValue1, nValue2;

            int nCounter = GetCounterFromSSN(nSSN, nSN);
            // The counter comes from 16 bits, so only counter 0 fails here, including the 0 that
            // GenerateNewSSN returns for a wide counter.
            if ((nCounter < 1) || (nCounter > 65535))
                return false;

            nValue1 = (((nSN & 8) != 0) ? 1 : 0);
            nValue2 = (((nSSN & 2) != 0) ? 1 : 0);
            if (nValue1 != nValue2)
                return false;


            nValue1 = (((nSN & 0x1000) != 0) ? 1 : 0);
            nValue2 = (((nSSN & 8) != 0) ? 1 : 0);
            if (nValue1 != nValue2)
                return false;


            nValue1 = (((nSN & 0x40) != 0) ? 1 : 0);
            nValue2 = (((nSSN & 0x20) != 0) ? 1 : 0);
            if (nValue1 != nValue2)
                return false;


            return true;
        }


        public int GenerateNewSSN(int nSN, int nCounter)
        {
            // A counter wider than 16 bits yields 0, which IsValidSSN rejects.
            if ((nCounter & ~0xFFFF) != 0)
                return 0;

            // Fixed bit 0x2000, plus serial bits 0x8, 0x1000 and 0x40 copied to 0x2, 0x8 and 0x20.
            // Example: a serial with 0x8 set and counter 1 gives 0x2000|0x2|0x40 = 0x2042.
            int nSSN = 0x2000;

            nSSN |= (((nSN & 0x8) != 0) ? 0x0002 : 0);
            nSSN |= (((nSN & 0x1000) != 0) ? 0x0008 : 0);
            nSSN |= (((nSN & 0x40) != 0) ? 0x0020 : 0);

            nSSN |= (((nCounter & 0x01) != 0) ? 0x0040 : 0);
            nSSN |= (((nCounter & 0x02) != 0) ? 0x0010 : 0);
            nSSN |= (((nCounter & 0x04) != 0) ? 0x0080 : 0);
            nSSN |= (((nCounter & 0x08) != 0) ? 0x0004 : 0);

            nSSN |= (((nCounter & 0x10) != 0) ? 0x0001 : 0);
            nSSN |= (((nCounter & 0x20) != 0) ? 0x0400 : 0);
            nSSN |= (((nCounter & 0x40) != 0) ? 0x0100 : 0);
            nSSN |= (((nCounter & 0x80) != 0) ? 0x1000 : 0);

            nSSN |= (((nCounter & 0x100) != 0) ? 0x0800 : 0);
            nSSN |= (((nCounter & 0x200) != 0) ? 0x4000 : 0);
            nSSN |= (((nCounter & 0x400) != 0) ? 0x8000 : 0);
            nSSN |= (((nCounter & 0x800) != 0) ? 0x80000 : 0);

            nSSN |= (((nCounter & 0x1000) != 0) ? 0x40000 : 0);
            nSSN |= (((nCounter & 0x2000) != 0) ? 0x200000 : 0);
            nSSN |= (((nCounter & 0x4000) != 0) ? 0x800000 : 0);
            nSSN |= (((nCounter & 0x8000) != 0) ? 0x400000 : 0);

            nSSN |= (((nCounter & 0x10000) != 0) ? 0x01000000 : 0);
            nSSN |= (((nCounter & 0x20000) != 0) ? 0x02000000 : 0);
            nSSN |= (((nCounter & 0x40000) != 0) ? 0x04000000 : 0);
            nSSN |= (((nCounter & 0x80000) != 0) ? 0x08000000 : 0);

            nSSN |= (((nCounter & 0x100000) != 0) ? 0x10000000 : 0);
            nSSN |= (((nCounter & 0x200000) != 0) ? 0x20000000 : 0);
            nSSN |= (((nCounter & 0x400000) != 0) ? 0x40000000 : 0);
            nSSN |= (((nCounter & 0x800000) != 0) ? int.MinValue : 0);

            return nSSN;
        }
    }
}
