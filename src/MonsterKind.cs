/*
 * Monster colours: Green 0, Yellow 1 and Red 2. FragmentKind uses the same colour names with
 * values 1 to 3.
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
    /// モンスターの種類。
    /// </summary>
    public enum MonsterKind {
        Green = 0,

        Yellow = 1,

        Red = 2,
    }

}
