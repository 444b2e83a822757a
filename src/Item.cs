/*
 * Holds one attack item's stats: strength, delay between uses, noise volume, its OrderKind, a
 * count and a sound key. The constructor turns the interval into a TimeSpan and starts Count at
 * one. The getters return stored fields unchanged.
 */
using System;

namespace Quarriers
{
    /// <summary>
    /// Itemクラス
    /// </summary>
    public class Item
    {
        public float OffensiveStrength;
        public TimeSpan Interval;
        public int NoiseVolume;
        public string AttackSound = String.Empty;
        public OrderKind Kind;
        public int Count;
        public bool isPoison;


        public Item(float offensive, int interval, int volume, OrderKind kind, string sound)
        {
            OffensiveStrength = offensive;
            // The interval arrives in milliseconds, so 500 becomes a TimeSpan of half a second.
            Interval = TimeSpan.FromMilliseconds(interval);
            NoiseVolume = volume;
            Kind = kind;
            Count = 1;
            AttackSound = sound;
        }

        #region Method
        /// <summary>
        /// 鉱石の種類を取得します。
        /// </summary>
        public OrderKind GetKind()
        {
            return Kind;
        }

        /// <summary>
        /// 攻撃時の音を取得します。
        /// </summary>
        public string GetSound()
        {
            return AttackSound;
        }
        #endregion
    }
}
