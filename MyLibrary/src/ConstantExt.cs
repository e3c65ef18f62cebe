namespace MyLibrary
{
    /// <summary>
    /// 常數
    /// </summary>
    public static class ConstantExt
    {
        /// <summary>
        /// 新號
        /// </summary>
        public static string NewNoName
        {
            // Display text shared across the application; callers may compare against this exact
            // string.
            get { return "新號"; }
        }
    }
}
