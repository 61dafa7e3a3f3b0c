namespace RenviLix
{
    /// <summary>
    /// 新JSON アニメーションフレームパラメータークラス
    /// </summary>
    public class AnimationFrame_Json_New
    {
        #region プロパティ
        /// <summary>
        /// フレーム番号
        /// </summary>
        public int Frame { get; set; }
        /// <summary>
        /// ファイル名
        /// </summary>
        public string Image { get; set; }
        /// <summary>
        /// X座標
        /// </summary>
        public int X { get; set; }
        /// <summary>
        /// Y座標
        /// </summary>
        public int Y { get; set; }
        /// <summary>
        /// 時間（ms）
        /// </summary>
        public int Delay { get; set; }
        #endregion
        #region コンストラクタ
        /// <summary>
        /// 新JSON アニメーションフレームパラメータークラス
        /// </summary>
        public AnimationFrame_Json_New()
        {

        }
        #endregion
    }
}
