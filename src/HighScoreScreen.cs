using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quarriers
{
    /// <summary>
    /// The high-score table: a score table and a time table for each of Alpha..Delta. Choosing a
    /// line opens its summary on SaveLoadScreen, which replays that line's map.
    /// Its static members keep everything the game stores between runs: the save file, the
    /// high-score lines, the editor slots, the map slots and the current target maps.
    /// </summary>
    class HighScoreScreen : GameScreen
    {
        #region Save Data

        /// <summary>
        /// Folder under the user's data folder and file name of the save file.
        /// </summary>
        const string saveFolderName = "Quarriers";
        const string saveFileName = "SaveData.bin";

        /// <summary>
        /// Tables (HighScoreKind Score and Time), difficulties (Alpha..Delta), lines per table,
        /// and the lines per table whose map the file keeps (2 x 4 x 3 = 24 maps).
        /// </summary>
        const int kindNum = 2;
        const int difficultyNum = 4;
        const int lineNum = 5;
        const int mapLineNum = 3;

        /// <summary>
        /// A high-score line in the file: the name, then the score, then the time in milliseconds.
        /// </summary>
        const int lineNameSize = 16;
        const int lineScoreOffset = 16;
        const int lineTimeOffset = 20;

        /// <summary>
        /// Replaced in place by LoadHighscores, so a screen that holds its clearInfo or config
        /// before the load sees the loaded values.
        /// </summary>
        public static SaveData saveData = new SaveData();

        /// <summary>
        /// Where PutHighScore put the new line in the score table [0] and in the time table [1],
        /// as an index into highScoreLines read flat: kind * 20 + (difficulty - 1) * 5 + rank;
        /// -1 when it did not enter that table.
        /// </summary>
        public static int[] currentHighScoreIndex = new int[] { -1, -1 };

        public static bool HighscoreLoaded = false;
        public static bool HighscoreSaved = false;
        /// <summary>
        /// True while SaveHighscore writes the file.
        /// </summary>
        public static bool IsSaving = false;
        /// <summary>
        /// Whether the last load or save found the save file.
        /// </summary>
        public static bool IsFileExist = false;

        /// <summary>
        /// The 16 editor slots of the save data, 216 bytes each: a 16-byte name, then 200 cells.
        /// A first byte of 0 marks an empty slot.
        /// </summary>
        public static byte[] EditData
        {
            get { return saveData.editData; }
        }

        /// <summary>
        /// The map the editor and the tutorial play: a 16-byte name, then 200 cells (10 rows of 20).
        /// </summary>
        public static byte[] TargetEditData = new byte[Constants.editDataSize];

        /// <summary>
        /// The packed map that stages replay (2280 bytes, two cells per byte); null makes the next
        /// stage generate a new map.
        /// </summary>
        public static byte[] TargetMapData = null;
        public static DifficultyMode TargetMapKind = DifficultyMode.Alpha;

        /// <summary>
        /// Date and difficulty of TargetMapData; a year of 0 when it has none.
        /// </summary>
        static MapInfo targetMapInfo = new MapInfo();

        #endregion

        #region Fields

        int highScoreIndex;
        PlayerIndex playerIndex;

        /// <summary>
        /// The cursor: row 0..4 are the score table's ranks, 5..9 the time table's; the column is
        /// the difficulty (0 Alpha .. 3 Delta).
        /// </summary>
        int selectRow = 0;
        int selectColumn = 0;

        SpriteFont font;
        SpriteFont lineFont;
        Texture2D targetTexture;
        Texture2D startTexture;

        readonly string[] difficultyNames = { "Alpha", "Beta", "Gamma", "Delta" };
        readonly string[] kindNames = { "[Score]", "[Time]" };

        #endregion

        #region Initialization

        /// <summary>
        /// highScoreIndex is the line to highlight (see currentHighScoreIndex), -1 for none; the
        /// cursor starts on it. The caller is not kept: cancel always returns to the title menu.
        /// </summary>
        public HighScoreScreen(int highScoreIndex, GameScreen caller, PlayerIndex playerIndex)
        {
            this.highScoreIndex = highScoreIndex;
            this.playerIndex = playerIndex;

            if (highScoreIndex >= 0)
            {
                selectRow = (highScoreIndex / (difficultyNum * lineNum)) * lineNum + highScoreIndex % lineNum;
                selectColumn = (highScoreIndex / lineNum) % difficultyNum;
            }

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            font = Load<SpriteFont>(@"Fonts\MenuFont");
            lineFont = ScreenManager.Game.Content.Load<SpriteFont>("Fonts/GameScreenFont16px");
            targetTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/TargetCursor");
            startTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/startGuidePC");

            base.LoadContent();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Up and Down move through the ranks of both tables, Left and Right through the
        /// difficulties, both wrapping. Enter opens the chosen line; cancel goes to the title menu.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input.IsCancel(ControllingPlayer))
            {
                GoTitleScreen();
                return;
            }

            if (input.IsMenuUp(ControllingPlayer))
            {
                selectRow = (selectRow + kindNum * lineNum - 1) % (kindNum * lineNum);
                AudioManager.PlaySound("Select");
            }
            else if (input.IsMenuDown(ControllingPlayer))
            {
                selectRow = (selectRow + 1) % (kindNum * lineNum);
                AudioManager.PlaySound("Select");
            }

            if (input.IsMenuLeft(ControllingPlayer))
            {
                selectColumn = (selectColumn + difficultyNum - 1) % difficultyNum;
                AudioManager.PlaySound("Select");
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                selectColumn = (selectColumn + 1) % difficultyNum;
                AudioManager.PlaySound("Select");
            }

            if (input.IsEnter(ControllingPlayer))
            {
                GoSummaryScreen(selectRow / lineNum, selectColumn, selectRow % lineNum);
            }
        }

        /// <summary>
        /// Makes the line's map the target and opens SaveLoadScreen in its summary mode, which
        /// plays it. Empty lines and lines below the third place (the file keeps no map for them)
        /// do nothing.
        /// </summary>
        void GoSummaryScreen(int kind, int difficulty, int rank)
        {
            HighScoreLine line = saveData.highScoreLines[kind, difficulty, rank];
            if (line.name == string.Empty || rank >= mapLineNum)
                return;

            TargetMapData = new byte[Constants.highScoreMapSize];
            Buffer.BlockCopy(saveData.highScoreMap, GetMapOffset(kind, difficulty, rank), TargetMapData, 0, Constants.highScoreMapSize);
            TargetMapKind = line.difficulty;
            targetMapInfo = new MapInfo();
            targetMapInfo.kind = (byte)line.difficulty;

            Score score = new Score();
            score.floorScore = line.score;
            score.time = line.time;

            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("pauseBackground"), playerIndex);
            ScreenManager.AddScreen(new SaveLoadScreen(line.difficulty, score, false, GetLineIndex(kind, difficulty, rank)), playerIndex);
        }

        void GoTitleScreen()
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            ScreenManager.AddScreen(new BackgroundScreen("titleScreen"), ControllingPlayer);
            ScreenManager.AddScreen(new MainMenuScreen(), ControllingPlayer);
        }

        #endregion

        #region Draw

        /// <summary>
        /// Both tables one above the other, a column for each difficulty: rank, name and score
        /// (or time). The line at highScoreIndex is yellow, the cursor line sits on the target
        /// cursor.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScaledSpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            float alpha = TransitionAlpha;

            int marginX = viewport.Width / 16;
            int columnWidth = (viewport.Width - marginX * 2) / difficultyNum;
            int lineHeight = lineFont.LineSpacing;

            spriteBatch.Begin();

            string text = "HighScores";
            Vector2 size = font.MeasureString(text);
            float posY = viewport.Height / 14;
            spriteBatch.DrawString(font, text, new Vector2((int)((viewport.Width - size.X) / 2), (int)posY), Color.White * alpha);
            posY += font.LineSpacing * 1.5f;

            for (int kind = 0; kind < kindNum; kind++)
            {
                spriteBatch.DrawString(font, kindNames[kind], new Vector2(marginX, (int)posY), Color.LightBlue * alpha);
                posY += font.LineSpacing;

                for (int difficulty = 0; difficulty < difficultyNum; difficulty++)
                {
                    int x = marginX + columnWidth * difficulty;
                    spriteBatch.DrawString(lineFont, difficultyNames[difficulty], new Vector2(x, (int)posY), Color.LightBlue * alpha);

                    for (int rank = 0; rank < lineNum; rank++)
                    {
                        int y = (int)posY + lineHeight * (rank + 1);
                        HighScoreLine line = saveData.highScoreLines[kind, difficulty, rank];

                        if (selectRow == kind * lineNum + rank && selectColumn == difficulty)
                        {
                            spriteBatch.Draw(targetTexture, new Rectangle(x, y, columnWidth - 16, lineHeight), Color.White * alpha);
                        }

                        Color color = Color.White;
                        if (GetLineIndex(kind, difficulty, rank) == highScoreIndex)
                        {
                            color = Color.Yellow;
                        }

                        string name = "-";
                        string value = string.Empty;
                        if (line.name != string.Empty)
                        {
                            name = line.name;
                            value = (kind == (int)HighScoreKind.Score) ? line.score.ToString() : GetTimeString(line.time);
                        }

                        spriteBatch.DrawString(lineFont, (rank + 1).ToString(), new Vector2(x + 4, y), color * alpha);
                        spriteBatch.DrawString(lineFont, name, new Vector2(x + 28, y), color * alpha);
                        float valueX = x + columnWidth - 24 - lineFont.MeasureString(value).X;
                        spriteBatch.DrawString(lineFont, value, new Vector2((int)valueX, y), color * alpha);
                    }
                }
                posY += lineHeight * (lineNum + 1) + font.LineSpacing / 2;
            }

            // Only the top half of the start-guide texture is drawn, as SaveLoadScreen does.
            spriteBatch.Draw(startTexture, new Vector2(viewport.Width / 2 - startTexture.Width / 2, viewport.Height - 110),
                new Rectangle(0, 0, startTexture.Width, startTexture.Height / 2), Color.White * alpha);

            spriteBatch.End();
        }

        #endregion

        #region Save File

        /// <summary>
        /// The save file under the user's data folder, worked out at each use so that the folder
        /// can be changed through the environment. The folder need not exist yet: SaveHighscore
        /// makes it.
        /// </summary>
        static string GetSaveFilePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                saveFolderName, saveFileName);
        }

        /// <summary>
        /// Reads the save file into saveData, or starts a new save when there is none (default
        /// volumes, fall animation on, the first tutorial floor open), and applies its config.
        /// </summary>
        public static void LoadHighscores(PlayerIndex playerIndex)
        {
            string path = GetSaveFilePath();
            IsFileExist = File.Exists(path);
            if (IsFileExist)
            {
                SetSaveData(File.ReadAllBytes(path));
            }
            else
            {
                SetSaveData(new byte[Constants.saveDataSize]);
                saveData.config.seVolume = 3;
                saveData.config.bgmVolume = 2;
                saveData.config.fallAnimation = 1;
                saveData.clearInfo.tutorial[0] = 1;
            }
            HighscoreLoaded = true;
            AudioManager.Config = saveData.config;
        }

        /// <summary>
        /// Writes saveData to the save file. IsSaving is true while the file is written.
        /// </summary>
        public static void SaveHighscore(PlayerIndex? playerIndex)
        {
            IsSaving = true;
            string path = GetSaveFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, GetSaveDataBytes());
            IsFileExist = true;
            HighscoreSaved = true;
            IsSaving = false;
        }

        /// <summary>
        /// Forgets that the save data was loaded, so the next LoadHighscores reads the file again.
        /// </summary>
        public static void ClearStorage()
        {
            HighscoreLoaded = false;
        }

        /// <summary>
        /// Fills saveData from the bytes of a save file, in the block order of Constants.cs:
        /// config and clear flags, high-score lines, high-score maps, edit data, map slots.
        /// The config and clearInfo objects are kept and overwritten.
        /// </summary>
        static void SetSaveData(byte[] data)
        {
            int index = 0;

            SaveConfig config = saveData.config;
            config.language = data[index++];
            config.seVolume = data[index++];
            config.bgmVolume = data[index++];
            config.bgmNo = data[index++];
            config.fallAnimation = data[index++];

            ClearInfo clearInfo = saveData.clearInfo;
            Array.Copy(data, index, clearInfo.tutorial, 0, Constants.tutorialSize);
            index += Constants.tutorialSize;
            clearInfo.alpha = data[index++];
            clearInfo.beta = data[index++];
            clearInfo.gamma = data[index++];
            clearInfo.delta = data[index++];
            Array.Copy(data, index, clearInfo.extra, 0, Constants.extraSize);
            index += Constants.extraSize;
            Array.Copy(data, index, clearInfo.reserve, 0, Constants.reserveSize);
            index += Constants.reserveSize;

            for (int kind = 0; kind < kindNum; kind++)
                for (int difficulty = 0; difficulty < difficultyNum; difficulty++)
                    for (int rank = 0; rank < lineNum; rank++)
                    {
                        saveData.highScoreLines[kind, difficulty, rank] = new HighScoreLine(
                            GetName(data, index, lineNameSize),
                            BitConverter.ToInt32(data, index + lineScoreOffset),
                            (DifficultyMode)(difficulty + 1),
                            TimeSpan.FromMilliseconds(BitConverter.ToInt32(data, index + lineTimeOffset)));
                        index += Constants.highScoreSize;
                    }

            Array.Clear(saveData.highScoreMap);
            for (int kind = 0; kind < kindNum; kind++)
                for (int difficulty = 0; difficulty < difficultyNum; difficulty++)
                    for (int rank = 0; rank < mapLineNum; rank++)
                    {
                        Buffer.BlockCopy(data, index, saveData.highScoreMap, GetMapOffset(kind, difficulty, rank), Constants.highScoreMapSize);
                        index += Constants.highScoreMapSize;
                    }

            Array.Copy(data, index, saveData.editData, 0, Constants.editDataTotalSize);
            index += Constants.editDataTotalSize;

            for (int i = 0; i < Constants.mapDataSize; i++)
            {
                SaveMapData saveMapData = new SaveMapData();
                saveMapData.info.kind = data[index + Constants.offsetKind];
                saveMapData.info.year = data[index + Constants.offsetYear];
                saveMapData.info.month = data[index + Constants.offsetMonth];
                saveMapData.info.day = data[index + Constants.offsetDay];
                saveMapData.info.hour = data[index + Constants.offsetHour];
                saveMapData.info.minute = data[index + Constants.offsetMinute];
                index += Constants.mapTimeSize;
                Array.Copy(data, index, saveMapData.mapData, 0, Constants.highScoreMapSize);
                index += Constants.highScoreMapSize;
                saveData.saveMapData[i] = saveMapData;
            }
        }

        /// <summary>
        /// The bytes of the save file for saveData, laid out as SetSaveData reads them.
        /// </summary>
        static byte[] GetSaveDataBytes()
        {
            byte[] data = new byte[Constants.saveDataSize];
            int index = 0;

            SaveConfig config = saveData.config;
            data[index++] = config.language;
            data[index++] = config.seVolume;
            data[index++] = config.bgmVolume;
            data[index++] = config.bgmNo;
            data[index++] = config.fallAnimation;

            ClearInfo clearInfo = saveData.clearInfo;
            Array.Copy(clearInfo.tutorial, 0, data, index, Constants.tutorialSize);
            index += Constants.tutorialSize;
            data[index++] = clearInfo.alpha;
            data[index++] = clearInfo.beta;
            data[index++] = clearInfo.gamma;
            data[index++] = clearInfo.delta;
            Array.Copy(clearInfo.extra, 0, data, index, Constants.extraSize);
            index += Constants.extraSize;
            Array.Copy(clearInfo.reserve, 0, data, index, Constants.reserveSize);
            index += Constants.reserveSize;

            for (int kind = 0; kind < kindNum; kind++)
                for (int difficulty = 0; difficulty < difficultyNum; difficulty++)
                    for (int rank = 0; rank < lineNum; rank++)
                    {
                        HighScoreLine line = saveData.highScoreLines[kind, difficulty, rank];
                        SetName(data, index, lineNameSize, line.name);
                        BitConverter.GetBytes(line.score).CopyTo(data, index + lineScoreOffset);
                        BitConverter.GetBytes((int)line.time.TotalMilliseconds).CopyTo(data, index + lineTimeOffset);
                        index += Constants.highScoreSize;
                    }

            for (int kind = 0; kind < kindNum; kind++)
                for (int difficulty = 0; difficulty < difficultyNum; difficulty++)
                    for (int rank = 0; rank < mapLineNum; rank++)
                    {
                        Buffer.BlockCopy(saveData.highScoreMap, GetMapOffset(kind, difficulty, rank), data, index, Constants.highScoreMapSize);
                        index += Constants.highScoreMapSize;
                    }

            Array.Copy(saveData.editData, 0, data, index, Constants.editDataTotalSize);
            index += Constants.editDataTotalSize;

            for (int i = 0; i < Constants.mapDataSize; i++)
            {
                MapInfo info = saveData.saveMapData[i].info;
                data[index + Constants.offsetKind] = info.kind;
                data[index + Constants.offsetYear] = info.year;
                data[index + Constants.offsetMonth] = info.month;
                data[index + Constants.offsetDay] = info.day;
                data[index + Constants.offsetHour] = info.hour;
                data[index + Constants.offsetMinute] = info.minute;
                index += Constants.mapTimeSize;
                Array.Copy(saveData.saveMapData[i].mapData, 0, data, index, Constants.highScoreMapSize);
                index += Constants.highScoreMapSize;
            }

            return data;
        }

        /// <summary>
        /// An ASCII name of up to size bytes at offset, ending at the first zero byte.
        /// </summary>
        public static string GetName(byte[] data, int offset, int size)
        {
            return Encoding.ASCII.GetString(data, offset, size).TrimEnd('\0');
        }

        /// <summary>
        /// Writes name as ASCII at offset, cut to size bytes and padded with zero bytes.
        /// </summary>
        static void SetName(byte[] data, int offset, int size, string name)
        {
            Array.Clear(data, offset, size);
            Encoding.ASCII.GetBytes(name, 0, Math.Min(name.Length, size), data, offset);
        }

        #endregion

        #region High Scores

        /// <summary>
        /// Byte offset of a line's map in saveData.highScoreMap; difficulty is 0 for Alpha.
        /// </summary>
        static int GetMapOffset(int kind, int difficulty, int rank)
        {
            return GetLineIndex(kind, difficulty, rank) * Constants.highScoreMapSize;
        }

        /// <summary>
        /// The flat line index of currentHighScoreIndex; difficulty is 0 for Alpha.
        /// </summary>
        static int GetLineIndex(int kind, int difficulty, int rank)
        {
            return (kind * difficultyNum + difficulty) * lineNum + rank;
        }

        /// <summary>
        /// The rank the run would take in the table of kind, or lineNum when it does not enter it.
        /// A higher score, or a shorter time that is not zero (a lost stage has time 0), beats a
        /// line; an empty line is beaten by any run that enters that table.
        /// </summary>
        static int GetRank(HighScoreKind kind, int score, TimeSpan time, DifficultyMode difficulty)
        {
            if (kind == HighScoreKind.Time && time == TimeSpan.Zero)
                return lineNum;

            for (int rank = 0; rank < lineNum; rank++)
            {
                HighScoreLine line = saveData.highScoreLines[(int)kind, (int)difficulty - 1, rank];
                if (line.name == string.Empty)
                    return rank;
                if (kind == HighScoreKind.Score && score > line.score)
                    return rank;
                if (kind == HighScoreKind.Time && time < line.time)
                    return rank;
            }
            return lineNum;
        }

        /// <summary>
        /// True when the run enters the score table or the time table of difficulty.
        /// </summary>
        public static bool IsInHighscores(int score, TimeSpan time, DifficultyMode difficulty)
        {
            return GetRank(HighScoreKind.Score, score, time, difficulty) < lineNum ||
                   GetRank(HighScoreKind.Time, score, time, difficulty) < lineNum;
        }

        /// <summary>
        /// Puts the run into each table of difficulty that it enters, moving the lines below it
        /// (and their maps) down one place; with isSaveMap the target map is kept with the new line.
        /// currentHighScoreIndex records where it went.
        /// </summary>
        public static void PutHighScore(string name, int score, TimeSpan time, DifficultyMode difficulty, bool isSaveMap)
        {
            int difficultyIndex = (int)difficulty - 1;
            for (int kind = 0; kind < kindNum; kind++)
            {
                int rank = GetRank((HighScoreKind)kind, score, time, difficulty);
                currentHighScoreIndex[kind] = -1;
                if (rank >= lineNum)
                    continue;

                for (int i = lineNum - 1; i > rank; i--)
                {
                    saveData.highScoreLines[kind, difficultyIndex, i] = saveData.highScoreLines[kind, difficultyIndex, i - 1];
                    Buffer.BlockCopy(saveData.highScoreMap, GetMapOffset(kind, difficultyIndex, i - 1), saveData.highScoreMap, GetMapOffset(kind, difficultyIndex, i), Constants.highScoreMapSize);
                }
                saveData.highScoreLines[kind, difficultyIndex, rank] = new HighScoreLine(name, score, difficulty, time);

                byte[] map = new byte[Constants.highScoreMapSize];
                if (isSaveMap && TargetMapData != null)
                    map = TargetMapData;
                Buffer.BlockCopy(map, 0, saveData.highScoreMap, GetMapOffset(kind, difficultyIndex, rank), Constants.highScoreMapSize);

                currentHighScoreIndex[kind] = GetLineIndex(kind, difficultyIndex, rank);
            }
        }

        /// <summary>
        /// Saves the changed high scores.
        /// </summary>
        public static void HighScoreChanged()
        {
            SaveHighscore(null);
        }

        /// <summary>
        /// The time as the tables show it: minutes, seconds and hundredths, e.g. "03:07.25".
        /// </summary>
        public static string GetTimeString(TimeSpan time)
        {
            return string.Format("{0:00}:{1:00}.{2:00}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 10);
        }

        #endregion

        #region Tutorial

        /// <summary>
        /// Opens the floor after the cleared one: Jump..Monster2 open the next tutorial floor,
        /// Monster3 opens Extra 1 and Extra n opens Extra n + 1 (one bit each in clearInfo.extra,
        /// eight to a byte). Saves when that floor was not open yet, as the stages save their
        /// clear flag once; the caller runs on every frame of the cleared message.
        /// </summary>
        public static void SetTutorialClearInfo(FloorIndex floorIndex)
        {
            ClearInfo clearInfo = saveData.clearInfo;
            if (floorIndex < FloorIndex.Monster3)
            {
                if (clearInfo.tutorial[(int)floorIndex + 1] == 1)
                    return;
                clearInfo.tutorial[(int)floorIndex + 1] = 1;
            }
            else
            {
                int extra = floorIndex - FloorIndex.Monster3;
                byte bit = (byte)(1 << (extra % 8));
                if ((clearInfo.extra[extra / 8] & bit) != 0)
                    return;
                clearInfo.extra[extra / 8] |= bit;
            }
            SaveHighscore(null);
        }

        /// <summary>
        /// Makes a FloorInformation.xml floor the target edit data: the name, then rows y0..y9,
        /// each 20 cells written as two-digit hexadecimal bytes separated by spaces.
        /// </summary>
        public static void SetTargetFromXMLData(string name, string[] rows)
        {
            SetName(TargetEditData, 0, Constants.editNameSize, name);
            int index = Constants.editNameSize;
            for (int i = 0; i < 10; i++)
            {
                string[] cells = rows[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                for (int j = 0; j < 20; j++)
                {
                    TargetEditData[index++] = Convert.ToByte(cells[j], 16);
                }
            }
        }

        #endregion

        #region Edit Data

        /// <summary>
        /// The name of the target edit data.
        /// </summary>
        public static string GetEditMapName()
        {
            return GetName(TargetEditData, 0, Constants.editNameSize);
        }

        public static void SetMapName(string name)
        {
            SetName(TargetEditData, 0, Constants.editNameSize, name);
        }

        /// <summary>
        /// Stores the editor's map into the target edit data: the name, then size cell bytes.
        /// </summary>
        public static void SetEditData(string name, byte[] data, int size)
        {
            SetName(TargetEditData, 0, Constants.editNameSize, name);
            Array.Copy(data, 0, TargetEditData, Constants.editNameSize, size);
        }

        /// <summary>
        /// Makes editor slot index the target edit data; -1 keeps the current target.
        /// </summary>
        public static void SetTargetData(int index)
        {
            if (index >= 0)
            {
                Array.Copy(EditData, index * Constants.editDataSize, TargetEditData, 0, Constants.editDataSize);
            }
        }

        /// <summary>
        /// Empties the target edit data, so the editor starts on a blank map.
        /// </summary>
        public static void ClearTargetEditData()
        {
            Array.Clear(TargetEditData);
        }

        /// <summary>
        /// Copies the target edit data into editor slot index and saves.
        /// </summary>
        public static void CopyTargetToSaveData(int index)
        {
            Array.Copy(TargetEditData, 0, EditData, index * Constants.editDataSize, Constants.editDataSize);
            SaveHighscore(null);
        }

        #endregion

        #region Map Data

        /// <summary>
        /// Drops the target map, so the next stage generates a new one.
        /// </summary>
        public static void ClearTarget()
        {
            TargetMapData = null;
            targetMapInfo = new MapInfo();
        }

        /// <summary>
        /// Makes the played map the target: rows 8 to the fourth from last of map, two cells a
        /// byte (the high nibble of the cell in the even column, then that of the odd one), as
        /// GameplayScreen.RestoreMap reads it; with its date and difficulty.
        /// </summary>
        public static void SetTargetSaveData(DateTime date, byte[,] map, DifficultyMode difficulty)
        {
            byte[] data = new byte[Constants.highScoreMapSize];
            int index = 0;
            for (int i = 8; i < map.GetLength(0) - 4 && index < Constants.highScoreMapSize; i++)
            {
                for (int j = 0; j < map.GetLength(1) && index < Constants.highScoreMapSize; j += 2)
                {
                    data[index++] = (byte)((map[i, j] & 0xF0) | (map[i, j + 1] >> 4));
                }
            }

            TargetMapData = data;
            TargetMapKind = difficulty;
            targetMapInfo = new MapInfo();
            targetMapInfo.kind = (byte)difficulty;
            targetMapInfo.year = (byte)(date.Year - 2000);
            targetMapInfo.month = (byte)date.Month;
            targetMapInfo.day = (byte)date.Day;
            targetMapInfo.hour = (byte)date.Hour;
            targetMapInfo.minute = (byte)date.Minute;
        }

        /// <summary>
        /// Copies the target map into map slot index and saves; without a target map nothing
        /// is copied.
        /// </summary>
        public static void CopyTargetToSaveMapData(int index)
        {
            if (TargetMapData == null)
                return;

            SaveMapData saveMapData = saveData.saveMapData[index];
            CopyMapInfo(targetMapInfo, saveMapData.info);
            Array.Copy(TargetMapData, saveMapData.mapData, Constants.highScoreMapSize);
            SaveHighscore(null);
        }

        /// <summary>
        /// Makes map slot index the target map. False when the slot is empty.
        /// </summary>
        public static bool CopySaveMapDataToTarget(int index)
        {
            SaveMapData saveMapData = saveData.saveMapData[index];
            if (saveMapData.info.year == 0)
                return false;

            TargetMapData = (byte[])saveMapData.mapData.Clone();
            TargetMapKind = (DifficultyMode)saveMapData.info.kind;
            targetMapInfo = new MapInfo();
            CopyMapInfo(saveMapData.info, targetMapInfo);
            return true;
        }

        static void CopyMapInfo(MapInfo source, MapInfo destination)
        {
            destination.kind = source.kind;
            destination.year = source.year;
            destination.month = source.month;
            destination.day = source.day;
            destination.hour = source.hour;
            destination.minute = source.minute;
        }

        /// <summary>
        /// The first empty map slot, or 0 when every slot is used.
        /// </summary>
        public static int GetBlankIndexSaveMap()
        {
            for (int i = 0; i < Constants.mapDataSize; i++)
            {
                if (saveData.saveMapData[i].info.year == 0)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// Map slot index as SaveLoadScreen lists it, e.g. "2012.11.11 11:11(Gamma)"; "-" when empty.
        /// </summary>
        public static string GetSaveMapName(int index)
        {
            return GetMapInfoName(saveData.saveMapData[index].info);
        }

        /// <summary>
        /// The target map as GetSaveMapName shows a slot.
        /// </summary>
        public static string GetTargetSaveMapName()
        {
            return GetMapInfoName(targetMapInfo);
        }

        static string GetMapInfoName(MapInfo info)
        {
            if (info.year == 0)
                return "-";

            return string.Format("{0:0000}.{1:00}.{2:00} {3:00}:{4:00}({5})",
                2000 + info.year, info.month, info.day, info.hour, info.minute, (DifficultyMode)info.kind);
        }

        #endregion
    }
}
