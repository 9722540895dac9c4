/*
 * Keeps a local node's executables under ./fullnode in line with a remote config, and talks to the
 * running node over JSON-RPC. UpdateConfigInfo fills the expected download URLs and SHA-1 hashes.
 * CheckExe compares the files on disk with them and calls Update, AddQkfile or Add7z to download
 * and replace what differs. Each updater extracts one named entry from a zip to a .new file,
 * checks it and rotates it into place through .old. Static *_ing flags are shared by all instances
 * so a second call returns at once while one update runs. The RPC methods go through api.rpc and
 * parse the "result" member.
 */
using lansavex.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
namespace lansavex.Service
{
    public  class QkNode
    {

        public string path = "./fullnode/";
        /// <summary>
        /// Subfolder of ./fullnode that receives static-nodes.json in UpdateStaticNode.
        /// </summary>
        public string data_path = "qk_poa";
        /// <summary>
        /// Expected hash of block 0, checked by CheckBlock to confirm the node is on this chain.
        /// </summary>
        public string genesis_block_hash = "0xbd034f687d3173c1ab178d81f06406d1fc32bbd9a7a0681d2dcb6d68d499737e";
        /// <summary>
        /// Static busy flags, one per component, so concurrent callers on any instance skip an
        /// update already in progress.
        /// </summary>
        public static bool update_core_ing = false;
        public static bool update_qkfile_ing = false;
        public static bool update_rclone_ing = false;
        public static bool update_7z_ing = false;
        public string addressWidth = "64";
        /// <summary>
        /// Empty until UpdateConfigInfo succeeds; CheckExe treats a short URL as "config not loaded
        /// yet".
        /// </summary>
        public string file_hash_x64 = "";
        public string file_url_x64 = "";


        /// <summary>
        /// Default qkfile package, replaced by the remote config only on Windows 10 and later.
        /// </summary>
        public string qkfile_hash_x64 = "5BFA420732E280FC07DB9C881ED4BACE30B9A9CE";
        public string qkfile_url_x64 = "https://files.node-host.example/qkfile-windows-amd64-0.26.0-win7-096f510.zip";
        public string rclone_url = "https://files.node-host.example/rclone-v1.65.2-windows-amd64.zip";
        public string chaindata_date = "20250703";
        public string chaindata_url = "https://files.node-host.example/chaindata20250703.zip";

        public QkNode()
        {

            // Builds the snapshot URL from chaindata_date; for "20250703" the name ends in
            // chaindata20250703.zip.
            chaindata_url = "https://files.node-host.example/chaindata" + chaindata_date + ".zip";

        }

        /// <summary>
        /// Escapes a value for placement inside a JSON string literal in the hand-built RPC bodies.
        /// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
        /// not doubled again: a"b\ becomes a\"b\\. Null gives an empty string.
        /// </summary>
        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Downloads the remote config and overwrites the target URLs and hashes with its values.
        /// Hashes are upper-cased so that the ordinary case-sensitive comparisons in CheckExe,
        /// Update and AddQkfile line up with them. A missing key throws and is logged; fields
        /// assigned before that key keep their new values.
        /// </summary>
        public void UpdateConfigInfo()
        {
            try
            {
                api a = new api();
                // A fresh GUID in the query string makes each request URL unique, so caches do not
                // return an older config.
                string txt = a.GetWebContent("https://static.node-config.example/app/qk-node/config.json?v=" + Guid.NewGuid().ToString());
                // Replies of 10 characters or fewer are treated as empty, and every field keeps
                // its current value.
                if (txt.Length > 10)
                {
                    var json_data = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(txt);
                    lansavex.Util.Logging.Log("版本号" + Environment.OSVersion.Version.ToString());
                    // OS major version below 10 selects the win7 keys; those systems keep the
                    // default qkfile package.
                    if (Environment.OSVersion.Version.Major < 10)
                    {
                        lansavex.Util.Logging.Log("win7设备");
                        file_hash_x64 = json_data["file_win7_hash_x64"].ToString().ToUpper();
                        file_url_x64 = json_data["file_win7_url_x64"].ToString();

                    }
                    else
                    {
                        file_hash_x64 = json_data["file_hash_x64"].ToString().ToUpper();
                        file_url_x64 = json_data["file_url_x64"].ToString();
                        qkfile_hash_x64 = json_data["qkfile_hash_x64"].ToString().ToUpper();
                        qkfile_url_x64 = json_data["qkfile_url_x64"].ToString();
                    }


                    chaindata_date = json_data["chaindata_date"].ToString();
                    // Snapshot URL is file_host + "chaindata" + date + ".zip"; with date 20250703
                    // it ends in chaindata20250703.zip.
                    chaindata_url = json_data["file_host"].ToString() + "chaindata"+chaindata_date+ ".zip";
                }

            }
            catch (Exception e)
            {
                lansavex.Util.Logging.Log(e);
            }
        }

        /// <summary>
        /// Checks the installed components and starts whatever updates they need. If the config has
        /// not been loaded, it only loads it and returns, so a second call is needed to do the
        /// checks. A missing or mismatched qk_node.exe starts Update and returns early, which skips
        /// the qkfile and 7zr checks on that pass.
        /// </summary>
        public void CheckExe()
        {
            if (file_url_x64.Length < 3)
            {
                UpdateConfigInfo();
                lansavex.Util.Logging.Log("配置不存在");
                return;
            }

            // Opens the INI config at the application folder; the object is not used further here.
            Service.INI ini = new Service.INI(Application.StartupPath + @"\config.ini");
            if (!Directory.Exists("./fullnode"))
            {
                Directory.CreateDirectory("./fullnode");
            }
            if (File.Exists("./fullnode/qk_node.exe.old"))
            {
                File.Delete("./fullnode/qk_node.exe.old");
            }
            if (File.Exists("./fullnode/qkfile.exe.old"))
            {
                try
                {
                    File.Delete("./fullnode/qkfile.exe.old");
                }
                catch
                {
                    // If the old qkfile copy cannot be deleted, the qkfile process is closed; the
                    // file itself stays until a later pass.
                    lansavex.Util.Util.CloseProcess("qkfile");
                }
            }
            if (File.Exists("./fullnode/qk_node.exe.new"))
            {
                File.Delete("./fullnode/qk_node.exe.new");
            }

            if (!File.Exists("./fullnode/qk_node.exe"))
            {

                lansavex.Util.Logging.Log("当前工作目录:" + Directory.GetCurrentDirectory());
                lansavex.Util.Logging.Log("主程序不存在");
                Update();
                return;
            }
            string node_exe_hash = lansavex.Util.Util.HashFile("./fullnode/qk_node.exe", "sha1");
            string qkfile_hash = lansavex.Util.Util.HashFile("./fullnode/qkfile.exe", "sha1");
            // A SHA-1 hex digest has 40 characters, so a shorter expected hash means the config is
            // unusable and nothing is replaced.
            if (file_hash_x64.Length < 40)
            {
                lansavex.Util.Logging.Log("配置错误");
                return;
            }
            if (file_hash_x64 != node_exe_hash)
            {
                lansavex.Util.Logging.Log("file_hash_x64：" + file_hash_x64 + " node_exe_hash:" + node_exe_hash);
                Update();
                return;
            }
            // A qkfile hash that differs from the expected one triggers a reinstall, but unlike
            // the core this does not end the check.
            if (qkfile_hash != qkfile_hash_x64)
            {
                AddQkfile();
            }
            if (File.Exists("./fullnode/qkfile.exe.new"))
            {
                File.Delete("./fullnode/qkfile.exe.new");
            }


            // An existing ipfs.exe is renamed to qkfile.exe when qkfile.exe is absent, so it
            // counts as the installed copy.
            if (File.Exists("./fullnode/ipfs.exe") && !File.Exists("./fullnode/qkfile.exe"))
            {
                File.Move("./fullnode/ipfs.exe", "./fullnode/qkfile.exe");
            }

            if (!File.Exists("./fullnode/qkfile.exe"))
            {
                try
                {
                    AddQkfile();
                }
                catch (Exception e)
                {
                    lansavex.Util.Logging.Log(e);
                }
               
            }
            // 7zr.exe is looked for in the working directory itself, not in ./fullnode.
            if (!File.Exists("./7zr.exe"))
            {
                try
                {
                    Add7z();
                }
                catch (Exception e)
                {
                    lansavex.Util.Logging.Log(e);
                }

            }
        }

        /// <summary>
        /// Asks the node for block 0 and returns false only when it returns a well-formed hash that
        /// differs from genesis_block_hash. Any other outcome, including an RPC or parse failure,
        /// returns true.
        /// </summary>
        public bool CheckBlock()
        {
            try
            {
                api a = new api();
                string response = a.rpc("{\"jsonrpc\":\"2.0\",\"method\":\"eth_getBlockByNumber\",\"params\":[\"0x0\",false],\"id\":50}");
                var json_data = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                var native_result = json_data["result"].ToString();
                // The "result" object is turned back into text and parsed again to get a
                // dictionary of its fields.
                var res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(native_result);
                // 66 characters is "0x" plus 64 hex digits; hashes of any other length are not
                // compared.
                if (res["hash"].ToString().Length == 66)
                {
                    if (res["hash"].ToString() != genesis_block_hash)
                    {
                        return false;

                    }
                }
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Returns the fields of the eth_syncing result as a dictionary. A failed call, or a result
        /// that does not parse to a JSON object, ends in the catch and yields null.
        /// </summary>
        public IDictionary<string, Object> SyncStatus()
        {
            try
            {
                api a = new api();
                string response = a.rpc("{\"jsonrpc\":\"2.0\",\"method\":\"eth_syncing\",\"params\":[],\"id\":68}");
                var json_data = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                var native_result = json_data["result"].ToString();
                var res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(native_result);
                return res;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Returns the node's enode URL from admin_nodeInfo, or an empty string on any failure.
        /// </summary>
        public string GetId()
        {
            try
            {
                api a = new api();
                string response = a.rpc("{\"jsonrpc\":\"2.0\",\"method\":\"admin_nodeInfo\",\"params\":[],\"id\":122}");
                var json_data = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                var native_result = json_data["result"].ToString();
                var res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(native_result);
                return res["enode"].ToString();
            }
            catch
            {
                return "";
            }

        }

        /// <summary>
        /// Downloads the core package, extracts qk_node.exe, checks its SHA-1 against file_hash_x64
        /// and installs it. The running qk_node process is closed first so the file can be
        /// replaced. A copy whose hash differs is deleted and the loop moves on to later entries.
        /// The busy flag is cleared in finally on every path.
        /// </summary>
        public void Update()
        {
            if (update_core_ing)
            {
                lansavex.Util.Logging.Log("核心已经在更新中了");
                return;
            }
            lansavex.Util.Util.CloseProcess("qk_node");
            update_core_ing = true;

     
                lansavex.Util.Logging.Log("开始更新核心组件:" + file_url_x64);
                try
                {
                    // Random name in the temp folder, so concurrent downloads do not share a file.
                    string zip_file = Path.GetTempPath() + Path.GetRandomFileName();
                    lansavex.Util.Util.DownloadFile(file_url_x64, zip_file);
                    if (!File.Exists(zip_file))
                    {
                        lansavex.Util.Logging.Log("核心下载失败");
                        update_core_ing = false;
                        return;
                    }

                    // 打开ZIP文件进行读取
                    using (FileStream zipToOpen = new FileStream(zip_file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                    {
                        // 遍历ZIP中的所有文件
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            // entry.Name is the file name without its folder, so qk_node.exe
                            // matches at any depth inside the zip.
                            if (entry.Name == "qk_node.exe")
                            {

                                // 打开ZIP中的文件流
                                using (Stream fileStreamInZip = entry.Open())
                                using (Stream newfile = new FileStream("./fullnode/qk_node.exe.new", FileMode.Create))
                                {
                                    int data = 0;
                                    while ((data = fileStreamInZip.ReadByte()) != -1)
                                    {
                                        newfile.WriteByte((byte)data);
                                    }
                                    // Closes the stream so the complete file is on disk before it
                                    // is hashed.
                                    newfile.Close();
                                    string new_hash = lansavex.Util.Util.HashFile("./fullnode/qk_node.exe.new", "sha1");
                                    if (new_hash != file_hash_x64)
                                    {
                                        lansavex.Util.Logging.Log("核心文件hash值不匹配,new_hash:" + new_hash + " file_hash_x64:" + file_hash_x64);
                                        File.Delete("./fullnode/qk_node.exe.new");
                                        continue;
                                    }
                                    if (File.Exists("./fullnode/qk_node.exe"))
                                    {
                                        // The current binary is moved to .old before the checked
                                        // copy takes its name; CheckExe deletes the .old file on
                                        // its next run.
                                        File.Move("./fullnode/qk_node.exe", "./fullnode/qk_node.exe.old");

                                    }
                                    File.Move("./fullnode/qk_node.exe.new", "./fullnode/qk_node.exe");
                                    update_core_ing = false;


                                    lansavex.Util.Logging.Log("更新核心组件完成");
                                }



                            }
                        }
                    }
                    File.Delete(zip_file);



                }
                catch (Exception e)
                {
                    lansavex.Util.Logging.Log(e);
                    update_core_ing = false;
                }
                finally
                {
                    update_core_ing = false;
                }
      

        }

        /// <summary>
        /// Downloads the rclone package and installs rclone.exe from it through .new and .old
        /// rotation. There is no catch, so download or file errors reach the caller, and finally
        /// still clears the busy flag. Returns true whenever no exception occurs, even if the zip
        /// held no rclone.exe.
        /// </summary>
        public bool AddRclone()
        {
            if (update_rclone_ing)
            {
                lansavex.Util.Logging.Log("rclone已经在更新中了");
                return false;
            }
            update_rclone_ing = true;

            lansavex.Util.Logging.Log("开始更新rclone组件");
            try
            {
                string zip_file = Path.GetTempPath() + Path.GetRandomFileName();
                lansavex.Util.Util.DownloadFile(rclone_url, zip_file);
                using (FileStream zipToOpen = new FileStream(zip_file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                {
                    // 遍历ZIP中的所有文件
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.Name == "rclone.exe")
                        {
                            // 打开ZIP中的文件流
                            using (Stream fileStreamInZip = entry.Open())
                            using (Stream newfile = new FileStream("./fullnode/rclone.exe.new", FileMode.Create))
                            {
                                int data = 0;
                                while ((data = fileStreamInZip.ReadByte()) != -1)
                                {
                                    newfile.WriteByte((byte)data);
                                }
                                newfile.Close();
                                if (File.Exists("./fullnode/rclone.exe"))
                                {
                                    // Removes any earlier .old copy first so the rename to .old
                                    // has a free target name.
                                    File.Delete("./fullnode/rclone.exe.old");
                                    File.Move("./fullnode/rclone.exe", "./fullnode/rclone.exe.old");

                                }
                                File.Move("./fullnode/rclone.exe.new", "./fullnode/rclone.exe");
                                update_rclone_ing = false;

                                lansavex.Util.Logging.Log("开始更新rclone组件");
                            }



                        }
                    }
                }
                File.Delete(zip_file);
            }
            finally
            {
                update_rclone_ing = false;
            }
            return true;
        }

        /// <summary>
        /// Downloads and installs qkfile.exe, following the same extract, hash-check and rotate
        /// steps as Update. It returns true only if a copy with the expected hash was moved into
        /// place. When an update is already running, it closes the qkfile process and returns
        /// false.
        /// </summary>
        public bool AddQkfile()
        {

            if (update_qkfile_ing)
            {
                lansavex.Util.Util.CloseProcess("qkfile");
                lansavex.Util.Logging.Log("qkfile已经在更新中了");
                return false;
            }
            update_qkfile_ing = true;
            bool updated = false;

            lansavex.Util.Logging.Log("开始更新qkfile组件");
            try
            {
                string zip_file = Path.GetTempPath() + Path.GetRandomFileName();
                // qkfile_url_x64 and qkfile_hash_x64 come from the defaults or from
                // UpdateConfigInfo on Windows 10 and later.
                lansavex.Util.Util.DownloadFile(qkfile_url_x64, zip_file);
                using (FileStream zipToOpen = new FileStream(zip_file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
                {
                    // 遍历ZIP中的所有文件
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.Name == "qkfile.exe")
                        {
                            // 打开ZIP中的文件流
                            using (Stream fileStreamInZip = entry.Open())
                            using (Stream newfile = new FileStream("./fullnode/qkfile.exe.new", FileMode.Create))
                            {
                                int data = 0;
                                while ((data = fileStreamInZip.ReadByte()) != -1)
                                {
                                    newfile.WriteByte((byte)data);
                                }
                                newfile.Close();
                                string new_hash = lansavex.Util.Util.HashFile("./fullnode/qkfile.exe.new", "sha1");
                                if (new_hash != qkfile_hash_x64)
                                {
                                    lansavex.Util.Logging.Log("qkfile文件hash值不匹配,new_hash:" + new_hash + " qkfile_hash_x64:" + qkfile_hash_x64);
                                    File.Delete("./fullnode/qkfile.exe.new");
                                    update_qkfile_ing = false;
                                    continue;
                                }
                                if (File.Exists("./fullnode/qkfile.exe"))
                                {
                                    File.Delete("./fullnode/qkfile.exe.old");
                                    File.Move("./fullnode/qkfile.exe", "./fullnode/qkfile.exe.old");

                                }
                                File.Move("./fullnode/qkfile.exe.new", "./fullnode/qkfile.exe");
                                update_qkfile_ing = false;
                                // Set only after the verified file has taken the final name, so a
                                // caller can tell whether anything was installed.
                                updated = true;


                                lansavex.Util.Logging.Log("开始更新qkfile组件");
                            }
                        }
                    }
                }
                File.Delete(zip_file);
            }
            catch (Exception e)
            {
                lansavex.Util.Logging.Log(e);
            }
            finally
            {
                update_qkfile_ing = false;
            }



            // False after a hash mismatch, an exception or a zip without qkfile.exe.
            return updated;
        }

        /// <summary>
        /// Downloads 7zr.exe directly as a plain file, not a zip, and renames it into place. This
        /// happens only if the download reports success and the file's SHA-1 equals the fixed
        /// expected value. Returns true only in that case; every other path clears the busy flag
        /// and returns false.
        /// </summary>
        public bool Add7z()
        {


            if (update_7z_ing)
            {

                lansavex.Util.Logging.Log("7z已经在更新中了");
                return false;
            }
            update_7z_ing = true;

            lansavex.Util.Logging.Log("开始更新7z组件");
            try
            {
                string zip_file = Path.GetTempPath() + Path.GetRandomFileName();
                // The && short-circuits, so the file is hashed only after DownloadFile returns
                // true.
                if (lansavex.Util.Util.DownloadFile("https://cdn.file-mirror.example/ipfs/QmVqEMYpLNLZFkgP4wJiczx8QFydxsAeFnSS8s4QAnLF9A/", "./7zr.exe.new") && lansavex.Util.Util.HashFile("./7zr.exe.new", "sha1") == "3051A64087552B9FEF8B575A291163AEACA51A3D")
                {

                    File.Move("./7zr.exe.new", "./7zr.exe");
                    update_7z_ing = false;
                    return true;
                }
                else
                {
                    update_7z_ing = false;
                }
            }
            catch
            {
                update_7z_ing = false;
            }




            return false;
        }

        /// <summary>
        /// Refreshes the peer list into ./fullnode/qk_poa/static-nodes.json and the chain file
        /// ./fullnode/qk_poa.json. Failures are ignored, so existing copies stay in place. Only the
        /// peer list gets a unique query string to bypass caches.
        /// </summary>
        public void UpdateStaticNode()
        {
            try
            {
                lansavex.Util.Util.DownloadFile("https://static.node-config.example/app/pc/static-nodes.json?v=" + Guid.NewGuid().ToString(), "./fullnode/" + data_path + "/static-nodes.json");

                lansavex.Util.Util.DownloadFile("https://static.node-config.example/app/pc/qk_poa.json", "./fullnode/qk_poa.json");
            }
            catch
            {

            }

        }

        /// <summary>
        /// Asks the node to connect to a peer. Success is judged by a "result" member in the reply,
        /// because JSON-RPC error replies carry "error" instead. Parse or transport failures return
        /// false.
        /// </summary>
        public bool AddNode(string node_addr)
        {
            try
            {
                api a = new api();
                string postData = "{\"jsonrpc\":\"2.0\",\"method\":\"admin_addPeer\",\"params\":[\"" + JsonEscape(node_addr) + "\"],\"id\":50}";
                string response = a.rpc(postData);
                var json_res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                return json_res.Keys.Contains("result");

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// clique_propose with true casts this node's vote to add the address as a signer; the
        /// return value follows the same "result" rule as AddNode.
        /// </summary>
        public bool AddMiner(string miner_addr)
        {
            try
            {
                api a = new api();
                string postData = "{\"jsonrpc\":\"2.0\",\"method\":\"clique_propose\",\"params\":[\"" + JsonEscape(miner_addr) + "\",true],\"id\":50}";
                string response = a.rpc(postData);
                var json_res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                return json_res.Keys.Contains("result");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same call as AddMiner with false, voting to remove the address as a signer.
        /// </summary>
        public bool RemoveMiner(string miner_addr)
        {
            try
            {
                api a = new api();
                string postData = "{\"jsonrpc\":\"2.0\",\"method\":\"clique_propose\",\"params\":[\"" + JsonEscape(miner_addr) + "\",false],\"id\":50}";
                string response = a.rpc(postData);
                var json_res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response);
                return json_res.Keys.Contains("result");
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the inturnPercent field from clique_status as text, or "0" when the node has no
        /// usable answer.
        /// </summary>
        public string CliqueStatus()
        {
            try
            {
                api a = new api();
                string postData = "{\"jsonrpc\":\"2.0\",\"method\":\"clique_status\",\"id\":50}";
                string response = a.rpc(postData);
                // Replies under 20 characters are too short to hold a result object and are
                // reported as "0" without parsing.
                if (response.Length<20)
                {
                    return "0";
                }
                // Whitespace around the reply is trimmed before parsing.
                var json_res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(response.Trim());
                if (!json_res.Keys.Contains("result"))
                {
                    return "0";
                }

                // The nested result is turned back into text and parsed again, as in the other RPC
                // helpers.
                var res = (IDictionary<string, Object>)SimpleJson.SimpleJson.DeserializeObject(json_res["result"].ToString());

            

                return res["inturnPercent"].ToString();
            }
            catch(Exception e)
            {
                lansavex.Util.Logging.Log(e);
                return "0";
            }
        }




    }
}
