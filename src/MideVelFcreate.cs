namespace midevel
{
    /// <summary>
    /// FinanceType 的分隔符：显示名 + ClaseSplit + 类名
    /// </summary>
    public static class MideVelFcreate
    {
        public static string ClaseSplit = "*";
    }
}
