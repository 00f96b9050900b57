using System;
using System.IO;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    public class LicenseFileTests : IDisposable
    {
        private readonly string m_strDir = Path.Combine(Path.GetTempPath(), "lic" + Guid.NewGuid().ToString("N"));

        public LicenseFileTests() { Directory.CreateDirectory(m_strDir); }
        public void Dispose() { Directory.Delete(m_strDir, true); }

        [Fact]
        public void WriteFile_then_ReadFile_gives_the_map_and_serial_back()
        {
            string strPath = Path.Combine(m_strDir, "a.lic");
            var map = new StringToStringDictionary();
            map.Add("DB", "LICDB7");
            map.Add("LN", "FF");
            map.Add("Name", "A & B = 100%");
            int nSN = 123456;
            Assert.True(PSIMLicenseFile.WriteFile(strPath, ref map, ref nSN));

            StringToStringDictionary mapRead = null;
            int nSNRead = 0;
            Assert.True(PSIMLicenseFile.ReadFile(strPath, ref mapRead, ref nSNRead));
            Assert.Equal(123456, nSNRead);
            Assert.Equal(3, mapRead.Count);
            Assert.Equal("LICDB7", mapRead["DB"]);
            Assert.Equal("A & B = 100%", mapRead["Name"]);
        }
    }
}
