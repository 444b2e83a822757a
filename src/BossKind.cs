using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    // ボスの種類。
    public enum BossKind {
        // ボスはいない。
        None = 0,

        // 大型ボス。
        Big,

        // 羽型ボス。
        Wing,

        // 砲台ボス。
        Turret,
    };

}
