namespace b_Setup.Common
{
    /// <summary>
    /// 线别，值即线号 1–6
    /// </summary>
    public enum LineNoEnum
    {
        /// <summary>
        /// The numbers are shown and saved as text, so renumbering changes what gets saved.
        /// </summary>
        Line_No_1 = 1,
        Line_No_2 = 2,
        Line_No_3 = 3,
        Line_No_4 = 4,
        Line_No_5 = 5,
        Line_No_6 = 6
    }
}
