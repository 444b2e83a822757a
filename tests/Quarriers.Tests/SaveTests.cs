/*
 * Checks that settings and maps are written to the save file and come back from it. Options
 * changed on OptionScreen are saved on leaving, a high-score entry opened from the table replays
 * its stored map, and a map saved into a slot loads back as the target. Each reread is
 * ClearStorage then LoadHighscores(PlayerIndex.One), which refills HighScoreScreen.saveData from
 * the file.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Quarriers.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        readonly GameFixture game;
        public SaveTests(GameFixture game) { this.game = game; }

        [Fact]
        public void OptionsExitSavesSettingsThatApplyAndSurviveAReload()
        {
            game.Title();
            // Six Downs from the first entry select the seventh, which opens OptionScreen.
            for (int i = 0; i < 6; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<OptionScreen>();
            // Each pass moves one row down and changes that row; the Down and Enter after the loop
            // leave the options and save.
            foreach (Keys change in new[] { Keys.Right, Keys.Left, Keys.Right, Keys.Right })
            {
                game.Press(Keys.Down);
                game.Press(change);
            }
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<MainMenuScreen>();

            Assert.Equal("startGame", AudioManager.GetCurrentBGM());
            // The saved sound-effect setting is already applied: a sound played now has volume
            // 0.5.
            AudioManager.PlaySound("Select");
            Assert.Equal(0.5f, AudioManager.Instance["Select"].Volume);

            // Zeroed in memory first, so the 4 asserted below can only come from the file.
            HighScoreScreen.saveData.config.seVolume = 0;
            HighScoreScreen.ClearStorage();
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            SaveConfig config = HighScoreScreen.saveData.config;
            Assert.Equal(new byte[] { 4, 1, 1, 0 }, new[] { config.seVolume, config.bgmVolume, config.bgmNo, config.fallAnimation });
            // The reload hands AudioManager the new config object itself.
            Assert.Same(config, AudioManager.Config);

            // Escape on a track row stops its preview too.
            for (int i = 0; i < 6; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<OptionScreen>();
            // Three Downs reach a track row, where Left starts a preview of track 0.
            for (int i = 0; i < 3; i++) game.Press(Keys.Down);
            game.Press(Keys.Left);
            Assert.Equal(SoundState.Playing, AudioManager.Instance[AudioManager.GetBGMName(0)].State);
            game.Press(Keys.Escape);
            game.WaitFor<MainMenuScreen>();
            Assert.Equal(SoundState.Stopped, AudioManager.Instance[AudioManager.GetBGMName(0)].State);
        }

        [Fact]
        public void HighScoreEntryPickedFromOptionsPlaysItsMap()
        {
            game.Title(save =>
            {
                save.highScoreLines[(int)HighScoreKind.Score, 1, 0] = new HighScoreLine("PLAYER", 1200, DifficultyMode.Beta, TimeSpan.FromSeconds(75));
                save.highScoreMap[(int)HighScoreKind.Score, 1, 0, 0] = 0x22;
            }, fullGame: true);
            for (int i = 0; i < 6; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<OptionScreen>();
            // Enter on the first options row opens the high-score table; Right and Enter then open
            // the stored entry's summary.
            game.Press(Keys.Enter);
            game.WaitFor<HighScoreScreen>();
            game.Press(Keys.Right);
            game.Press(Keys.Enter);
            SaveLoadScreen summary = game.WaitFor<SaveLoadScreen>();
            Assert.Equal(5, GameFixture.Field<int>(summary, "highScoreIndex"));
            Assert.Equal(1200, GameFixture.Field<Score>(summary, "score").TotalScore);

            // Enter on the summary starts play at the entry's difficulty with its stored map
            // loaded.
            game.Press(Keys.Enter);
            GameplayScreen play = game.WaitFor<GameplayScreen>();
            Assert.Equal(DifficultyMode.Beta, play.GameDifficultyLevel);
            Assert.Equal(32, GameFixture.Field<byte[,]>(play, "floorMatrix")[8, 1]);
        }

        [Fact]
        public void RecentMapSavedIntoSlot3LoadsBackAsTheTarget()
        {
            game.Title();
            byte[,] played = new byte[240, 20];
            HighScoreScreen.SetTargetSaveData(new DateTime(2026, 1, 2, 3, 4, 0), played, DifficultyMode.Alpha);
            // Five Downs select the sixth title entry, which opens SaveLoadScreen.
            for (int i = 0; i < 5; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            SaveLoadScreen screen = game.WaitFor<SaveLoadScreen>();
            // S, then two Downs, select the third slot, index 2 of editDataName.
            game.Press(Keys.S);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            // Enter twice before the screen sees the save end: the second press saves nothing.
            InputState enter = new InputState();
            // The last keyboard state stays empty, so each call sees Enter as a new press.
            enter.CurrentKeyboardStates[0] = new KeyboardState(Keys.Enter);
            screen.HandleInput(new GameTime(), enter);
            screen.HandleInput(new GameTime(), enter);
            game.Frames(2);
            Assert.Equal("2026.01.02 03:04(Alpha)", GameFixture.Field<string[]>(screen, "editDataName")[2]);

            // A second target, now with 0x20 at [8, 1], is saved over the occupied slot.
            played[8, 1] = 0x20;
            HighScoreScreen.SetTargetSaveData(new DateTime(2026, 5, 6, 7, 8, 0), played, DifficultyMode.Beta);
            byte[] recent = HighScoreScreen.TargetMapData;
            game.Press(Keys.S);
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Message prompt = GameFixture.Field<Message>(screen, "messageBox");
            // The occupied slot asks first through the message box; the next Enter answers it and
            // the save goes on.
            Assert.True(prompt.isEnable);
            game.Press(Keys.Enter);
            game.Frames(2);
            Assert.Equal("2026.05.06 07:08(Beta)", GameFixture.Field<string[]>(screen, "editDataName")[2]);

            // With the target cleared and the file reread, only loading the slot can make
            // TargetMapData match recent again.
            HighScoreScreen.ClearTarget();
            HighScoreScreen.ClearStorage();
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            game.Press(Keys.Enter);
            GameplayScreen play = game.WaitFor<GameplayScreen>();
            Assert.Equal(recent, HighScoreScreen.TargetMapData);
            Assert.Equal(DifficultyMode.Beta, play.GameDifficultyLevel);
            Assert.Equal(32, GameFixture.Field<byte[,]>(play, "floorMatrix")[8, 1]);
        }
    }
}
