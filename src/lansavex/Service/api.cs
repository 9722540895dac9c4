/*
 * Wraps WebClient for plain GET downloads and for JSON-RPC POSTs to the node endpoint in rpc_url.
 * Any exception is logged with the URL and turned into an empty string.
 */
using System;
using System.Net;
using System.Text;
namespace lansavex.Service
{
    public class api
    {
        /// <summary>
        /// Static and shared by every instance, so changing it, as the tests do, redirects all
        /// later RPC calls in the process.
        /// </summary>
        public static string rpc_url = "http://127.0.0.1:8545";

        public string GetWebContent(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    return client.DownloadString(url);
                }
            }
            catch (Exception e)
            {
                lansavex.Util.Logging.Log(e.Message + " " + url);
                // An empty string is the only failure signal, so callers cannot tell a failed
                // request from an empty body.
                return "";
            }
        }

        public string rpc(string json)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    // JSON-RPC needs a JSON content type, and UploadString sends the body as a
                    // POST by default.
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return client.UploadString(rpc_url, json);
                }
            }
            catch (Exception e)
            {
                lansavex.Util.Logging.Log(e.Message + " " + rpc_url);
                return "";
            }
        }
    }
}
