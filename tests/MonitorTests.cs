using System;
using System.Collections;
using MyUtilSpace;
using Xunit;

namespace Tests
{
    public class MonitorTests
    {
        [Fact]
        public void LoadModulesNames_reads_ProductTable_from_the_hosted_database()
        {
            string strDb = HostedDb.NewDb();
            HostedDb.Run(strDb, "INSERT INTO ProductTable VALUES (1, @p0, '9.1.2', 0, 0), (2, @p1, '1.0', 1, 7);", "Core", "Thermal");
            Assert.True(ModulesBitArray.LoadModulesNames(true, strDb, ""));
            Assert.Equal("Core", ModulesBitArray.m_ModuleNames[0]);
            Assert.Equal("Thermal", ModulesBitArray.m_ModuleNames[7]);
        }
    }
}
