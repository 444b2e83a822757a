using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Quarriers.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture game;
        public MenuTests(GameFixture game) { this.game = game; }

        [Fact]
        public void GameStartsOnTheTitleMenuWithNineEntries()
        {
            Assert.Equal(9, GameFixture.Field<System.Collections.IList>(game.FirstMenu, "menuEntries").Count);
        }
    }
}
