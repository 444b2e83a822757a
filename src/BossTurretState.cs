/*
 * Turret boss states. Normal, Worse, Worst and Grow step by six, Dead and Damaged follow Grow one
 * apart, and Attack is 24.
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
    /// ボスの状態を表す。
    /// </summary>
    public enum BossTurretState {
        Normal = 0,
        Worse = 6,
        Worst = 12,
        Grow = 18,
        Dead = 19,
        Damaged = 20,
        Attack = 24,
    }

}
