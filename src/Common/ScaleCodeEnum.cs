namespace b_Setup.Common
{
    /// <summary>
    /// 秤的种类：主秤、微量秤
    /// </summary>
    public enum ScaleCodeEnum
    {
        MainScale,
        MicroScale
    }
}
