/*
 * Sends text or stream content to the browser as a file download. It also offers directory helpers
 * for climbing to parent paths, copying trees, pruning old files and resolving relative paths.
 * Every OutputFile overload funnels into OutputFileBase, passing null for any unspecified charset
 * or content type so the base applies its defaults, and the base ends the response once written.
 * DirectoryCopy recurses through subdirectories with the same flags, and RestrictFileCount keeps
 * only the newest files.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;


using System.Collections.Concurrent;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Resources;
using Newtonsoft.Json;

namespace MyLibrary
{
    /// <summary>
    /// File 的摘要描述
    /// </summary>
    public static class FileExt
    {
        #region static method

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（字串）
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pContent"></param>
        /// <param name="pCharset"></param>
        /// <param name="pContentType"></param>
        private static void OutputFileBase(string pFileName, string pContent, MemoryStream pMemoryStream, string pCharset, string pContentType)
        {


            // The current handler must be a Page, since the request and response are reached
            // through it.
            var page = HttpContext.Current.Handler as System.Web.UI.Page;


            // A null or empty charset falls back to big5 and a null or empty content type to
            // text/plain. The charset sets both the encoding used to write pContent and the
            // declared charset.
            pCharset = !string.IsNullOrEmpty(pCharset) ? pCharset : "big5";
            pContentType = !string.IsNullOrEmpty(pContentType) ? pContentType : "text/plain";

            // Only browsers whose capability name is IE get the file name passed through
            // UrlPathEncode; all others receive it unchanged.
            if (page.Request.Browser.Browser=="IE")
            {
                pFileName = page.Server.UrlPathEncode(pFileName);
            }

            // Clearing discards anything already buffered, such as page markup, so the download
            // contains only the file.
            page.Response.Clear();
            page.Response.AppendHeader("Content-Disposition", "attachment; filename=" + pFileName);
            page.Response.ContentType = pContentType;
            page.Response.ContentEncoding = System.Text.Encoding.GetEncoding(pCharset);
            page.Response.Charset = pCharset;

            // A non-empty string wins over the stream. The stream is written only when the string
            // is empty and the stream has data; with neither, the response is sent with headers
            // but no body.
            if (!String.IsNullOrEmpty(pContent))
            {
                page.Response.Write(pContent);
            }
            else if (pMemoryStream != null && pMemoryStream.Length > 0)
            {
                pMemoryStream.WriteTo(page.Response.OutputStream);
            }


            // Response.End stops the request after flushing, so no code after an OutputFile call
            // runs; ASP.NET does this by throwing ThreadAbortException.
            page.Response.End();

        }


        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（字串）
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pContent"></param>
        public static void OutputFile(string pFileName, string pContent, string pCharset, string pContentType)
        {
            // Passing null for the stream makes the base write pContent.
            OutputFileBase(pFileName,pContent,null,pCharset, pContentType);
        }

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（字串），預設 big5 
        /// <para>如果是Excel，請改用其他多載方式</para>
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pContent"></param>
        public static void OutputFile(string pFileName, string pContent, string pCharset)
        {
            OutputFile(pFileName, pContent, pCharset, null);
        }

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（字串），預設 big5，並以純文字型態輸出，
        /// <para>如果是Excel，請改用其他多載方式</para>
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pContent"></param>
        public static void OutputFile(string pFileName, string pContent)
        {
            OutputFile(pFileName, pContent, null, null);
        }

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（Stream）
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pMemoryStream"></param>
        public static void OutputFile(string pFileName,MemoryStream pMemoryStream,string pCharset,string pContentType)
        {
            // Passing null content makes the base write the stream instead.
            OutputFileBase(pFileName, null, pMemoryStream, pCharset, pContentType);
        }

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（Stream）
        /// <para>如果是Excel，請改用其他多載方式</para>
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pMemoryStream"></param>
        /// <param name="pCharset"></param>
        public static void OutputFile(string pFileName, MemoryStream pMemoryStream, string pCharset)
        {
            OutputFile(pFileName, pMemoryStream,pCharset, null);
        }

        /// <summary>
        /// 立即回應用戶檔案下載(直接加上下檔指示)，並直接輸出檔案（Stream），預設 big5，並以純文字型態輸出，
        /// <para>如果是Excel，請改用其他多載方式</para>
        /// </summary>
        /// <param name="pFileName"></param>
        /// <param name="pMemoryStream"></param>
        public static void OutputFile(string pFileName, MemoryStream pMemoryStream)
        {
            OutputFile(pFileName, pMemoryStream, null, null);
        }






        /// <summary>
        /// 往目錄上層尋找
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pLevel"></param>
        /// <returns></returns>
        public static string GetParentPath(string pFilePath, int pLevel)
        {
           
            // Each step replaces the path with its parent, and climbing stops early at the root.
            // For C:\a\b\c.txt, level 2 gives C:\a, level 9 gives C:\, and level 0 returns the
            // input unchanged.
            string retVal = pFilePath;

            for (int i = 0; i < pLevel; i++)
            {
                if (Directory.GetParent(retVal) != null)
                {
                    retVal = Directory.GetParent(retVal).FullName;
                }
                else
                {
                    break;
                }
                
            }

            return retVal;
        }


        /// <summary>
        /// 往目錄上層尋找
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <returns></returns>
        public static string GetParentPath(string pFilePath)
        {
            return FileExt.GetParentPath(pFilePath,1);
        }

        /// <summary>
        /// 複製一個目錄
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        /// <param name="copySubDirs"></param>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs,bool pOverWrite)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException("來源目錄不存在或無法被找到：" + sourceDirName);
            }

            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }
            else
            {
                // An existing destination is accepted only when overwriting, and the same flag
                // then lets CopyTo replace files of the same name.
                if (!pOverWrite) { throw new Exception("目的目錄已存在，請先刪除！"); }
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, pOverWrite);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    // The recursion passes the same flags, so each nested level is created under
                    // the destination or, if it already exists, follows the overwrite rule.
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs,pOverWrite);
                }
            }
        }

        /// <summary>
        /// 複製一個目錄，如果目的目錄存在會丟出例外
        /// </summary>
        /// <param name="sourceDirName"></param>
        /// <param name="destDirName"></param>
        /// <param name="copySubDirs"></param>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryCopy(sourceDirName, destDirName, copySubDirs,false);
        }


        /// <summary>
        /// 限制某一層目錄中只能有多少個檔案，如果超過一定數量，將懱掉之前的檔案
        /// </summary>
        /// <param name="pDirPathName"></param>
        /// <param name="pMaxCount"></param>
        public static void RestrictFileCount(string pDirPathName, int pMaxCount, string pSearchPattern)
        {
            if (string.IsNullOrEmpty(pDirPathName)) { throw new ArgumentNullException("pDirPathName"); }
            // Zero is rejected; the count is how many of the newest files to keep.
            if (pMaxCount == 0) { throw new ArgumentOutOfRangeException("pMaxCount"); }

            DirectoryInfo di = new DirectoryInfo(pDirPathName);
            FileInfo[] files;

            if (!string.IsNullOrEmpty(pSearchPattern))
            {
                // Only files directly in the directory are considered; GetFiles does not search
                // subdirectories here.
                files = di.GetFiles(pSearchPattern);
            }
            else
            {
                files = di.GetFiles();
            }

            if (files.Count() > pMaxCount)
            {
                // Files are ranked newest first by CreationTime and the first pMaxCount are kept,
                // so seven files and a limit of five delete the two oldest. Except works because
                // the kept FileInfo objects are the same instances as in files, so reference
                // equality matches them.
                IEnumerable<FileInfo> takeFiles = files.OrderByDescending(x => x.CreationTime).Take(pMaxCount);

                foreach (var file in files.Except(takeFiles))
                {
                    file.Delete();
                }
            }


        }

        public static void RestrictFileCount(string pDirPathName, int pMaxCount)
        {
            // A null pattern makes GetFiles return every file in the directory.
            RestrictFileCount(pDirPathName, pMaxCount, null);
        }

        /// <summary>
        /// 取得相對路徑的完整實際路徑
        /// </summary>
        /// <param name="pFileBasePath"></param>
        /// <param name="pRelativePath"></param>
        /// <returns></returns>
        [Obsolete("測試中，請勿使用！")]
        public static string GetDirectoryName(string pFileBasePath,string pRelativePath)
        {
            string retVal = string.Empty;

            // The directory part of the base path is used, so pFileBasePath is expected to name a
            // file. For example, C:\app\bin\x.dll with ..\cfg gives C:\app\cfg once GetFullPath
            // resolves the .. segment.
            string path1 = System.IO.Path.GetDirectoryName(pFileBasePath);

            retVal=System.IO.Path.GetFullPath(Path.Combine(path1, pRelativePath));

            return retVal;


        }

        #endregion

        

    }
}
