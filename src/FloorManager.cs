/*
 * Holds floor layouts read from XML in a static dictionary keyed by FloorIndex, plus the bit masks
 * used to decode a cell's numeric value. FloorInfo is null until LoadFloors has run, and IsLoaded
 * turns true only after every floor element has been read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace Quarriers
{
    /// <summary>
    /// フロア、環境情報
    ///   下位4ビット 背景情報
    ///     0 通常
    ///     1 壁
    ///     2 階段
    ///     4 宝箱
    ///   
    ///   9～12ビット 配置物
    ///     256 足軽
    ///     512 鉄砲隊
    ///     768 僧
    ///     1024 プレイヤー
    ///     1280 忍者
    ///     1536 魔女
    ///     1792 ネズミ
    ///     2048 ボス
    ///     2304 犬
    ///   
    ///   5～8ビット レベル
    ///   
    ///   13～16ビット 方向 (鉄砲隊のみ有効値)
    /// </summary>    
    public static class FloorManager
    {
        public static Dictionary<FloorIndex, Floor> FloorInfo
        {
            get { return floorDic; }
        }

        public static bool IsLoaded
        {
            get { return isLoaded; }
        }

        /// <summary>
        /// Every floor has exactly this many rows, y0 through y9, kept as raw strings.
        /// </summary>
        public const int FloorNum = 10;
        

        //背景情報
        public const ulong MATRIX_BACK = 15;
        /// <summary>
        /// Wall, stairs and box are codes within the low four bits and are read by masking with
        /// MATRIX_BACK.
        /// </summary>
        public const ulong MATRIX_BACK_WALL = 1;
        public const ulong MATRIX_BACK_STAIRS = 2;
        public const ulong MATRIX_BACK_BOX = 4;

        /* 箱の全パラメータ */
        public const ulong MATRIX_BACK_BOX_NUM = 0xffff0000;

        /// <summary>
        /// Bits 9 to 12 (mask 0xF00) hold one object code, not independent flags. MONK is 0x300,
        /// which includes the 0x100 bit of ASHIGARU, so compare (value &amp; MATRIX_OBJECT) against
        /// a code for equality instead of testing single bits.
        /// </summary>
        public const ulong MATRIX_OBJECT = 0b_0000_0000_0000_0000_0000_1111_0000_0000;

        //9～12ビット 配置物
        //0000 0000 0000 0000 0000 1111 0000 0000
        public const ulong MATRIX_OBJECT_ASHIGARU = 0b_0000_0000_0000_0000_0000_0001_0000_0000;
        public const ulong MATRIX_OBJECT_TEPPOUTAI = 0b_0000_0000_0000_0000_0000_0010_0000_0000;
        public const ulong MATRIX_OBJECT_PLAYER = 0b_0000_0000_0000_0000_0000_0100_0000_0000;
        public const ulong MATRIX_OBJECT_BOSS = 0b_0000_0000_0000_0000_0000_1000_0000_0000;
        public const ulong MATRIX_OBJECT_MONK = 0b_0000_0000_0000_0000_0000_0011_0000_0000;
        public const ulong MATRIX_OBJECT_NINJA = 0b_0000_0000_0000_0000_0000_0101_0000_0000;
        public const ulong MATRIX_OBJECT_WIZARD = 0b_0000_0000_0000_0000_0000_0110_0000_0000;
        public const ulong MATRIX_OBJECT_MOUSE = 0b_0000_0000_0000_0000_0000_0111_0000_0000;
        public const ulong MATRIX_OBJECT_DOG = 0b_0000_0000_0000_0000_0000_1001_0000_0000;

        /// <summary>
        /// Level sits in bits 5 to 8, so a masked value of 0x20 is level 2 after a right shift by
        /// 4.
        /// </summary>
        public const ulong MATRIX_OBJECT_LEVEL = 0b_0000_0000_0000_0000_0000_0000_1111_0000;

        public const ulong MATRIX_OBJECT_TEPPOUTAI_DIR = 0b_0000_0000_0000_0000_1111_0000_0000_0000;

        /// <summary>
        /// Masks for the low and high byte of a 16-bit value: 0x3205 gives 0x05 and 0x3200.
        /// </summary>
        public const ulong BOX_ITEM_NUM = 0x00ff;
        public const ulong BOX_ITEM_PROBABILITY = 0xff00;

        static Dictionary<FloorIndex, Floor> floorDic;

        static bool isLoaded = false;

        public static FloorIndex? floorIndex
        {
            get;
            set;
        }

        public static void LoadFloors(XDocument doc)
        {
            // Replaces any earlier set. A duplicate Index makes Add throw, an unknown Index makes
            // Enum.Parse throw (letter case is ignored), and a missing y element throws on .Value;
            // each of these leaves isLoaded as it was.
            floorDic = new Dictionary<FloorIndex, Floor>();

            foreach (XElement floorElement in doc.Element("Floors").Elements("Floor"))
            {
                floorDic.Add((FloorIndex)Enum.Parse(typeof(FloorIndex), floorElement.Attribute("Index").Value, true),
                             new Floor { FloorInfo = new string[FloorNum] { 
							floorElement.Element("y0").Value,floorElement.Element("y1").Value,floorElement.Element("y2").Value,floorElement.Element("y3").Value,floorElement.Element("y4").Value,
                            floorElement.Element("y5").Value,floorElement.Element("y6").Value,floorElement.Element("y7").Value,floorElement.Element("y8").Value,floorElement.Element("y9").Value} });
            }

            isLoaded = true;
        }

    }



}
