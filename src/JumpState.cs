/*
 * Jump kinds ordered by length: None 0, Short 1 and Long 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum JumpState {
        None = 0,
        Short = 1,
        Long = 2,
    }

}
