/*
 * Selectable languages: English with value 0 and Japanese with value 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum Language {
        English = 0,
        Japanese = 1,
    };

}
