/*
 * Runs one command-line verb against a QkNode, or hands a self-update to AutoUpdate, and prints
 * the result. With no arguments it behaves as "update". The update path fetches config first, then
 * installs or checks the node executable, then writes the static node files. The status path only
 * queries the running node over RPC.
 */
using System;
using lansavex.Service;
namespace lansavex
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            QkNode node = new QkNode();
            // An empty argument list falls back to "update", so starting the program bare performs
            // a full update.
            switch (args.Length > 0 ? args[0] : "update")
            {
                case "update":
                    // Must come first, since CheckExe uses the URLs and hashes this fills in, such
                    // as file_url_x64 and file_hash_x64.
                    node.UpdateConfigInfo();
                    node.CheckExe();
                    node.UpdateStaticNode();
                    break;
                case "status":
                    Console.WriteLine("genesis ok: " + node.CheckBlock());
                    var sync = node.SyncStatus();
                    // A null result means the node reported no sync in progress, so it prints
                    // "syncing: False" rather than block numbers.
                    Console.WriteLine(sync == null ? "syncing: False" : "syncing: " + string.Join(", ", sync));
                    Console.WriteLine("id: " + node.GetId());
                    Console.WriteLine("inturn: " + node.CliqueStatus());
                    break;
                case "addnode":
                    // These verbs read args[1] without checking, so a missing operand throws
                    // IndexOutOfRangeException.
                    Console.WriteLine(node.AddNode(args[1]));
                    break;
                case "addminer":
                    Console.WriteLine(node.AddMiner(args[1]));
                    break;
                case "removeminer":
                    Console.WriteLine(node.RemoveMiner(args[1]));
                    break;
                case "rclone":
                    Console.WriteLine(node.AddRclone());
                    break;
                case "selfupdate":
                    // Takes a download URL and its expected SHA1 digest as hex.
                    AutoUpdate.UpdateMain(args[1], args[2]);
                    break;
                default:
                    Console.WriteLine("usage: lansavex.exe [update | status | addnode ENODE | addminer ADDRESS | removeminer ADDRESS | rclone | selfupdate URL SHA1]");
                    break;
            }
        }
    }
}
