/*
 * Indexes option parameters 0 to 5. EndOption, 6, comes right after the last one and equals their
 * count, which makes it the end marker.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    // オプションパラメータを表す。
    public enum OptionParameter {
        // ハイスコア表示。
        HighScore = 0,

        SEVolume = 1,

        BGMVolume = 2,

        BGMNo = 3,

        FallAnimation = 4,

        Exit = 5,

        // 終了判定。
        EndOption = 6,
    };

}
