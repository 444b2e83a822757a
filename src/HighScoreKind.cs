/*
 * Selects whether a high score ranks by score or by time. None, value 2, stands for neither.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    // ハイスコアの種別。
    public enum HighScoreKind {
        // スコア。
        Score = 0,

        // 時間。
        Time,

        None,
    }

}
