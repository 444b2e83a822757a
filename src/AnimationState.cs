/*
 * Animation states valued in steps of eight. BossWing uses BreakDown as a frame index.
 */
namespace Quarriers {
    public enum AnimationState {
        Normal = 0,
        Crushed = 8,
        Quarrying = 16,
        Attack = 24,
        Growing = 32,
        BreakDown = 40,
    }
}
