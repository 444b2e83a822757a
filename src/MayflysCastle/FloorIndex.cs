/*
 * Numbers ten floors from 0 to 9. FloorEnd, 10, equals the floor count.
 */
namespace MayflysCastle {
    public enum FloorIndex {
        Floor1 = 0,
        Floor2 = 1,
        Floor3 = 2,
        Floor4 = 3,
        Floor5 = 4,
        Floor6 = 5,
        Floor7 = 6,
        Floor8 = 7,
        Floor9 = 8,
        Floor10 = 9,
        FloorEnd = 10,
    }
}
