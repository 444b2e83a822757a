/*
 * The eight directions take even values from 0 to 14 in steps of two. None is 16, the next even
 * value after them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    /// <summary>
    /// キャラクターテクスチャ画像のスライス位置の列挙値。
    /// </summary>
    public enum WalkingDirection {
        Down = 0,
        Up = 2,
        Left = 4,
        Right = 6,
        LeftDown = 8,
        RightDown = 10,
        LeftUp = 12,
        RightUp = 14,
        None = 16,
    }

}
