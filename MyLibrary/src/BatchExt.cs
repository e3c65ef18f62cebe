using System;
using System.Diagnostics;

namespace MyLibrary
{
    /// <summary>
    /// 簡化 .bat 執行時所需的作業
    /// </summary>
    public static class BatchExt
    {
        #region *** Sub Function ***

        /// <summary>
        /// 執行檔案
        /// </summary>
        /// <param name="pFileName">檔案名稱（需要包含路徑）</param>
        /// <param name="pArguments">執行參數</param>
        /// <param name="pWorkingDirectory">執行所需檔案的資料夾</param>
        /// <param name="pIsHidden">是否要用隱藏的方式執行</param>
        /// <param name="pIsAsync">是否要非同步執行</param>
        /// <param name="pIsSyncRedirectMsg">是否要同步轉向執行結果</param>
        /// <returns>執行結果訊息</returns>
        private static string Execute(string pFileName, string pArguments, string pWorkingDirectory, bool pIsHidden, bool pIsAsync, bool pIsSyncRedirectMsg)
        {
            // An empty string is returned whenever the call is asynchronous or output is not
            // redirected.
            string rtnVal = string.Empty;

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = pFileName;
            psi.Arguments = pArguments;
            psi.WorkingDirectory = pWorkingDirectory;
            if (pIsHidden)
            {
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                psi.CreateNoWindow = true;
            }
            // The asynchronous path keeps the shell-execute default, which cannot redirect
            // streams. The synchronous path turns shell execute off, which redirection requires.
            if (!pIsAsync)
            {
                psi.UseShellExecute = false;

                if (pIsSyncRedirectMsg)
                {
                    psi.RedirectStandardOutput = true;
                    psi.RedirectStandardError = true;
                }
            }

            Process process = new Process();
            process.StartInfo = psi;
            process.Start();

            if (!pIsAsync)
            {
                if (pIsSyncRedirectMsg)
                {
                    // Both streams are drained while the child runs, so a child with much output
                    // never waits on a full pipe.
                    var errorTask = process.StandardError.ReadToEndAsync();
                    string outputMsg = process.StandardOutput.ReadToEnd();
                    string errorMsg = errorTask.Result;
                    // The first stream's text is returned if it is non-empty. Otherwise the second
                    // stream's text is returned.
                    rtnVal = (!string.IsNullOrEmpty(outputMsg)) ? outputMsg : errorMsg;
                }
                // In the synchronous path, the method blocks until the child process exits, with no
                // timeout.
                process.WaitForExit();
            }

            return rtnVal;
        }

        #endregion

        /// <summary>
        /// 執行檔案
        /// </summary>
        /// <param name="pFileName">檔案名稱（需要包含路徑）</param>
        /// <param name="pArguments">執行參數</param>
        /// <param name="pIsHidden">是否要用隱藏的方式執行</param>
        /// <param name="pIsAsync">是否要非同步執行</param>
        /// <param name="pIsSyncRedirectMsg">是否要同步轉向執行結果</param>
        /// <returns>執行結果訊息</returns>
        public static string Execute(string pFileName, string pArguments, bool pIsHidden, bool pIsAsync, bool pIsSyncRedirectMsg)
        {
            // A null working directory means the child process starts in the caller's current
            // directory.
            return Execute(pFileName, pArguments, null, pIsHidden, pIsAsync, pIsSyncRedirectMsg);
        }

        /// <summary>
        /// 執行 CMD 指令碼
        /// </summary>
        /// <param name="pCmd">指令碼內容（一個指令一行）</param>
        /// <returns>執行結果訊息</returns>
        [Obsolete("測試中，請勿使用！")]
        public static string ExecuteCmd(params string[] pCmd)
        {
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "cmd.exe";
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // Commands are fed through standard input, one per line, so this needs UseShellExecute
            // false.
            psi.RedirectStandardInput = true;

            Process process = new Process();
            process.StartInfo = psi;
            process.Start();

            foreach (var item in pCmd)
            {
                process.StandardInput.WriteLine(item);
            }
            // The trailing "exit" ends the shell, which lets the reads below reach end of stream
            // and return. Both streams are drained together, so neither pipe fills.
            process.StandardInput.WriteLine("exit");

            var errorTask = process.StandardError.ReadToEndAsync();
            string outputMsg = process.StandardOutput.ReadToEnd();
            string errorMsg = errorTask.Result;
            process.WaitForExit();

            return (!string.IsNullOrEmpty(outputMsg)) ? outputMsg : errorMsg;
        }
    }
}
