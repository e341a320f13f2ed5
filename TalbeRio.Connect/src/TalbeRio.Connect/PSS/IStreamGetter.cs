/*
 * Contract for fetching the content at a URL as a Stream.
 */
using System.IO;

namespace TalbeRio.Connect.Pss {
    internal interface IStreamGetter {
        Stream GetAsStream(string url);
    }
}
