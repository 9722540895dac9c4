/*
 * Provides the test fixtures. Hosts starts hosts.py once for the "stubs" collection, serving files
 * from a temp Root, and StandIn runs any python3 script from the stubs folder. Each script picks
 * its own port and reports it on its first output line. Parallel test runs are switched off for
 * the whole assembly, because tests change the current directory, environment variables and
 * api.rpc_url.
 */
using System;
using System.Diagnostics;
using System.IO;
using lansavex.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lansavex.Tests
{
    [CollectionDefinition("stubs")]
    public class StubsCollection : ICollectionFixture<Hosts> { }

    // Starts stubs/hosts.py once and points http_proxy at it, before any request is made.
    public class Hosts : IDisposable
    {
        /// <summary>
        /// Path of the built client assembly, passed to hosts.py and copied by the self-update
        /// test.
        /// </summary>
        public static readonly string Exe = typeof(QkNode).Assembly.Location;
        public readonly string Root = TempDir();
        public readonly string ExeSha1;
        private readonly StandIn hosts;

        public Hosts()
        {
            hosts = new StandIn("hosts.py", "--root \"" + Root + "\" --exe \"" + Exe + "\"");
            // StandIn already read the first line. The next one's third space-separated field is
            // the digest compared against HashFile's SHA1.
            ExeSha1 = hosts.Process.StandardOutput.ReadLine().Split(' ')[2];
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + hosts.Port);
        }

        public string Served(string host, string path)
        {
            // Each host name is a folder under Root, so Served("h", "a/b") reads Root/h/a/b.
            return File.ReadAllText(Path.Combine(Root, host, path));
        }

        public void Dispose()
        {
            hosts.Dispose();
        }

        // A new empty working directory, as the folder that holds lansavex.exe.
        public static string TempDir()
        {
            // A random file name gives a new, empty folder for each call.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    // A stand-in of stubs/, started on a free port, serving once constructed, ended on Dispose.
    public class StandIn : IDisposable
    {
        public readonly Process Process;
        public readonly string Port;

        public StandIn(string script, string args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries until a parent holds a stubs folder.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                // Trimming the trailing slash makes GetDirectoryName return the parent rather than
                // the same folder.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            // "--port 0" lets the script bind any free port.
            var info = new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", script) + "\" --port 0 " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Process = Process.Start(info);
            // Draining stderr asynchronously keeps a full pipe from blocking the script.
            Process.BeginErrorReadLine();
            // A null line means the script exited before printing anything.
            string line = Process.StandardOutput.ReadLine() ?? throw new Exception(script + " did not start");
            // The port is the text after the last colon, so "…:41234" yields "41234".
            Port = line.Substring(line.LastIndexOf(':') + 1);
        }

        public void Dispose()
        {
            Process.Kill();
            // Waiting for exit makes sure the process has ended before the next test starts.
            Process.WaitForExit();
        }
    }
}
