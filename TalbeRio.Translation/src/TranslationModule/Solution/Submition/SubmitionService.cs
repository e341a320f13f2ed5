using EPiServer.ServiceLocation;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.DataContext;
using TalbeRio.Translation.uidata;
using System.IO;
using System.Net.Http;
using System.Web;

using Project = TalbeRio.Connect.Model.Project;
using File = TalbeRio.Connect.Model.File;
using Segment = TalbeRio.Connect.Model.Segment;
using TalbeRio.Connect.Model;

namespace TalbeRio.Translation.Submition
{
    public class SubmitionService : ISubmitionService
    {
        private readonly IGLExchangeAdapter exchangeAdapter;
        private readonly ISubmitionRepository submitionRepository;

        public SubmitionService(IGLExchangeAdapter exchangeAdapter, ISubmitionRepository submitionRepository)
        {
            this.exchangeAdapter = exchangeAdapter;
            this.submitionRepository = submitionRepository;
        }

        /// <summary>
        /// Opens a submission and uploads a document for each page of the job. BeginSubmition runs
        /// once per page, while EndSubmition runs exactly once after the loop, even when the job
        /// has no pages.
        /// </summary>
        public void SubmitJob(TranslationJob job)
        {
            foreach (TranslationJobItem jobItem in job.AllPages())
            {
                Submission submission = CreateSubmition(job, jobItem);
                exchangeAdapter.BeginSubmition(submission);

                Document document = CreateDocument(job, jobItem);
                exchangeAdapter.UploadDocument(document);
            }
            exchangeAdapter.EndSubmition();
        }

        private Submission CreateSubmition(TranslationJob job, TranslationJobItem item)
        {
            string instruction = GetDocumentInstruction(job, item);

            // The project is looked up through the adapter by the job's ticket again for every
            // page, not cached across the loop.
            Project submissionProject = exchangeAdapter.GetPDProject(job.ProjectTicket);

            return new Submission() { dueDate = job.DueDate, name = job.JobName, project = submissionProject, instructions = instruction };
        }

        private static string GetDocumentInstruction(TranslationJob job, TranslationJobItem item)
        {
            // Instructions must not be null, since Length is read. For example, "Rush" with
            // creator "editor1" gives "Rush. Submitter:editor1", and empty instructions give
            // "Submitter:editor1".
            return job.Instructions + (job.Instructions.Length > 0 ? ". " : "") + "Submitter:" + job.Creator;
        }

        private Document CreateDocument(TranslationJob job, TranslationJobItem item)
        {
            return new Document();
        }
    }
}
