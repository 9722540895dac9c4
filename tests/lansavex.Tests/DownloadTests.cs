/*
 * Drives QkNode's download and install steps against files served by hosts.py through the shared
 * Hosts fixture. Each test runs in a fresh temporary directory. Expected URLs and hashes come from
 * the served config.json. The tests cover fresh installs, keeping the previous file as ".old",
 * rejecting files whose hash differs, and self-update, which runs the program under mono as a
 * child process.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using lansavex.Service;
using Xunit;

namespace lansavex.Tests
{
    /// <summary>
    /// Joins the "stubs" collection to share one Hosts instance, which starts hosts.py once for all
    /// these tests.
    /// </summary>
    [Collection("stubs")]
    public class DownloadTests
    {
        /// <summary>
        /// Host names the proxy serves; each is also a folder under Hosts.Root.
        /// </summary>
        private const string Config = "static.node-config.example", Files = "files.node-host.example";
        private readonly Hosts hosts;
        private readonly IDictionary<string, object> config;

        // Each test works in a new folder, as the client works in the one that holds it.
        public DownloadTests(Hosts hosts)
        {
            this.hosts = hosts;
            // Parsed before the directory change, although Served reads from the absolute Root and
            // does not depend on it.
            config = (IDictionary<string, object>)SimpleJson.SimpleJson.DeserializeObject(hosts.Served(Config, "app/qk-node/config.json"));
            // The current directory is process-wide, which is one reason parallel test runs are
            // switched off.
            Directory.SetCurrentDirectory(Hosts.TempDir());
        }

        // Mono on Linux reports the kernel's version, below 10: the win7 keys apply.
        [Fact]
        public void UpdateConfigInfoTakesTheServedConfig()
        {
            var node = new QkNode();
            node.UpdateConfigInfo();
            Assert.Equal(config["file_win7_url_x64"], node.file_url_x64);
            // Upper-cased because HashFile returns uppercase hex.
            Assert.Equal(config["file_win7_hash_x64"].ToString().ToUpper(), node.file_hash_x64);
            // The chaindata URL is file_host, then "chaindata", then chaindata_date, then ".zip".
            Assert.Equal(config["file_host"] + "chaindata" + config["chaindata_date"] + ".zip", node.chaindata_url);
        }

        [Fact]
        public void CheckExeInstallsAndReplacesTheNode()
        {
            var node = new QkNode();
            node.UpdateConfigInfo();
            node.CheckExe();
            Assert.Equal(node.file_hash_x64, Util.Util.HashFile("fullnode/qk_node.exe", "sha1"));

            // Content whose hash differs makes the next CheckExe replace the file and keep this
            // one as qk_node.exe.old.
            File.WriteAllText("fullnode/qk_node.exe", "an older node");
            node.CheckExe();
            Assert.Equal(node.file_hash_x64, Util.Util.HashFile("fullnode/qk_node.exe", "sha1"));
            Assert.Equal("an older node", File.ReadAllText("fullnode/qk_node.exe.old"));

            // a legacy install's ipfs.exe gives way to a qkfile.exe just installed
            File.WriteAllText("fullnode/ipfs.exe", "a legacy qkfile");
            // Setting the qkfile fields directly makes CheckExe also install qkfile.exe, since
            // UpdateConfigInfo did not fill them here.
            node.qkfile_url_x64 = config["qkfile_url_x64"].ToString();
            node.qkfile_hash_x64 = config["qkfile_hash_x64"].ToString().ToUpper();
            node.CheckExe();
            Assert.Equal(node.qkfile_hash_x64, Util.Util.HashFile("fullnode/qkfile.exe", "sha1"));

            File.Delete("fullnode/qk_node.exe");
            node.file_hash_x64 = new string('0', 40);
            // With the exe gone and a hash the served file does not have, Update must not leave
            // any qk_node.exe in place.
            node.Update();
            Assert.False(File.Exists("fullnode/qk_node.exe"));
        }

        [Fact]
        public void AddQkfileChecksTheHash()
        {
            Directory.CreateDirectory("fullnode");
            var node = new QkNode { qkfile_url_x64 = "https://" + Files + "/none.zip" };
            // A URL the host does not serve makes AddQkfile return false.
            Assert.False(node.AddQkfile());

            node.qkfile_url_x64 = config["qkfile_url_x64"].ToString();
            // The right URL with no expected hash set still fails, and no qkfile.exe is left
            // behind.
            Assert.False(node.AddQkfile());
            Assert.False(File.Exists("fullnode/qkfile.exe"));

            node.qkfile_hash_x64 = config["qkfile_hash_x64"].ToString().ToUpper();
            Assert.True(node.AddQkfile());
            Assert.Equal(node.qkfile_hash_x64, Util.Util.HashFile("fullnode/qkfile.exe", "sha1"));
        }

        [Fact]
        public void AddRcloneInstallsRclone()
        {
            Directory.CreateDirectory("fullnode");
            Assert.True(new QkNode().AddRclone());
            // "MZ" is the header of a Windows executable, showing a real binary was put in place.
            Assert.StartsWith("MZ", File.ReadAllText("fullnode/rclone.exe"));

            File.WriteAllText("fullnode/rclone.exe.old", "left by an earlier update");
            Assert.True(new QkNode().AddRclone());
            // An existing rclone.exe.old is overwritten by the rclone.exe being replaced.
            Assert.StartsWith("MZ", File.ReadAllText("fullnode/rclone.exe.old"));
        }

        [Fact]
        public void Add7zRefusesAFileOfAnotherHash()
        {
            new QkNode().Add7z();
            // A download whose hash differs stays as 7zr.exe.new and is never renamed to 7zr.exe.
            Assert.True(File.Exists("7zr.exe.new"));
            Assert.False(File.Exists("7zr.exe"));
        }

        [Fact]
        public void UpdateStaticNodeWritesBothFiles()
        {
            Directory.CreateDirectory("fullnode/qk_poa");
            new QkNode().UpdateStaticNode();
            // static-nodes.json goes inside fullnode/qk_poa, while qk_poa.json sits beside that
            // folder.
            Assert.Equal(hosts.Served(Config, "app/pc/static-nodes.json"), File.ReadAllText("fullnode/qk_poa/static-nodes.json"));
            Assert.Equal(hosts.Served(Config, "app/pc/qk_poa.json"), File.ReadAllText("fullnode/qk_poa.json"));
        }

        // UpdateMain ends the process, so the program runs as one.
        [Fact]
        public void SelfUpdateReplacesAndRestartsTheExe()
        {
            // The built assembly is copied in so the child runs from the temp folder, as the
            // client does.
            File.Copy(Hosts.Exe, "lansavex.exe");
            string url = "https://" + Files + "/lansavex.exe";
            Run("selfupdate " + url + " " + new string('0', 40));
            Assert.True(File.Exists("lansavex.exe"));
            // A mismatched hash leaves the exe untouched and makes no backup.
            Assert.False(File.Exists("lansavex.exe.old"));

            // A matching hash moves the running exe to lansavex.exe.old and puts the download in
            // its place.
            Run("selfupdate " + url + " " + hosts.ExeSha1);
            Assert.True(File.Exists("lansavex.exe.old"));
            Assert.Equal(hosts.ExeSha1, Util.Util.HashFile("lansavex.exe", "sha1"));
            // the new exe, started with "update", installs the node
            for (int i = 0; i < 60 && !File.Exists("fullnode/qk_node.exe"); i++)
            {
                Thread.Sleep(500);
            }
            Assert.True(File.Exists("fullnode/qk_node.exe"));
        }

        private static void Run(string args)
        {
            // Waits only for the child it started, not for any process that child launches.
            using (Process p = Process.Start(new ProcessStartInfo("mono", "lansavex.exe " + args) { UseShellExecute = false }))
            {
                p.WaitForExit();
            }
        }
    }
}
