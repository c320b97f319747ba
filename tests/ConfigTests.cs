using System;
using cfg;
using SimpleJSON;
using Xunit;

namespace Torvibex.Tests
{
    public class ConfigTests : GameTest
    {
        [Fact]
        public void ConfigModelLoadsTheShippedTables()
        {
            var tables = Model<ConfigModel>().GetTable();
            Assert.True(tables.TbItem.DataMap.ContainsKey(10055));
            Assert.True(tables.TBPet.DataMap.ContainsKey(10026));
            Assert.True(tables.TBConstruction.DataMap.ContainsKey(10000001));
            Assert.Equal(10000, tables.TBAudio.DataMap[10000].Id);
        }

        [Fact]
        public void ATableRefusesARowOfTheWrongType()
        {
            Assert.Throws<Luban.SerializationException>(() => new cfg.pet.TBPet(JSON.Parse("[1]")));
        }
    }
}
