/*
 * Pairs one source language with one target language as plain strings.
 */
namespace TalbeRio.Connect.Model
{
    public class LanguageDirection
    {
        public string sourceLanguage { get; set; }
        public string targetLanguage { get; set; }
    }
}
