/*
 * Holds one floor as an array of strings in FloorInfo.
 */
namespace Quarriers {
    public struct Floor {
        public string[] FloorInfo;
    }
}
