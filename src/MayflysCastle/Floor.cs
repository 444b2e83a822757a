/*
 * One floor: ten ulong values for two boxes of five items each, a BackGround string, and a
 * two-dimensional ulong FloorInfo grid.
 */
namespace MayflysCastle {
    public struct Floor {
        public ulong Box1Item1;
        public ulong Box1Item2;
        public ulong Box1Item3;
        public ulong Box1Item4;
        public ulong Box1Item5;
        public ulong Box2Item1;
        public ulong Box2Item2;
        public ulong Box2Item3;
        public ulong Box2Item4;
        public ulong Box2Item5;
        public string BackGround;
        public ulong[,] FloorInfo;
    }
}
