namespace DisplayWidgetCenter.CustomComponent
{
    /// <summary>
    /// RadioButton 圖示位置列舉
    /// </summary>
    public enum RadioButtonIconPosition
    {
        /// <summary>
        /// 圖示顯示於左側 (預設)
        /// </summary>
        Left,

        /// <summary>
        /// 圖示顯示於右側
        /// </summary>
        Right,

        /// <summary>
        /// 不顯示圖示，僅顯示文字
        /// </summary>
        None
    }
}
