/*
 * Lists thirteen creature states, numbered 0 to 12. BossWing.Update branches on Chase, Caution,
 * Search, Normal and Attack, and reaches Return through SetStateReturn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum CreatureState {
        Normal = 0,
        Caution = 1,
        Search = 2,//捜索
        Chase = 3,//チェイス
        Dead = 4,
        Return = 5,
        Attack = 6,//攻撃
        Escape = 7,//逃げる
        Move = 8,
        Construct = 9,
        Stay = 10,
        Growing = 11,
        Ready = 12,
    }

}
