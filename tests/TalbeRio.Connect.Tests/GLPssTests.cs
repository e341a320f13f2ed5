/*
 * Builds a throwaway site in a uniquely named temp folder whose page links a stylesheet, a script,
 * an image, a CSS background image and an image that does not exist, then hands the page's file
 * URI to GLPss.CreateZip. The test opens the returned zip, reads index.html and every other entry,
 * and checks that the four existing files were packed, that the page names their entries in place
 * of the original relative links, and that the page text survives. The zip and the folder are
 * deleted at the end.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TalbeRio.Connect.Pss;
using Xunit;

namespace TalbeRio.Connect.Tests
{
    public class GLPssTests
    {
        [Fact]
        public void ZipsThePageWithItsFilesAndRewritesTheirLinks()
        {
            var site = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pss_" + Guid.NewGuid().ToString("N"))).FullName;
            Directory.CreateDirectory(Path.Combine(site, "img"));
            File.WriteAllText(Path.Combine(site, "img", "logo.png"), "logo");
            File.WriteAllText(Path.Combine(site, "img", "bg.png"), "background");
            File.WriteAllText(Path.Combine(site, "site.css"), "body{}");
            File.WriteAllText(Path.Combine(site, "app.js"), "run();");
            File.WriteAllText(Path.Combine(site, "page.html"), "<html><head><link rel=\"stylesheet\" href=\"site.css\"><script src=\"app.js\"></script></head>"
                + "<body><img src=\"img/logo.png\"><div style=\"background:url('img/bg.png')\">Hi</div><img src=\"img/missing.png\"></body></html>");

            var zipPath = GLPss.CreateZip(new Uri(Path.Combine(site, "page.html")).AbsoluteUri);

            using (var zip = ZipFile.OpenRead(zipPath))
            {
                // Reads one zip entry as text; used both for the page and for every other entry.
                string Read(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
                var page = Read("index.html");
                var files = zip.Entries.Where(e => e.FullName != "index.html").ToDictionary(e => e.FullName, e => Read(e.FullName));
                // Exactly four contents are expected, compared in ordinal order, so missing.png
                // must not produce an entry.
                Assert.Equal(new[] { "background", "body{}", "logo", "run();" }, files.Values.OrderBy(v => v, StringComparer.Ordinal));
                // Whatever names the entries were given, each must appear in the page, which is
                // how the rewritten links are checked.
                Assert.All(files.Keys, name => Assert.Contains(name, page));
                Assert.DoesNotContain("\"img/logo.png\"", page);
                Assert.DoesNotContain("'img/bg.png'", page);
                Assert.Contains("Hi</div>", page);
            }
            File.Delete(zipPath);
            Directory.Delete(site, true);
        }
    }
}
