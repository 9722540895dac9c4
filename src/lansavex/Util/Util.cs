/*
 * Offers helpers to download a URL to a file, take a file's hex digest, and end all processes of a
 * given name. Download and kill failures are logged, not thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
namespace lansavex.Util
{
    public static class Util
    {
        public static bool DownloadFile(string url, string path)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(url, path);
                }
                return true;
            }
            catch (Exception e)
            {
                Logging.Log("下载失败:" + url + " " + e.Message);
                // Failure yields false rather than an exception, so callers must check the result.
                return false;
            }
        }

        public static string HashFile(string path, string algorithm)
        {
            if (!File.Exists(path))
            {
                // A missing file gives "", which never equals a real digest, so a hash comparison
                // treats it as a mismatch.
                return "";
            }
            using (HashAlgorithm hash = HashAlgorithm.Create(algorithm))
            using (FileStream stream = File.OpenRead(path))
            {
                // BitConverter writes uppercase pairs joined by dashes, such as "A1-0F"; removing
                // them gives "A10F". A SHA1 digest therefore comes out as 40 uppercase characters.
                return BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "");
            }
        }

        public static void CloseProcess(string name)
        {
            // GetProcessesByName matches names without the ".exe" extension.
            foreach (Process process in Process.GetProcessesByName(name))
            {
                try
                {
                    process.Kill();
                    // Waiting until the process has ended lets the caller rely on it being gone
                    // when this returns.
                    process.WaitForExit();
                }
                catch (Exception e)
                {
                    Logging.Log(e);
                }
            }
        }
    }
}
