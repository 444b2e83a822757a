namespace Quarriers {
    /// <summary>
    /// ゲーム時の難易度種別の列挙。
    /// </summary>
    public enum DifficultyMode {
        /// <summary>アルファ版</summary>
        Alpha = 1,
        /// <summary>ベータ版</summary>
        Beta,
        /// <summary>ガンマ版</summary>
        Gamma,
        /// <summary>デルタ版</summary>
        Delta,
        /// <summary>EditMap</summary>
        Editor,
        /// <summary>Tutorial</summary>
        Tutorial
    };

}
