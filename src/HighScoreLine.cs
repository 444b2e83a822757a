/*
 * Holds one high-score entry: a name, an integer score, the play time and the difficulty. The
 * constructor sets all four, and they stay in public fields for callers to read or change.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
namespace Quarriers
{
    class HighScoreLine
    {
        #region Information

        public string name;
        public int score;
        public TimeSpan time;
        public DifficultyMode difficulty;

        #endregion


        #region Constructor

        /// <summary>
        /// The parameters take difficulty before time, unlike the order of the fields.
        /// </summary>
        public HighScoreLine(string name, int score, DifficultyMode difficulty, TimeSpan time)
        {
            this.name = name;
            this.score = score;
            this.time = time;
            this.difficulty = difficulty;
        }

        #endregion
    }
}
