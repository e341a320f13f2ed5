/*
 * Downloads a URL fully into memory and returns it as a MemoryStream, which stays readable after
 * the WebClient is disposed.
 */
using System.IO;
using System.Net;

namespace TalbeRio.Connect.Pss
{
    internal class WebStreamGetter : IStreamGetter
    {
        public Stream GetAsStream(string url)
        {
            using (WebClient client = new WebClient())
            {
                return new MemoryStream(client.DownloadData(url));
            }
        }
    }
}
