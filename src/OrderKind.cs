global using BlockKind = Quarriers.OrderKind;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;


namespace Quarriers {
    // セット順序を表す列挙。
    public enum OrderKind {
        //このブロックがない
        None = 0,
        // Names of None as BlockKind (the alias at the top of this file) in Energy.cs and Series.cs.
        空気 = None,
        BlockKindNone = None,
        /// <summary>
        /// BossWing line-of-sight treats this like None, as empty space.
        /// </summary>
        NonePattern = 1,
        CupsuleLeftUp = 2,
        CupsuleRightUp = 3,
        CupsuleLeftDown = 4,
        CupsuleRightDown = 5,
        FallenBlock = 6,
        //壊すことができるブロック
        Block = 16,
        //壊すことができるブロック(上に穴がないもの）
        BlockTop = 17,
        QuarryingBlock = 18,
        QuarryingMonster = 19,

        /// <summary>
        /// Kinds are grouped in steps of 16, with item kinds from 240 upward.
        /// </summary>
        HardBlock = 32,
        Rock = 48,
        Player = 128,
        Teleporter = 144,
        Battery = 160,
        Energy = 176,
        Monster = 192,
        Increase = 208,
        SelectedCase = 224,
        //治療　治癒　回復
        Health = 240,
        //防御力アップ
        ChainMail = 241,
        Yari = 242,
        Teppou = 243,
        Samonji = 244,
        Katana = 245,
        Stick = 246,
    };
}
