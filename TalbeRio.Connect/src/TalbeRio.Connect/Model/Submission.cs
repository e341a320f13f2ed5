/*
 * Carries a submission's name, due date, project, instructions and custom attribute values, plus
 * identifiers collected through addTicket.
 */
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.Model
{
    public class Submission
    {
        /// <summary>
        /// Readonly fixes only the list instance; entries pile up in call order, duplicates
        /// included, and only this assembly can read them.
        /// </summary>
        internal readonly List<string> tickets = new List<string>();

        public string name { get; set; }
        public DateTime dueDate { get; set; }
        public Project project { get; set; }
        public string instructions { get; set; }
        public Dictionary<string, string> customAttributes { get; set; }

        /// <summary>Continues a submission already created on Project Director.</summary>
        public void addTicket(string submissionTicket)
        {
            tickets.Add(submissionTicket);
        }
    }
}
