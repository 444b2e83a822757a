/*
 * Groups fixed sizes and offsets as compile-time Int32 constants. Several totals are products of
 * smaller sizes, for example editDataTotalSize 3456 = editDataSize 216 × editNum 16.
 */
using System;

namespace Quarriers {
    internal static class Constants {
        public const Int32 configSize = 32;
        public const Int32 tutorialSize = 10;
        public const Int32 extraSize = 4;
        public const Int32 reserveSize = 9;
        public const Int32 highScoreSize = 8 * 3;
        /// <summary>
        /// 960 is highScoreSize 24 times 40.
        /// </summary>
        public const Int32 highScoreTotalSize = 960;
        public const Int32 highScoreMapSize = 2280;
        /// <summary>
        /// 54720 is highScoreMapSize 2280 times highScoreSize 24.
        /// </summary>
        public const Int32 highScoreMapTotalSize = 54720;
        public const Int32 editDataTotalSize = 3456;
        public const Int32 mapDataSize = 8;
        public const Int32 mapTimeSize = 6;
        public const Int32 editNum = 16;
        public const Int32 editNameSize = 16;
        public const Int32 editDataSize = 216;
        public const Int32 saveDataSize = 77456;
        public const Int32 offsetKind = 0;
        public const Int32 offsetYear = 1;
        public const Int32 offsetMonth = 2;
        public const Int32 offsetDay = 3;
        public const Int32 offsetHour = 4;
        public const Int32 offsetMinute = 5;
    }
}
