/*
 * JSON models for one target locale's word count: the locale, its current state as text, and a
 * list of summaries that each pair a count with a key and a display name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeRio.Connect.RestClient.Model {
	public class Wordcount {
		[JsonProperty("target_locale")]
		public Locale targetLocale { get; set; }

		[JsonProperty("current_state")]
		public string currentState { get; set; }

		[JsonProperty("wordcount_summary")]
		public List<WordcountSummary> wordcountSummary { get; set; }
	}

	public class WordcountSummary {
		public int count { get; set; }
		public string key { get; set; }

		[JsonProperty("display_name")]
		public string displayName { get; set; }
	}
}
