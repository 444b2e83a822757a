/*
 * Numbers the floor slots. Jump comes first, then two Block and three Monster entries, then Extra1
 * to Extra32 at values 6 to 37. FloorEnd follows implicitly as 38, which equals the number of
 * named slots.
 */
namespace Quarriers {
    public enum FloorIndex {
        Jump = 0,
        Block1 = 1,
        Block2 = 2,
        Monster1 = 3,
        Monster2 = 4,
        Monster3 = 5,

        Extra1 = 6,
        Extra2 = 7,
        Extra3 = 8,
        Extra4 = 9,
        Extra5 = 10,
        Extra6 = 11,
        Extra7 = 12,
        Extra8 = 13,
        Extra9 = 14,
        Extra10 = 15,
        Extra11 = 16,
        Extra12 = 17,
        Extra13 = 18,
        Extra14 = 19,
        Extra15 = 20,
        Extra16 = 21,
        Extra17 = 22,
        Extra18 = 23,
        Extra19 = 24,
        Extra20 = 25,
        Extra21 = 26,
        Extra22 = 27,
        Extra23 = 28,
        Extra24 = 29,
        Extra25 = 30,
        Extra26 = 31,
        Extra27 = 32,
        Extra28 = 33,
        Extra29 = 34,
        Extra30 = 35,
        Extra31 = 36,
        Extra32 = 37,
        FloorEnd
    }
}
