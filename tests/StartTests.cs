using QFramework;
using Xunit;

namespace Torvibex.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void NewGameWritesASaveAndWakesInTheRoom()
        {
            NewGame("Alice");
            Assert.Single(SaveFiles());
            Assert.NotNull(UIKit.GetPanel<UIEscMenuPanel>());
            Assert.Equal("Room", Game.Interface.SendQuery(new Query_GetGameStateFlag<string> { Key = ConfigModel.Flag_PlayerModel_LastSceneName }));
        }
    }
}
