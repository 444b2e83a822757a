/*
 * Names which side a collision touched: none, a side, the top or the bottom, numbered 0 to 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum CollisionKind {
        None = 0,

        //横がぶつかった
        Side = 1,
        //上
        Top = 2,
        //下
        Bottom = 3,
    }
}
