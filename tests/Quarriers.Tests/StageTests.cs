/*
 * Plays stages as the program reaches them: title menu, LoadingAndInstructionScreen, then
 * GameplayScreen, with keys pressed through the fixture and mouse states passed straight to the
 * screen's HandleInput. Helpers read and set private state by reflection: the player array, the
 * message box, floorMatrix indexed [row, column] with cells 48 pixels square, and the screen's
 * private Create methods. Tests change the map or move objects, then run frames to check moving,
 * jumping, falling, shooting, digging, winning and losing, pausing, two-player split screen and
 * monsters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Quarriers.Tests
{
    /// <summary>
    /// A stage as the program reaches it: title menu, stage start screen, gameplay.
    /// </summary>
    [Collection("Game")]
    public class StageTests
    {
        readonly GameFixture game;
        public StageTests(GameFixture game) { this.game = game; }

        /// <summary>
        /// Enter on the title menu's selected stage and on its start screen, then frames until the
        /// gameplay screen is up; with skipOpening each opening step's timer is cut to zero.
        /// </summary>
        GameplayScreen StartStage(bool skipOpening = true, int down = 0)
        {
            // down Downs move from the first title entry to the stage wanted; Enter opens its
            // start screen, and Enter there starts the stage.
            for (int i = 0; i < down; i++)
                game.Press(Keys.Down);
            game.Press(Keys.Enter);
            game.WaitFor<LoadingAndInstructionScreen>();
            game.Press(Keys.Enter);
            // Up to 1200 frames, twice the default, for the gameplay screen to come up.
            GameplayScreen play = game.WaitFor<GameplayScreen>(1200);
            // The opening's steps run one after another, each on its own timer, so both timers are
            // cut again every frame until play has started and the player is awake.
            while (skipOpening && !(play.IsStarted && PlayerOf(play).IsWokeup))
            {
                GameFixture.SetField(play, "startScreenTime", TimeSpan.Zero);
                GameFixture.SetField(PlayerOf(play), "WakeupTimer", TimeSpan.Zero);
                game.Frames(1);
            }
            return play;
        }

        /// <summary>
        /// The first player's object, index 0 of the screen's private player array.
        /// </summary>
        static Player PlayerOf(GameplayScreen play) => GameFixture.Field<Player[]>(play, "player")[0];

        static string MessageOf(GameplayScreen play) =>
            GameFixture.Field<string[]>(GameFixture.Field<Message>(play, "messageBox"), "drawString")[0];

        /// <summary>
        /// One frame's mouse for the gameplay screen: MonoGame reads the real pointer, so the
        /// screen's HandleInput gets an InputState with these states.
        /// </summary>
        static void Mouse(GameplayScreen play, Vector2 at, ButtonState lastLeft, ButtonState left, ButtonState right = ButtonState.Released)
        {
            InputState input = new InputState();
            // Last and current states share one position, so only the buttons change: Released
            // then Pressed is a press, Pressed then Released a release.
            input.LastMouseState = new MouseState((int)at.X, (int)at.Y, 0, lastLeft, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            input.CurrentMouseState = new MouseState((int)at.X, (int)at.Y, 0, left, ButtonState.Released, right, ButtonState.Released, ButtonState.Released);
            play.HandleInput(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)), input);
        }

        /// <summary>Drags from the player to the game position and releases there.</summary>
        static void ShootAt(GameplayScreen play, Vector2 gameTarget)
        {
            // The drag starts at the player's centre in screen coordinates; the press there and
            // the release at the target make one shot toward it.
            Vector2 from = play.GetDisplayPosition(PlayerOf(play).Bounds.Center.GetVector());
            Mouse(play, from, ButtonState.Released, ButtonState.Pressed);
            Mouse(play, play.GetDisplayPosition(gameTarget), ButtonState.Pressed, ButtonState.Released);
        }

        [Fact]
        public void StartAlphaRunsTheOpeningThenPlayStarts()
        {
            game.Title();
            // The opening runs untouched so that its states can be recorded.
            GameplayScreen play = StartStage(skipOpening: false);
            Assert.Equal(DifficultyMode.Alpha, play.GameDifficultyLevel);
            List<OpeningState> states = new List<OpeningState> { play.OpeningState };
            // A state is added only when it differs from the last one added, for up to 900 frames.
            for (int i = 0; i < 900 && play.OpeningState != OpeningState.None; i++)
            {
                game.Frames(1);
                if (states.Last() != play.OpeningState)
                    states.Add(play.OpeningState);
            }
            Assert.Equal(new[] { OpeningState.Fall, OpeningState.Collision, OpeningState.Wakeup, OpeningState.StartMusic, OpeningState.None }, states);
            Assert.True(play.IsStarted);
            // Play starts before the player has woken; the test allows 240 more frames for it to
            // wake.
            Assert.False(PlayerOf(play).IsWokeup);
            for (int i = 0; i < 240 && !PlayerOf(play).IsWokeup; i++)
                game.Frames(1);
            Assert.True(PlayerOf(play).IsWokeup);
        }

        /// <summary>Calls one of the gameplay screen's own private Create methods.</summary>
        static void Create(GameplayScreen play, string name, params object[] args) =>
            typeof(GameplayScreen).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance, args.Select(a => a.GetType()).ToArray()).Invoke(play, args);

        /// <summary>Empties rows top..bottom of the columns left..right, monsters and pickups too.</summary>
        static void Clear(GameplayScreen play, int top, int bottom, int left, int right)
        {
            byte[,] floor = GameFixture.Field<byte[,]>(play, "floorMatrix");
            for (int y = top; y <= bottom; y++)
                for (int x = left; x <= right; x++)
                    floor[y, x] = (byte)OrderKind.None;
            // The cells as a pixel rectangle at 48 per cell: Clear(play, 100, 200, 4, 7) covers x
            // 192 to 384 and y 4800 to 9648.
            Rectangle area = new Rectangle(left * 48, top * 48, (right - left + 1) * 48, (bottom - top + 1) * 48);
            // Both lists are read as the base type through one filter; ToList copies the matches
            // so that the removals below don't change the sequence being walked.
            foreach (TexturedDrawableGameComponent thing in play.creatures.Concat<TexturedDrawableGameComponent>(play.energyList).Where(t => area.Intersects(t.Bounds)).ToList())
            {
                // as gives null for a thing of the other list, and removing a null there finds
                // nothing.
                play.creatures.Remove(thing as Creature);
                play.energyList.Remove(thing as Energy);
                // Out of the game's components it is no longer updated or drawn.
                play.ScreenManager.Game.Components.Remove(thing);
            }
        }

        /// <summary>The downward step of each frame while airborne holds, up to 150 frames.</summary>
        List<float> Steps(Func<float> y, Func<bool> airborne)
        {
            List<float> steps = new List<float>();
            for (int i = 0; i < 150 && airborne(); i++)
            {
                float before = y();
                game.Frames(1);
                // Positive steps are downward, since y grows down the map.
                steps.Add(y() - before);
            }
            return steps;
        }

        /// <summary>A fall of over a second whose steps keep growing through its first 65 frames.</summary>
        static void AssertSpeedsUp(List<float> steps, int from)
        {
            Assert.True(steps.Count > 65, "fell for " + steps.Count + " frames");
            // Steps before index from are not compared; from there to step 64 none may be smaller
            // than the one before it.
            for (int k = from; k < 65; k++)
                Assert.True(steps[k] >= steps[k - 1], "step " + k + ": " + steps[k - 1] + " then " + steps[k]);
        }

        /// <summary>The cell of the nearest Block or BlockTop straight above the game position.</summary>
        static Point BlockAbove(GameplayScreen play, Vector2 from)
        {
            byte[,] floor = GameFixture.Field<byte[,]>(play, "floorMatrix");
            Point cell = play.GetBlockPoint(from);
            // Starts one row above the cell at from and walks up until a Block or BlockTop cell.
            int row = cell.Y - 1;
            while (floor[row, cell.X] != (byte)OrderKind.Block && floor[row, cell.X] != (byte)OrderKind.BlockTop)
                row--;
            return new Point(cell.X, row);
        }

        [Fact]
        public void PlayerMovesJumpsAndShoots()
        {
            game.Title();
            GameplayScreen play = StartStage();
            Player player = PlayerOf(play);
            float x = player.Position.X;
            // Twenty frames of Right must move the player right, and twenty of Left back left.
            game.Hold(20, Keys.Right);
            Assert.True(player.Position.X > x, "Right moves the player");
            x = player.Position.X;
            game.Hold(20, Keys.Left);
            Assert.True(player.Position.X < x, "Left moves the player");

            // With the player near the top of the view, the view rises as far as the player does.
            play.MapLeftUp[0].Y = player.Position.Y - 5 * 48;
            // viewY is the view's top before the jump, topY the highest point, the smallest y, the
            // player reaches.
            float viewY = play.MapLeftUp[0].Y, startY = player.Position.Y, topY = startY;
            // The right button held at the player's centre, with the left one released, asks for a
            // jump.
            Mouse(play, play.GetDisplayPosition(player.Bounds.Center.GetVector()), ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            game.Frames(1);
            Assert.True(player.IsJump, "a right click jumps");
            for (int i = 0; i < 120 && player.IsJump; i++)
            {
                game.Frames(1);
                topY = Math.Min(topY, player.Position.Y);
            }
            Assert.False(player.IsJump, "the jump lands");
            Assert.True(topY < startY);
            // The view rose by exactly the player's rise: a rise of 100 pixels leaves
            // MapLeftUp[0].Y at viewY - 100.
            Assert.Equal(viewY - (startY - topY), play.MapLeftUp[0].Y);

            // Five energy are given so that a shot can be fired; it must cost one and leave one
            // bullet in play.
            player.GetEnergy(5);
            int energy = player.BulletNum;
            ShootAt(play, player.Bounds.Center.GetVector() - new Vector2(0, 300));
            Assert.Equal(energy - 1, player.BulletNum);
            Assert.Single(play.bullets);

            // Off a ledge into a deep shaft: the fall keeps speeding up past its first second.
            Clear(play, 100, 200, 4, 7);
            // Column 5, row 100 lies in the cleared columns 4 to 7, with cleared rows reaching
            // down to row 200.
            player.SetPosition(new Vector2(5 * 48, 100 * 48));
            // One frame lets the fall begin, so Steps sees the player airborne from its start.
            game.Frames(1);
            AssertSpeedsUp(Steps(() => player.Position.Y, () => player.IsJump), 1);
        }

        [Fact]
        public void HpZeroDefeatsThePlayer()
        {
            game.Title();
            GameplayScreen play = StartStage();
            // Two frames let the screen see the zero HP and show the defeat message.
            PlayerOf(play).HP = 0;
            game.Frames(2);
            Assert.False(play.IsUserWon);
            Assert.Equal("You are defeated.", MessageOf(play));
        }

        [Fact]
        public void ClearedStageSavesItsFlagEntersTheScoreUnderPlayerAndShowsTheTable()
        {
            game.Title();
            GameplayScreen play = StartStage();
            // One row above GoalLine, in pixels, at the player's current column; two frames let
            // the win register.
            PlayerOf(play).SetPosition(new Vector2(PlayerOf(play).Position.X, (GameConstants.GoalLine - 1) * 48));
            game.Frames(2);
            Assert.True(play.IsUserWon);
            Assert.Equal("LEVEL CLEARED!", MessageOf(play));
            // Enter on the win message leads to LevelOverScreen, and the final score must be above
            // zero.
            game.Press(Keys.Enter);
            game.WaitFor<LevelOverScreen>();
            int finalScore = GameplayScreen.FinalScore;
            Assert.True(finalScore > 0);

            game.Press(Keys.Enter);
            HighScoreScreen table = game.WaitFor<HighScoreScreen>();
            // On a fresh save the new score takes the top place, index 0.
            Assert.Equal(0, HighScoreScreen.currentHighScoreIndex[0]);
            Assert.Equal(0, GameFixture.Field<int>(table, "highScoreIndex"));
            game.Press(Keys.Escape);
            game.WaitFor<MainMenuScreen>();

            HighScoreScreen.ClearStorage();
            // Alpha's flag is zeroed in memory first, so the 1 read after the reload comes from
            // the file.
            HighScoreScreen.saveData.clearInfo.alpha = 0;
            HighScoreScreen.LoadHighscores(PlayerIndex.One);
            Assert.Equal(1, HighScoreScreen.saveData.clearInfo.alpha);
            HighScoreLine line = HighScoreScreen.saveData.highScoreLines[(int)HighScoreKind.Score, 0, 0];
            Assert.Equal("PLAYER", line.name);
            Assert.Equal(finalScore, line.score);
        }

        [Fact]
        public void PauseResumesRestartsAndExitsAndTheKeysRestartAndShowInformation()
        {
            game.Title();
            GameplayScreen play = StartStage();
            Player player = PlayerOf(play);
            Vector2 start = player.Position;

            // Escape pauses; a second Escape on the pause screen must neither stack another pause
            // nor resume play.
            game.Press(Keys.Escape);
            game.WaitFor<PauseScreen>();
            game.Press(Keys.Escape);
            game.Frames(2);
            Assert.Single(game.ScreenManager.GetScreens().OfType<PauseScreen>());
            Assert.False(play.IsActive);
            // Enter on the first pause entry returns to the same GameplayScreen.
            game.Press(Keys.Enter);
            Assert.Same(play, game.WaitFor<GameplayScreen>());

            game.Hold(20, Keys.Right);
            Assert.NotEqual(start, player.Position);
            game.Press(Keys.Escape);
            game.WaitFor<PauseScreen>();
            // Right and Enter choose the second pause entry, which restarts: the same screen goes
            // on with the player back at the start.
            game.Press(Keys.Right);
            game.Press(Keys.Enter);
            Assert.Same(play, game.WaitFor<GameplayScreen>());
            Assert.Equal(start, player.Position);

            game.Hold(20, Keys.Right);
            Assert.NotEqual(start, player.Position);
            // R restarts without going through the pause screen.
            game.Press(Keys.R);
            Assert.Equal(start, player.Position);

            // R on either end of the stage begins an unfinished attempt.
            player.HP = 0;
            // Two frames let the defeat show before R is pressed.
            game.Frames(2);
            game.Press(Keys.R);
            Assert.False(GameFixture.Field<Message>(play, "messageBox").isEnable);
            // Then a win at the goal line, which R must undo as well.
            player.SetPosition(new Vector2(start.X, (GameConstants.GoalLine - 1) * 48));
            game.Frames(2);
            Assert.True(play.IsUserWon);
            game.Press(Keys.R);
            Assert.False(play.IsUserWon);
            Assert.False(GameFixture.Field<Message>(play, "messageBox").isEnable);

            // F1 toggles the information display of the first player.
            game.Press(Keys.F1);
            Assert.True(play.IsDispInformation[0]);
            game.Press(Keys.F1);
            Assert.False(play.IsDispInformation[0]);

            game.Press(Keys.Escape);
            game.WaitFor<PauseScreen>();
            // Two Rights select the third pause entry, which returns to the title and drops the
            // gameplay screen.
            game.Press(Keys.Right);
            game.Press(Keys.Right);
            game.Press(Keys.Enter);
            game.WaitFor<MainMenuScreen>();
            Assert.DoesNotContain(game.ScreenManager.GetScreens(), s => s is GameplayScreen);
        }

        [Fact]
        public void TwoPadsGiveTheTwoPlayerRaceInSplitScreen()
        {
            game.Title();
            // Enter on the first title entry opens the start screen; the pads are then fed
            // straight to its HandleInput.
            game.Press(Keys.Enter);
            LoadingAndInstructionScreen start = game.WaitFor<LoadingAndInstructionScreen>();
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
            // A pad with nothing pressed, and the same with A held.
            GamePadState pad = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
            GamePadState padA = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.A), new GamePadDPad());

            InputState input = new InputState();
            // Pad states in the first two slots give two players.
            input.CurrentGamePadStates[0] = pad;
            input.CurrentGamePadStates[1] = pad;
            start.HandleInput(time, input);
            Assert.Equal(2, GameFixture.Field<int>(start, "playerNum"));

            // Pad 1 goes while pads 2 and 3 stay: the players take pads 2 and 3.
            input = new InputState();
            input.CurrentGamePadStates[1] = pad;
            input.CurrentGamePadStates[2] = pad;
            start.HandleInput(time, input);
            Assert.Equal(new[] { 1, 2 }, GameFixture.Field<int[]>(start, "playerIndex"));

            // A new press: the first pad's last state lacks A and its current state holds it,
            // which starts the race.
            input = new InputState();
            input.LastGamePadStates[0] = pad;
            input.LastGamePadStates[1] = pad;
            input.CurrentGamePadStates[0] = padA;
            input.CurrentGamePadStates[1] = pad;
            start.HandleInput(time, input);

            GameplayScreen play = game.WaitFor<GameplayScreen>(1200);
            Assert.True(play.IsMatch);
            game.Frames(30);
            Player[] players = GameFixture.Field<Player[]>(play, "player");
            Assert.Equal(2, players.Length);
            // Player 1 must start left of x 480 on the first field, player 2 at or right of it on
            // the second.
            Assert.True(players[0].Position.X < 480 && !players[0].IsSecond, "player 1 on the left half");
            Assert.True(players[1].Position.X >= 480 && players[1].IsSecond, "player 2 on the right half");

            // Both players on the same health kit in one frame: one of them takes it.
            while (!play.IsStarted)
            {
                // Only the start screen's timer is cut here; the players' wake-up is left to run.
                GameFixture.SetField(play, "startScreenTime", TimeSpan.Zero);
                game.Frames(1);
            }
            // The cell at player 1's centre gets a new health kit.
            Point cell = play.GetBlockPoint(players[0].Bounds.Center.GetVector());
            Create(play, "CreateHealth", cell.X, cell.Y);
            Health kit = play.energyList.OfType<Health>().Last();
            foreach (Player player in players)
                player.SetPosition(new Vector2(kit.Bounds.Center.X - player.Bounds.Width / 2, kit.Bounds.Bottom - player.Bounds.Height));
            // Both players stand on the kit, centred and resting on its bottom, for one frame; the
            // static score's firstAidBoxNum must end at 1.
            game.Frames(1);
            Assert.Equal(1, ((Score)typeof(GameplayScreen).GetField("score", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).firstAidBoxNum);

            // With swapping on, a monster crushed by the first of two falling blocks comes back
            // once on the other player's side.
            GameFixture.SetField(play, "isSwap", true);
            // Create picks the CreateMonster overload by the runtime types of the arguments, here
            // two bools and a BossKind.
            Create(play, "CreateMonster", cell.X, cell.Y, true, false, BossKind.None);
            Creature crushed = play.creatures.Last();
            // Creatures on the second field before the crush.
            int otherSide = play.creatures.Count(c => c.IsSecond);
            for (int i = 0; i < 2; i++)
            {
                // Each block starts 40 pixels above the monster and is added both to the game's
                // components and to fallenObjects.
                Block block = new Block(game.Game, play, GameFixture.Field<Texture2D>(play, "blockTexture"), crushed.Position - new Vector2(0, 40), false, false, false);
                game.Game.Components.Add(block);
                play.fallenObjects.Add(block);
            }
            game.Frames(1);
            Assert.True(crushed.IsKilled);
            // Exactly one creature was added on the second field, though two blocks fell on the
            // monster.
            Assert.Equal(otherSide + 1, play.creatures.Count(c => c.IsSecond));
        }

        [Fact]
        public void TurretThatSeesThePlayerThrowsAFireBall()
        {
            // Alpha to Gamma cleared in the full game unlock the fourth entry, which three Downs
            // select.
            game.Title(save => { save.clearInfo.alpha = 1; save.clearInfo.beta = 1; save.clearInfo.gamma = 1; }, fullGame: true);
            GameplayScreen play = StartStage(down: 3);
            Assert.Equal(DifficultyMode.Delta, play.GameDifficultyLevel);
            // The Delta configuration's first boss is the turret kind this test places.
            Assert.Equal(BossKind.Turret, ConfigurationManager.ModesConfiguration[DifficultyMode.Delta].BossKind1);
            Player player = PlayerOf(play);
            byte[,] floor = GameFixture.Field<byte[,]>(play, "floorMatrix");
            // A clear line of sight: the player's row and the row above, four cells toward the middle.
            Point cell = play.GetBlockPoint(player.Position);
            // side points toward the middle: a player at column 2 gives side 1, so columns 2 to 5
            // of the player's row and the row above are emptied, and the turret goes at column 5,
            // one row up.
            int side = cell.X < 10 ? 1 : -1;
            for (int i = 0; i <= 3; i++)
                for (int y = cell.Y - 1; y <= cell.Y; y++)
                    floor[y, cell.X + side * i] = (byte)OrderKind.None;
            play.CreateBossTurret(cell.X + side * 3, cell.Y - 1, Vector2.Zero, false);

            bool fired = false;
            // Up to 60 frames for a FireBall to appear among the bullets.
            for (int i = 0; i < 60 && !fired; i++)
            {
                game.Frames(1);
                fired = play.bullets.OfType<FireBall>().Any();
            }
            Assert.True(fired);
        }

        [Fact]
        public void DiggingABlockAwayDropsTheBlocksAboveIt()
        {
            game.Title();
            GameplayScreen play = StartStage();
            Player player = PlayerOf(play);
            byte[,] floor = GameFixture.Field<byte[,]>(play, "floorMatrix");
            // The shot starts a little right of the player's centre: the player goes to the left edge
            // of its cell so that the shot stays in that column.
            Point cell = play.GetBlockPoint(player.Bounds.Center.GetVector());
            // The player's x is set to its cell's left edge, cell.X * 48.
            player.SetPosition(new Vector2(cell.X * 48, player.Position.Y));
            Point block = BlockAbove(play, player.Bounds.Center.GetVector());
            // Two QuarryingBlock cells are stacked on that block, under an empty cell.
            floor[block.Y - 1, block.X] = (byte)OrderKind.QuarryingBlock;
            floor[block.Y - 2, block.X] = (byte)OrderKind.QuarryingBlock;
            floor[block.Y - 3, block.X] = (byte)OrderKind.None;

            // One energy gives one shot straight up the column.
            player.GetEnergy(1);
            ShootAt(play, player.Bounds.Center.GetVector() - new Vector2(0, 300));
            // Frames run, up to 60, until the shot has emptied the block's cell.
            for (int i = 0; i < 60 && floor[block.Y, block.X] != (byte)OrderKind.None; i++)
                game.Frames(1);
            Assert.Equal((byte)OrderKind.None, floor[block.Y - 1, block.X]);
            Assert.Equal((byte)OrderKind.None, floor[block.Y - 2, block.X]);
            // The two cells above became falling Block objects, found in fallenObjects above the
            // emptied block's top at block.Y * 48.
            Block[] above = play.fallenObjects.OfType<Block>().Where(b => b.Bounds.Y < block.Y * 48).ToArray();
            Assert.Equal(2, above.Length);
            Dictionary<Block, int> startY = above.ToDictionary(b => b, b => b.Bounds.Y);

            // Debris of a broken block keeps falling faster until it is gone, after two seconds.
            play.ShowFragment(player.Position, false);
            Fragment fragment = game.Game.Components.OfType<Fragment>().Last();
            // The first piece's y is followed while the fragment is still a game component.
            List<float> steps = Steps(() => GameFixture.Field<Vector2[]>(fragment, "fragmentsPosition")[0].Y, () => game.Game.Components.Contains(fragment));
            Assert.True(steps.Count > 90);
            // Every step but the last must be at least the one before it.
            for (int k = 1; k < steps.Count - 1; k++)
                Assert.True(steps[k] >= steps[k - 1], "step " + k + ": " + steps[k - 1] + " then " + steps[k]);
            // By now each block has fallen at least one cell, 48 pixels, from where it was
            // recorded.
            Assert.All(above, b => Assert.True(b.Bounds.Y >= startY[b] + 48, "fell from " + startY[b] + " to " + b.Bounds.Y));
        }

        [Fact]
        public void MonstersTakeAPickupOnceJumpLongAndGoWhenCrushed()
        {
            game.Title();
            GameplayScreen play = StartStage();
            byte[,] floor = GameFixture.Field<byte[,]>(play, "floorMatrix");
            // Rows 50 to 199 of columns 1 to 18 are emptied and row 200 made solid, a floor for
            // the monsters placed on row 199.
            Clear(play, 50, 199, 1, 18);
            for (int x = 1; x <= 18; x++)
                floor[200, x] = (byte)OrderKind.Block;

            // Two monsters on one energy pickup: only the first takes it.
            Create(play, "CreateEnergy", 5, 199, 5);
            // Both monsters start on the energy's cell; this CreateMonster overload takes one bool
            // and a BossKind.
            Create(play, "CreateMonster", 5, 199, true, BossKind.Big);
            Create(play, "CreateMonster", 5, 199, true, BossKind.Big);
            Creature[] pair = play.creatures.TakeLast(2).ToArray();
            game.Frames(2);
            // Two frames on, exactly one of the pair is Growing.
            Assert.Single(pair, c => c.GetState() == CreatureState.Growing);

            // A monster that stands still is removed once a block has crushed it.
            Create(play, "CreateMonster", 15, 199, false, BossKind.Big);
            Creature still = play.creatures.Last();
            // HitBlock is called directly in place of a falling block.
            still.HitBlock();
            // After 40 frames the monster must be gone from creatures.
            game.Frames(40);
            Assert.DoesNotContain(still, play.creatures);

            // A red monster's jump down the emptied rows keeps speeding up past its first second.
            play.CreateRedMonster(10, 60, Vector2.Zero, BossKind.Wing);
            // The last creature added is the red monster, whose type is GreenMonster.
            GreenMonster red = (GreenMonster)play.creatures.Last();
            red.Jump(GameConstants.JumpSpeedLong, WalkingDirection.Right);
            // The check starts at step 20 and compares each step with the one before, up to step
            // 64.
            AssertSpeedsUp(Steps(() => red.Position.Y, () => GameFixture.Field<bool>(red, "isJump")), 20);
        }
    }
}
