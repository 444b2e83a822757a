/*
 * Drives the real game through its screens with simulated key presses, frame steps and reflection
 * on private fields, using a shared fixture. The first test enters a floor from the title menu and
 * checks that pressing Enter again during loading does not start another load and that pausing
 * shows the jump instructions. It then checks that a restart puts the floor's three batteries
 * back, and that winning enables the second entry of the next list and is read back from the save
 * data. The second test builds a map in the editor, names it, test-plays it to a win, saves it to
 * a slot and reopens it from the save data.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Quarriers.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another, so these tests never drive the
    /// shared fixture at the same time.
    /// </summary>
    [Collection("Game")]
    public class TutorialEditorTests
    {
        readonly GameFixture game;
        public TutorialEditorTests(GameFixture game) { this.game = game; }

        /// <summary>Stands the player on a pickup, or on the floor at a teleporter's centre, for the game's own collision to take it.</summary>
        static void StandOn(Player player, Energy energy)
        {
            // Centres the player horizontally on the item's bounds and puts its feet on the item's
            // bottom edge; for example, a centre X of 100 and a player width of 32 give X = 84.
            player.SetPosition(new Vector2(energy.Bounds.Center.X - player.Bounds.Width / 2, energy.Bounds.Bottom - player.Bounds.Height));
        }

        /// <summary>Runs frames until the player has teleported away and the level has ended.</summary>
        void TeleportAway(GameplayScreen play)
        {
            // The 200-frame cap stops a teleport that never finishes from hanging the test, and
            // IsUserWon, not the loop's exit, decides the outcome.
            for (int i = 0; i < 200 && !GameFixture.Field<bool>(play, "isLevelEnd"); i++)
                game.Frames(1);
            Assert.True(play.IsUserWon);
        }

        [Fact]
        public void ClearedJumpFloorOpensBlock1AndPauseShowsItsInstructions()
        {
            game.Title();
            for (int i = 0; i < 4; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            LoadingAndInstructionScreen floors = game.WaitFor<LoadingAndInstructionScreen>();
            game.Press(Keys.Enter);
            // The load thread is captured after the first Enter so that Assert.Same can show the
            // second Enter kept the same thread.
            System.Threading.Thread load = GameFixture.Field<System.Threading.Thread>(floors, "thread");
            game.Press(Keys.Enter);   // pressed again while the floor loads: no second load
            Assert.Same(load, GameFixture.Field<System.Threading.Thread>(floors, "thread"));
            GameplayScreen play = game.WaitFor<GameplayScreen>();
            Player player = GameFixture.Field<Player[]>(play, "player")[0];

            game.Press(Keys.Escape);
            PauseScreen pause = game.WaitFor<PauseScreen>();
            // Texture2D.Name holds the content path that the texture was loaded under.
            Assert.Equal("Textures/Backgrounds/TutorialJumpPC", GameFixture.Field<Texture2D>(pause, "instructionTexture").Name);
            game.Press(Keys.Enter);
            game.WaitFor<GameplayScreen>();

            // Taking one battery and then setting HP to 0 before R checks that the restart brings
            // back all three batteries and leaves the message box closed.
            StandOn(player, play.energyList.OfType<Battery>().First());
            game.Frames(2);
            player.HP = 0;
            game.Frames(2);
            game.Press(Keys.R);
            Assert.Equal(3, play.energyList.OfType<Battery>().Count());
            Assert.False(GameFixture.Field<Message>(play, "messageBox").isEnable);

            // Walks a copy, so the enumeration is not affected if collecting changes energyList.
            foreach (Battery battery in play.energyList.OfType<Battery>().ToList())
            {
                StandOn(player, battery);
                game.Frames(2);
            }
            Teleporter teleporter = play.energyList.OfType<Teleporter>().Single();
            Assert.Equal(teleporter.RequiredNum, teleporter.BatteryNum);
            StandOn(player, teleporter);
            TeleportAway(play);
            game.Press(Keys.Enter);
            LoadingAndInstructionScreen list = game.WaitFor<LoadingAndInstructionScreen>();
            // The second menu entry of the list screen must now be enabled.
            Assert.True(GameFixture.Field<bool>(GameFixture.Field<System.Collections.IList>(list, "menuEntries")[1], "enabled"));

            // The clear is read back through LoadHighscores: tutorial entry 1 must be 1.
            HighScoreScreen.ClearStorage();
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            Assert.Equal(1, HighScoreScreen.saveData.clearInfo.tutorial[1]);
        }

        /// <summary>Places the palette's current item on a cell, as a mouse release or A on the cursor does.</summary>
        void Put(GameplayScreen play, int x, int y)
        {
            // The overload is chosen by its parameter types, and the call passes the screen
            // manager's own input state.
            typeof(GameplayScreen).GetMethod("PutEditItem", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(InputState), typeof(Point) })
                .Invoke(play, new object[] { GameFixture.Field<InputState>(game.ScreenManager, "input"), new Point(x, y) });
        }

        [Fact]
        public void NewEditorMapIsNamedTestPlayedAndKeepsItsNameInItsSlot()
        {
            // Sets clearInfo.beta to 1 in the save data before the title screen opens.
            game.Title(save => save.clearInfo.beta = 1);
            for (int i = 0; i < 7; i++) game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<LoadingAndInstructionScreen>();
            game.Press(Keys.Enter);
            GameplayScreen play = game.WaitFor<GameplayScreen>();
            OrderList palette = GameFixture.Field<OrderList>(play, "orderList");

            // LeftShift and RightShift step through the palette: the player goes on cell (1,10),
            // then the next two items go on (16,10) and (8,10).
            game.Press(Keys.LeftShift);
            Assert.Equal(OrderKind.Player, palette.GetCurItemKind());
            Put(play, 1, 10);
            game.Press(Keys.RightShift);
            Put(play, 16, 10);
            game.Press(Keys.RightShift);
            Put(play, 8, 10);
            for (int i = 0; i < 7; i++) game.Press(Keys.RightShift);
            Assert.Equal(OrderKind.Increase, palette.GetCurItemKind());
            for (int i = 0; i < 12; i++) Put(play, 16, 10);   // the count wraps after 10: back to 1
            Assert.Equal(1, play.energyList.OfType<Teleporter>().Single().RequiredNum);
            // A teleporter put on another cell moves there with the new cell's count.
            for (int i = 0; i < 8; i++) game.Press(Keys.LeftShift);
            Put(play, 14, 10);
            Assert.Equal(0, play.energyList.OfType<Teleporter>().Single().RequiredNum);
            // Steps back to Increase, so the moved teleporter's count goes from 0 to 1.
            for (int i = 0; i < 8; i++) game.Press(Keys.RightShift);
            Put(play, 14, 10);

            game.Press(Keys.N);
            game.Press(Keys.Space);
            game.Press(Keys.Down);
            game.Press(Keys.Space);
            game.Press(Keys.Delete);
            game.Press(Keys.Enter);
            Assert.Equal("AQ", HighScoreScreen.GetEditMapName());

            // The palette is hidden during test play and must show again after Enter once the map
            // is won.
            game.Press(Keys.E);
            Assert.False(palette.IsAppear);
            Player player = GameFixture.Field<Player[]>(play, "player")[0];
            StandOn(player, play.energyList.OfType<Battery>().Single());
            game.Frames(2);
            Teleporter teleporter = play.energyList.OfType<Teleporter>().Single();
            // The one battery collected meets the teleporter's required count of 1.
            Assert.Equal(1, teleporter.BatteryNum);
            StandOn(player, teleporter);
            TeleportAway(play);
            game.Press(Keys.Enter);
            Assert.True(palette.IsAppear);

            game.Press(Keys.Escape);
            LoadingAndInstructionScreen slots = game.WaitFor<LoadingAndInstructionScreen>();
            // S and then Enter store the map in the first slot, and three frames pass before the
            // slot names are read.
            game.Press(Keys.S);
            game.Press(Keys.Enter);
            game.Frames(3);
            Assert.Equal("AQ", GameFixture.Field<string[]>(slots, "editDataName")[0]);

            HighScoreScreen.ClearStorage();
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            // The reopened map comes from the saved data: a new screen with the same name, a
            // teleporter count of 1 and one battery.
            HighScoreScreen.ClearTargetEditData();
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            GameplayScreen again = game.WaitFor<GameplayScreen>();
            Assert.NotSame(play, again);
            Assert.Equal("AQ", HighScoreScreen.GetEditMapName());
            Assert.Equal(1, again.energyList.OfType<Teleporter>().Single().RequiredNum);
            Assert.Single(again.energyList.OfType<Battery>());
        }
    }
}
