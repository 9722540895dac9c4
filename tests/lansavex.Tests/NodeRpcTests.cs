/*
 * Tests QkNode's JSON-RPC calls against qk_node.py, which is started for each test on a free port,
 * with api.rpc_url pointed at it. Script flags set the genesis hash and the sync progress it
 * reports. Each node is disposed at the end of its using block.
 */
using lansavex.Service;
using Xunit;

namespace lansavex.Tests
{
    [Collection("stubs")]
    public class NodeRpcTests
    {
        /// <summary>
        /// A 40-hex-digit address the vote calls accept.
        /// </summary>
        private const string Miner = "0x00000000000000000000000000000000000000a1";

        // Starts stubs/qk_node.py and points api at it.
        private static StandIn Node(string args = "")
        {
            var node = new StandIn("qk_node.py", args);
            // Overwrites the static URL, so every QkNode after this call talks to this process
            // until the next Node call.
            api.rpc_url = "http://127.0.0.1:" + node.Port;
            return node;
        }

        [Fact]
        public void CheckBlockAcceptsOnlyTheExpectedGenesis()
        {
            using (Node())
            {
                Assert.True(new QkNode().CheckBlock());
            }
            // 64 hex digits of another genesis hash must make CheckBlock false.
            using (Node("--hash 0x" + new string('1', 64)))
            {
                Assert.False(new QkNode().CheckBlock());
            }
        }

        [Fact]
        public void SyncStatusGivesProgressOnlyWhileSyncing()
        {
            using (Node("--current 16 --highest 255"))
            {
                var status = new QkNode().SyncStatus();
                // The flags 16 and 255 come back as the hex strings "0x10" and "0xff".
                Assert.Equal("0x10", status["currentBlock"]);
                Assert.Equal("0xff", status["highestBlock"]);
            }
            using (Node())
            {
                // Without sync flags the node reports no sync, and SyncStatus returns null.
                Assert.Null(new QkNode().SyncStatus());
            }
        }

        [Fact]
        public void GetIdGivesTheEnode()
        {
            using (Node())
            {
                // An enode is 128 lowercase hex digits, then the host and port.
                Assert.Matches("^enode://[0-9a-f]{128}@127.0.0.1:30303$", new QkNode().GetId());
            }
        }

        [Fact]
        public void AddNodeTakesOnlyAnEnode()
        {
            using (Node())
            {
                var node = new QkNode();
                Assert.True(node.AddNode("enode://" + new string('a', 128) + "@127.0.0.2:30303"));
                // A short id with no port is refused.
                Assert.False(node.AddNode("enode://abc@127.0.0.2"));
            }
        }

        [Fact]
        public void VotesChangeTheSigners()
        {
            using (Node())
            {
                var node = new QkNode();
                // Expected values are 100 before the vote, 50 once a second signer is added, and
                // 100 again after removing it.
                Assert.Equal("100", node.CliqueStatus());
                Assert.True(node.AddMiner(Miner));
                Assert.Equal("50", node.CliqueStatus());
                Assert.True(node.RemoveMiner(Miner));
                Assert.Equal("100", node.CliqueStatus());
                // "0x12" is not a full address, so both votes return false.
                Assert.False(node.AddMiner("0x12"));
                Assert.False(node.RemoveMiner("0x12"));
            }
        }

        [Fact]
        public void NoNodeMeansNoCliqueShare()
        {
            // The node is started and stopped at once, leaving rpc_url pointing at a closed port,
            // so CliqueStatus falls back to "0".
            Node().Dispose();
            Assert.Equal("0", new QkNode().CliqueStatus());
        }
    }
}
