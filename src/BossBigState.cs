/// <summary>
/// 大型Bossの状態を表す。
/// </summary>
namespace Quarriers {
    /// <summary>
    /// Normal, Worse and Worst sit five apart, each with a Front value four higher.
    /// </summary>
    public enum BossBigState {
        Normal = 0,
        NormalFront = 4,
        Worse = 5,
        WorseFront = 9,
        Worst = 10,
        WorstFront = 14,
        Grow = 15,
        Dead = 16,
        Damaged = 17,
    }
}
