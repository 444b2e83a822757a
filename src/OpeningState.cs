/*
 * Opening steps numbered 0 to 4 in listed order: None, Fall, Collision, Wakeup and StartMusic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum OpeningState {
        None = 0,
        Fall = 1,
        Collision = 2,
        Wakeup = 3,
        StartMusic = 4,
    }

}
