/*
 * Cursor kinds with non-consecutive values: Arrow 0, Location 2, Disable 4 and Enable 5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    public enum CursorKind {
        Arrow = 0,
        Location = 2,
        Disable = 4,
        Enable = 5,
    }
}
