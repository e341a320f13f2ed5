/*
 * Runs a single translation cycle against a GCExchange client that is configured from the command
 * line or the app settings, and prints each step to the console. Data moves from call to call by
 * ID: the connector key chosen from the listing is set on the exchange before any content call,
 * and the contentId returned by the upload goes into the submission. The submissionId then selects
 * the tasks to poll, and each taskId drives its own download and delivery confirmation. The
 * exchange object is the only state these calls share.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Threading;
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Operation;
using TalbeRio.Connect.RestClient.Request;

namespace TalbeRio.Examples.ConnectExample
{
    // One round trip through GCExchange: list connectors, upload content for two target locales,
    // submit, poll the tasks until they are completed, download the translations and confirm them.
    // Usage: ConnectExample.exe [apiUrl] [apiKey] (defaults in ConnectExample.exe.config)
    public static class Program
    {
        public static void Main(string[] args)
        {
            // A first argument overrides only the URL. The key comes from the command line only
            // when a second argument is given, so a single argument pairs that URL with the
            // configured key.
            var apiUrl = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["apiUrl"];
            var apiKey = args.Length > 1 ? args[1] : ConfigurationManager.AppSettings["apiKey"];
            var exchange = new GCExchange(GCConfig.CreateGCConfigWithApiKey(apiUrl, apiKey, null, "ConnectExample"));

            var connectors = exchange.getConnectors();
            foreach (var c in connectors) Console.WriteLine($"connector {c.ConnectorKey}: {c.ConnectorName}");
            // The first connector in the list is used for everything that follows, whichever
            // others were printed above.
            exchange.setConnectorId(connectors[0].ConnectorKey);

            var page = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<page id=\"12\"><title>Welcome</title><body><p>Our new <b>spring</b> catalog is here.</p></body></page>";
            // The page is encoded as UTF-8 bytes, which matches the encoding named in its XML
            // declaration.
            var content = exchange.uploadContent(new UploadContentRequest(Encoding.UTF8.GetBytes(page), "start-page.xml", "xml", "page-12"));
            Console.WriteLine($"uploaded {content.name} as {content.contentId}");

            // The due date is seven days after the current UTC time and the source locale is
            // en-US. The one uploaded content ID is submitted for both target locales.
            var submitted = exchange.submitContent(new ContentSubmit.SubmissionsSubmitRequest("Start page", DateTime.UtcNow.AddDays(7), "en-US",
                new[] { "de-DE", "fr-FR" }, new[] { content.contentId }));
            Console.WriteLine($"submission {submitted.submissionId}, jobs: {string.Join(", ", submitted.jobs.Select(j => j.jobId + " " + j.connectorLocale))}");

            // The same request object is reused for every poll, so each search filters on this
            // submission only.
            var search = new TaskSearchRequest { submissionId = submitted.submissionId };
            var tasks = exchange.searchTasks(search).tasksList;
            // Polling has no time limit and stops only once every returned task reports the
            // Completed state. An empty task list skips both this loop and the downloads below.
            while (tasks.Any(t => t.state != TaskStatus.Completed.Value))
            {
                Console.WriteLine("tasks: " + string.Join(", ", tasks.Select(t => $"{t.taskId} {t.targetLocale.locale} {t.state}")));
                // Waits one second between searches.
                Thread.Sleep(1000);
                tasks = exchange.searchTasks(search).tasksList;
            }

            foreach (var task in tasks)
            {
                // The translated file comes back as bytes and is decoded as UTF-8 for printing.
                var translated = exchange.taskDownload(new TaskRequest(task.taskId));
                Console.WriteLine($"task {task.taskId} ({task.targetLocale.locale}) translated:\n{Encoding.UTF8.GetString(translated)}");
                // Delivery is confirmed for each task right after that task's download.
                Console.WriteLine($"task {task.taskId} delivery confirmed: {exchange.confirmTaskDelivery(new TaskRequest(task.taskId))}");
            }
            Console.WriteLine($"submission {submitted.submissionId} state: {exchange.getSubmissionStatus(submitted.submissionId).stateName}");
        }
    }
}
