/*
 * Drives the title menu by keyboard on the shared game and checks which stage entries open the
 * stage start screen. Each test first resets to a fresh title with Title, which can mark stages
 * cleared and choose the trial or the full game. It then presses Down and Enter and reads the
 * difficulty that LoadingAndInstructionScreen holds.
 */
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

        [Fact]
        public void DownThenEnterOpensTheStageBelowOnceItIsUnlocked()
        {
            // Alpha marked cleared unlocks the second entry, which one Down from the first entry
            // selects.
            game.Title(save => save.clearInfo.alpha = 1);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            LoadingAndInstructionScreen start = game.WaitFor<LoadingAndInstructionScreen>();
            Assert.Equal(DifficultyMode.Beta, GameFixture.Field<DifficultyMode>(start, "difficultyMode"));
        }

        [Fact]
        public void LockedStageDoesNotOpen()
        {
            MainMenuScreen menu = game.Title();
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            // Five frames run before the checks, so the Enter has had time to act.
            game.Frames(5);
            Assert.Null(game.Top<LoadingAndInstructionScreen>());
            Assert.True(menu.IsActive);
        }

        [Fact]
        public void TrialKeepsGammaLockedUntilTheGameIsBought()
        {
            game.Title(save => { save.clearInfo.alpha = 1; save.clearInfo.beta = 1; });
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.Frames(5);
            Assert.Null(game.Top<LoadingAndInstructionScreen>());

            // The same cleared stages, with fullGame set, make Gamma open.
            game.Title(save => { save.clearInfo.alpha = 1; save.clearInfo.beta = 1; }, fullGame: true);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal(DifficultyMode.Gamma, GameFixture.Field<DifficultyMode>(game.WaitFor<LoadingAndInstructionScreen>(), "difficultyMode"));
        }
    }
}
