/*
 * Returns a Visual Studio automation project's FullName as its path, turning any exception raised
 * while reading it into an empty string.
 */
using EnvDTE;
using System;

namespace MyLibrary
{
    /// <summary>
    /// EnvDteExt 的摘要描述
    /// </summary>
    public static class EnvDteExt
    {

        #region static method

        /// <summary>
        /// 取得物件路徑
        /// </summary>
        /// <param name="pProject"></param>
        /// <returns></returns>
        public static string GetPath(Project pProject)
        {
            try
            {
                return pProject.FullName;
            }
            catch (Exception)
            {
                return string.Empty;

            }
        }

        #endregion
    }
}
