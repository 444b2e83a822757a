using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    /// <summary>
    /// GameScreen状態を表す。
    /// </summary>
    public enum ScreenState {
        /// <summary>GameScreenが開いた状態から通常状態へ遷移する状態</summary>
        TransitionOn = 0,

        /// <summary>GameScreenが通常状態の状態</summary>
        Active,

        /// <summary>GameScreenが終わろうとしている状態</summary>
        TransitionOff,

        /// <summary>GameScreenが隠れている状態</summary>
        Hidden,
    }

}
