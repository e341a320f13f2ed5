using System;
using System.Threading;
using TalbeRio.Stubs.Site;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeRio.Translation.Tests
{
    // Starts the site in-process the way the host does (initialization engine over bin/, then the seed),
    // and runs each test as the site's logged-in editor.
    public abstract class SiteTest
    {
        /// <summary>
        /// xUnit builds this for every test. Parallelization is off because all tests share one
        /// in-process site and its store.
        /// </summary>
        protected SiteTest()
        {
            SiteStartup.Start(AppDomain.CurrentDomain.BaseDirectory, "http://127.0.0.1/");
            Thread.CurrentPrincipal = SiteStartup.Editor;
        }
    }
}
