/*
 * Score keeps one stage's tallies: a floor score raised by monster kills, first-aid box and energy
 * conversion counts, defeated enemies, whether the player was hit, HP and elapsed time. The bonus
 * properties turn the two counts into points at 1000 each, and TotalScore adds both bonuses to the
 * floor score. The constructor and Clear reset the same fields to the same starting values.
 */
using System;

namespace Quarriers
{

    public class Score
    {

        #region Field

        /// <summary>
        /// HPの最大値
        /// </summary>
        const float HPMax = 100;             
        const int warningLevelMax = 4;
        const int energyConversionValue = 1000;
        const int firstAidValue = 1000;

        public int floorScore;
        public int firstAidBoxNum; // 回復箱
        public int energyConversionNum;

        public int defeatedEnemyNum; // 倒した敵の数
        public bool attacked;        // 攻撃をくらったかどうか
        public float HP;               // ゲーム オーバー判定に使われる変数
        public TimeSpan time;

        #endregion

        #region Property

        public int EnergyBonus
        {
            get
            {
                return energyConversionNum * energyConversionValue;
            }
        }

        public int FirstAidBonus
        {
            get
            {
                return firstAidBoxNum * firstAidValue;
            }
        }

        public int TotalScore
        {
            get
            {
                // Example: floor score 600, 2 first-aid boxes and 3 conversions give 600 + 2000 +
                // 3000 = 5600, the same as floorScore + FirstAidBonus + EnergyBonus.
                return floorScore +
                    firstAidBoxNum * firstAidValue +
                    energyConversionNum * energyConversionValue;
            }
        }

        #endregion

        /// <summary>
        /// ステージ毎にスコアを初期化する
        /// </summary>
        public Score()
        {
            floorScore = 0;
            defeatedEnemyNum = 0;
            attacked = false;
            energyConversionNum = 0;
            firstAidBoxNum = 0;
            HP = Score.HPMax;
            time = TimeSpan.Zero;
        }
        /// <summary>
        /// 階別スコアの加算
        /// </summary>
        /// <param name="creature"></param>
        public void SetScore(Creature creature)
        {
            // The first matching type wins: red adds 300, yellow 200, green 100, and any other
            // creature adds nothing; defeatedEnemyNum is not changed here.
            if (creature is RedMonster)
            {
                floorScore += 300;
            }
            else if (creature is YellowMonster)
            {
                floorScore += 200;
            }
            else if (creature is GreenMonster)
            {
                floorScore += 100;
            }
        }

        /// <summary>
        /// Resets the object for reuse between stages, with HP back to HPMax (100) and time to
        /// zero.
        /// </summary>
        public void Clear()
        {
            floorScore = 0;
            firstAidBoxNum = 0;
            defeatedEnemyNum = 0;
            energyConversionNum = 0;
            attacked = false;
            HP = Score.HPMax;
            time = TimeSpan.Zero;
        }

    }
}
