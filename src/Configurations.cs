/*
 * Builds the per-difficulty starting settings from an XML document whose root is Difficulties and
 * whose children are Difficulty elements, keying each entry by the enum value in its ID attribute.
 * IsLoaded is cleared before parsing and set only after every element has been read without an
 * exception. The chosen DifficultyMode is stored separately and stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Quarriers
{
    public static class ConfigurationManager
    {
        /// <summary>
        /// 難易度設定の XML ドキュメントを読み込み
        /// 辞書型 modesConfiguration にセットする。
        /// </summary>

        // ステージ開始時の初期設定の辞書
        static Dictionary<DifficultyMode, Configuration> modesConfiguration;

        public static Dictionary<DifficultyMode, Configuration> ModesConfiguration
        {
            get
            {
                return modesConfiguration;
            }
        }

        static bool isLoaded = false;   // 変数[isLoaded]がコンフィグ設定済みフラグ

        public static bool IsLoaded
        {
            get
            {
                return isLoaded;
            }
        }

        // 難度設定（DifficultyMode）
        public static DifficultyMode? DifficultyMode { get; set; }

        public static void LoadConfiguration(XDocument doc)
        {
            // The flag and the dictionary are reset first, so a parse exception partway through
            // leaves IsLoaded false alongside a partly filled dictionary.
            isLoaded = false;
            modesConfiguration = new Dictionary<DifficultyMode, Configuration>();

            // 各「Difficulty」要素を難易度に結びつける。
            foreach (XElement element in doc.Element("Difficulties").Elements("Difficulty"))
            {
                // The ID is matched without regard to case, but the BossKind names are matched
                // with case (ignoreCase false). A repeated ID makes Add throw ArgumentException,
                // and a missing child element throws NullReferenceException at Value.
                modesConfiguration.Add((DifficultyMode)Enum.Parse(typeof(DifficultyMode), element.Attribute("ID").Value, true),
                    new Configuration()
                    {
                        EnergyBulletNum = int.Parse(element.Element("EnergyBulletNum").Value),
                        MonsterNum = int.Parse(element.Element("MonsterNum").Value),
                        HealthNum = int.Parse(element.Element("HealthNum").Value),
                        BossKind1 = (BossKind)Enum.Parse(Type.GetType("Quarriers.BossKind"), element.Element("BossKind1").Value, false),
                        BossKind2 = (BossKind)Enum.Parse(Type.GetType("Quarriers.BossKind"), element.Element("BossKind2").Value, false),
                        BossKindMatch = (BossKind)Enum.Parse(Type.GetType("Quarriers.BossKind"), element.Element("BossKindMatch").Value, false),
                        isExistRock = bool.Parse(element.Element("isExistRock").Value),
                        isExistHardBlock = bool.Parse(element.Element("isExistHardBlock").Value),
                     }
                );
            }
            isLoaded = true;
        }
    }

    // 難易度設定の構造体。
    public struct Configuration
    {
        /// <summary>
        /// Configuration is a struct, so an entry read from ModesConfiguration is a copy, and
        /// setting its properties does not change the stored entry.
        /// </summary>
        public int EnergyBulletNum { get; set; }
        public int MonsterNum { get; set; }
        public int HealthNum { get; set; }
        public BossKind BossKind1 { get; set; }
        public BossKind BossKind2 { get; set; }
        public BossKind BossKindMatch { get; set; }
        public bool isExistRock { get; set; }
        public bool isExistHardBlock { get; set; }
    }
}
