/*
 * Replaces the running lansavex.exe with a downloaded build and relaunches it. UpdateMain first
 * clears leftover .new and .old files, then downloads to lansavex.exe.new and compares its SHA-1
 * with the expected hash. On a match it swaps the files by renaming and starts the new executable
 * with the argument "update", then ends the current process. A hash mismatch or any exception is
 * only logged, and the current executable keeps running. All paths are relative, so they resolve
 * against the process's current working directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
namespace lansavex.Service
{
    internal class AutoUpdate
    {
        /// <summary>
        /// Set to true just before the new executable is started and this process exits.
        /// </summary>
        public static bool need_restart = false;

        public static void UpdateMain(string main_url, string main_hash)
        {
            try
            {
                if (File.Exists("lansavex.exe.new"))
                {
                    File.Delete("lansavex.exe.new");
                }
                if (File.Exists("lansavex.exe.old"))
                {
                    // A failure to delete the old copy is ignored so the rest of the update can
                    // still run.
                    try
                    {
                        File.Delete("lansavex.exe.old");
                    }
                    catch
                    {

                    }
                }
                // URLs of 30 characters or fewer are treated as "no update" and nothing is
                // downloaded.
                if (main_url.Length > 30)
                {
                    lansavex.Util.Util.DownloadFile(main_url, "lansavex.exe.new");
                    string exe_hash = lansavex.Util.Util.HashFile("lansavex.exe.new", "sha1");
                    if (exe_hash == main_hash)
                    {
                        // The current executable is renamed aside rather than deleted, and the
                        // verified copy then takes its name.
                        File.Move("lansavex.exe", "lansavex.exe.old");
                        File.Move("lansavex.exe.new", "lansavex.exe");
                        lansavex.Util.Logging.Log("更新文件完成，准备重启客户端");
                        Thread.Sleep(5000);
                        need_restart = true;
                        Process.Start("lansavex.exe", "update");
                        Environment.Exit(0);
                    }
                    else
                    {
                        lansavex.Util.Logging.Log("更新文件出错，hash值不匹配,exe_hash:" + exe_hash + " main_hash:" + main_hash);
                    }
                }
            }
            catch (Exception e)
            {
                lansavex.Util.Logging.Log(e);
            }
        }
    }
}
