/*
 * Checks, without a server, how the client's model and request types pass through Newtonsoft.Json.
 * Dates travel as integer milliseconds since 1970, and log levels are checked and lowercased.
 * Status objects are written as their text values. Dictionaries are written as arrays of one-pair
 * objects but read back from objects. Responses are unwrapped from a status/message/response_data
 * envelope. All writing uses the Send settings, so the assertions also show which fields are left
 * out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Operation;
using TalbeRio.Connect.RestClient.Request;
using Xunit;

namespace TalbeRio.Connect.RestClient.Tests
{
    // The JSON rules of the client that need no server: converters, envelope, request bodies.
    public class ConverterTests
    {
        /// <summary>
        /// Ignore on nulls drops unset references. Ignore on defaults drops values equal to their
        /// type default, such as a submissionId of 0. This is why the search tests below expect
        /// some keys to be absent.
        /// </summary>
        static readonly JsonSerializerSettings Send = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore
        };

        [Fact]
        public void Dates_travel_as_integer_milliseconds_since_1970()
        {
            // Worked number: 1767225600 seconds reach the start of that year. One day, 3 h, 4 min
            // and 5 s more give 1767323045, and the 6 ms make 1767323045006. The level "INFO" is
            // written as "info".
            var entry = new LogEntry("INFO", new DateTime(2026, 1, 2, 3, 4, 5, 6, DateTimeKind.Utc), "m", "o");
            var json = JObject.Parse(JsonConvert.SerializeObject(entry, Send));
            Assert.Equal(1767323045006L, (long)json["timestamp"]);
            Assert.Equal("info", (string)json["level"]);

            // Reading the same integer back must give the same instant. DateTime equality compares
            // ticks only, so the Kind check below is needed to prove the value comes back as UTC.
            var sub = JsonConvert.DeserializeObject<GCSubmission>("{\"created_at\":1767323045006,\"submission_id\":7}");
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, 6), sub.createdAt);
            Assert.Equal(DateTimeKind.Utc, sub.createdAt.Kind);
        }

        [Fact]
        public void Log_levels_outside_debug_info_warn_error_are_refused()
        {
            // Assert.Throws matches the exact type. The constructor must therefore throw a plain
            // Exception, not a subclass, for any level other than debug, info, warn or error.
            Assert.Throws<Exception>(() => new LogEntry("FATAL", DateTime.UtcNow, "m", "o"));
        }

        [Fact]
        public void Status_classes_travel_as_their_text_values()
        {
            // submissionId = 0 equals the default and so is left out, and the unset start date is
            // null. The statuses go out under "state" as their Value strings.
            var tasks = new TaskSearchRequest { statuses = new[] { TaskStatus.Completed, TaskStatus.Cancelled }, submissionId = 0 };
            var json = JObject.Parse(JsonConvert.SerializeObject(tasks, Send));
            Assert.Equal(new[] { TaskStatus.Completed.Value, TaskStatus.Cancelled.Value }, json["state"].ToObject<string[]>());
            Assert.Null(json["submission_id"]);
            Assert.Null(json["start_date"]);

            // Similar statuses are written with different wire texts: JobStatus.InProgress becomes
            // "In Progress", but SubmissionStatus.InProgress becomes "Translate".
            var jobs = JObject.Parse(JsonConvert.SerializeObject(new JobSearchRequest(1, 10, new[] { JobStatus.InProgress }), Send));
            Assert.Equal("In Progress", (string)jobs["state"][0]);

            var subs = JObject.Parse(JsonConvert.SerializeObject(new SubmissionSearchRequest { submissionStatuses = new[] { SubmissionStatus.InProgress } }, Send));
            Assert.Equal("Translate", (string)subs["state"][0]);
        }

        [Fact]
        public void Dictionaries_are_written_as_arrays_of_pairs_and_read_from_objects()
        {
            // Two entries become [{"a":"1"},{"b":2}]. Insertion order is kept, and so is each
            // value's JSON type (string "1" against number 2).
            var req = new SubmissionSearchRequest { attributes = new Dictionary<string, object> { { "a", "1" }, { "b", 2 } } };
            var json = JObject.Parse(JsonConvert.SerializeObject(req, Send));
            Assert.Equal("[{\"a\":\"1\"},{\"b\":2}]", json["attributes"].ToString(Formatting.None));

            // Reading is not the inverse of writing. An object becomes the dictionary, and an
            // empty array gives an empty dictionary. A non-empty array throws
            // JsonSerializationException.
            var sub = JsonConvert.DeserializeObject<GCSubmission>("{\"pd_submission_id\":{\"pd1\":\"11\",\"pd2\":\"12\"}}");
            Assert.Equal("12", sub.pdSubmissionIds["pd2"]);
            Assert.Empty(JsonConvert.DeserializeObject<GCSubmission>("{\"pd_submission_id\":[]}").pdSubmissionIds);
            Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<GCSubmission>("{\"pd_submission_id\":[{\"a\":\"1\"}]}"));
        }

        [Fact]
        public void Responses_are_read_from_the_status_envelope()
        {
            // status and message sit at the top of the envelope. The items inside response_data
            // are mapped onto Connectors with snake_case names such as connector_key.
            var res = JsonConvert.DeserializeObject<Connectors.ConectorsResponse>(
                "{\"status\":200,\"message\":\"OK\",\"response_data\":[{\"connector_key\":\"CK1\",\"connector_name\":\"Site\"}]}");
            Assert.Equal(200, res.status);
            Assert.Equal("CK1", res.Connectors[0].ConnectorKey);
            Assert.True(typeof(Connectors.ConectorsResponse).IsSubclassOf(typeof(GCBasicResponse)));
        }
    }
}
