using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using TalbeRio.Translation.DataContext;
using TalbeRio.Translation.PropertyHandlers;

namespace TalbeRio.Translation.Submition
{
    public class SubmitDataService : ISubmitDataService
    {
        private readonly IPropertyHanderRepository propertyHanderRepository;

        public SubmitDataService(IPropertyHanderRepository propertyHanderRepository)
        {
            this.propertyHanderRepository = propertyHanderRepository;
        }

        public TranslationJob CreateJob(IEnumerable<IContent> contents)
        {
            var translationJob = new TranslationJob();

            foreach (var content in contents.Where(c => propertyHanderRepository.IsAttributeExist(c.GetType(), typeof(PreventTranslationAttribute))))
            {
                var propertyInformations = propertyHanderRepository.GetProperties(content);

                foreach (var propertyInformation in propertyInformations)
                {
                }
            }

            return translationJob;
        }



        public TranslationJob CreateJob(SubmissionData data)
        {
            List<String> excludedItems = TranslationExtensions.GetExcludedItems(data.CurrentProject);

            // Only items with status 2 are kept, and only if their pageLink is not on the
            // project's excluded list.
            List<TranslationJobItemWithData> itemsToCreate = data.SubmissionItems.Where(x => !excludedItems.Contains(x.pageLink)).ToList().FindAll(i => i.status == 2);

            DateTime dueDate = data.CurrentProject.DueDate;
            // The due date moves 20 hours later. For example, a due date at midnight becomes 20:00
            // on the same day.
            dueDate = dueDate.AddHours(20);
            var project = new TranslationJob
            {
                Id = Guid.NewGuid(),
                JobName = data.CurrentProject.Name,
                workId = data.CurrentSession,
                SourceLocale = data.selectedSourceLanguage,
                Instructions = data.CurrentProject.Instructions != null ? data.CurrentProject.Instructions : string.Empty,
                PostAction = (PostTranslationAction)Enum.Parse(typeof(PostTranslationAction), data.CurrentProject.PostTranslationAction),
                createdDate = DateTime.Now,
                Creator = data.CurrentProject.CreatedBy,
                DueDate = dueDate,
                ProjectTicket = data.CurrentProject.ProjectTicket,
                pdProjectName = data.CurrentProject.ProjectTicket
            };

            // This replaces ExistingItems on the caller's SubmissionData object. It has to happen
            // before BuildTranslationJob so that no existing items are checked for duplicates.
            if (data.CurrentProject.IncludeDuplicateRequest)
            {
                // by clearing we don't check for duplicate requests
                data.ExistingItems = new List<TranslationJobItemWithData>();
            }

            BuildTranslationJob(data, itemsToCreate, project);

            return project;
        }

        private static void BuildTranslationJob(SubmissionData data, List<TranslationJobItemWithData> itemsToCreate, TranslationJob project)
        {
            // build the languages
            Manager.addProjectLanguagesAndItems(project, itemsToCreate, data.ExistingItems);
        }
    }
}
