/*
 * Round-trips licence files through PSIMLicenseFile's writers and readers, with each test in its
 * own temporary folder. Files from WriteFile, WriteFile_Version6 and Write_JavaServer_LicenseFile
 * are read back with ReadFile or ReadLicenseFile. The tests check the serial, the map entries and
 * the version string each reader reports, and which inputs the readers turn down.
 */
using System;
using System.IO;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    // L1: the licence files, all in a temp folder.
    public class LicenseFileTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each test its own folder, because xUnit builds a fresh
        /// instance for every test. The constructor creates the folder and Dispose deletes it with
        /// its contents.
        /// </summary>
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "lic" + Guid.NewGuid().ToString("N"));

        public LicenseFileTests() { Directory.CreateDirectory(m_strDir); }
        public void Dispose() { Directory.Delete(m_strDir, true); }

        static StringToStringDictionary Map()
        {
            // The Name value holds '&', '=' and '%', so an equal value after the round trip shows
            // these characters survive the file format. LN is "FF" so the hex-to-decimal turn can
            // be checked.
            var map = new StringToStringDictionary();
            map.Add("DB", "LICDB7");
            map.Add("LN", "FF");
            map.Add("Name", "A & B = 100%");
            return map;
        }

        [Fact]
        public void WriteFile_then_ReadFile_gives_the_map_and_serial_back()
        {
            string strPath = Path.Combine(m_strDir, "a.lic");
            var map = Map();
            int nSN = 123456;
            Assert.True(PSIMLicenseFile.WriteFile(strPath, ref map, ref nSN));

            StringToStringDictionary mapRead = null;
            int nSNRead = 0;
            Assert.True(PSIMLicenseFile.ReadFile(strPath, ref mapRead, ref nSNRead));
            Assert.Equal(123456, nSNRead);
            Assert.Equal(3, mapRead.Count);
            Assert.Equal("LICDB7", mapRead["DB"]);
            Assert.Equal("A & B = 100%", mapRead["Name"]);

            // ReadLicenseFile reads the same file, with LN turned from hex to decimal.
            string strVersion = "";
            int nSets = 0;
            StringToStringDictionary map2 = null;
            Assert.True(PSIMLicenseFile.ReadLicenseFile(strPath, ref strVersion, ref nSets, ref mapRead, ref map2, ref nSNRead));
            Assert.Equal("E08.00", strVersion);
            Assert.Equal(1, nSets);
            // Read as hex, "FF" is 15*16+15 = 255.
            Assert.Equal("255", mapRead["LN"]);
        }

        [Fact]
        public void WriteFile_Version6_is_read_back_with_the_fields_of_WriteSN2Text()
        {
            string strPath = Path.Combine(m_strDir, "b.lic");
            // Serial 255 comes back both as the serial out-parameter and as LN. This writer's
            // files are reported as "E06.00" rather than "E08.00".
            Assert.True(PSIMLicenseFile.WriteFile_Version6(strPath, 255, 3, 2, 4, (int)VersionType.Pro));
            string strVersion = "";
            int nSets = 0, nSN = 0;
            StringToStringDictionary map1 = null, map2 = null;
            Assert.True(PSIMLicenseFile.ReadLicenseFile(strPath, ref strVersion, ref nSets, ref map1, ref map2, ref nSN));
            Assert.Equal("E06.00", strVersion);
            Assert.Equal(255, nSN);
            Assert.Equal("NEW", map1["00"]);
            Assert.Equal("255", map1["LN"]);
            Assert.Equal("30002", map1["version"]);
            Assert.Equal("", map1["password"]);
            Assert.Equal("4", map1["gp"]);
            Assert.Equal("REGULAR", map1["VersionType"]);

            string strText = "";
            PSIMLicenseFile.WriteSN2Text(255, 3, 2, 4, (int)VersionType.Standard, ref strText);
            // WriteSN2Text gives the same fields as one string, each ended by ';'. Here 255
            // appears in hex as "FF", and Standard gives "TRIAL" where Pro gave "REGULAR".
            Assert.Equal("NEW;FF;30002;;4;TRIAL;", strText);
        }

        [Fact]
        public void The_java_server_licence_is_read_back_as_ServerLicense()
        {
            string strPath = Path.Combine(m_strDir, "c.lic");
            // The text is name=value pairs joined by '&'. ReadLicenseFile returns each pair in
            // map1, keeps the space in "a b", and reports the version as "ServerLicense".
            Assert.True(PSIMLicenseFile.Write_JavaServer_LicenseFile(strPath, "SN=5501&Users=5&Note=a b"));
            string strVersion = "";
            int nSets = 0, nSN = 0;
            StringToStringDictionary map1 = null, map2 = null;
            Assert.True(PSIMLicenseFile.ReadLicenseFile(strPath, ref strVersion, ref nSets, ref map1, ref map2, ref nSN));
            Assert.Equal("ServerLicense", strVersion);
            Assert.Equal("5501", map1["SN"]);
            Assert.Equal("5", map1["Users"]);
            Assert.Equal("a b", map1["Note"]);
        }

        [Fact]
        public void ReadFile_refuses_an_E06_file_a_short_file_and_a_missing_file()
        {
            string strPath6 = Path.Combine(m_strDir, "d.lic"), strShort = Path.Combine(m_strDir, "e.lic");
            PSIMLicenseFile.WriteFile_Version6(strPath6, 255, 3, 2, 4, (int)VersionType.Pro);
            // The file holds only the three-character "E08" tag and nothing after it.
            File.WriteAllText(strShort, "E08");
            StringToStringDictionary map = null;
            int nSN = 0;
            // ReadFile refuses the E06 file that ReadLicenseFile accepts, and a missing path
            // returns false rather than throwing.
            Assert.False(PSIMLicenseFile.ReadFile(strPath6, ref map, ref nSN));
            Assert.False(PSIMLicenseFile.ReadFile(strShort, ref map, ref nSN));
            Assert.False(PSIMLicenseFile.ReadFile(Path.Combine(m_strDir, "none.lic"), ref map, ref nSN));
            string strVersion = "";
            int nSets = 0;
            StringToStringDictionary map2 = null;
            Assert.False(PSIMLicenseFile.ReadLicenseFile(strShort, ref strVersion, ref nSets, ref map, ref map2, ref nSN));
        }
    }
}
