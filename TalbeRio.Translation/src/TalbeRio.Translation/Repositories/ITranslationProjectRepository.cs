/*
 * Creates jobs from a submission and updates job items and language jobs; CreateJob takes data by
 * ref and may replace it.
 */
using System;
using System.Collections.Generic;
using TalbeRio.Translation.Common.Database;
using TalbeRio.Translation.Core;

namespace TalbeRio.Translation.Repositories
{
    public interface ITranslationProjectRepository
    {
        bool UpdateTalbeRioJobItemStatus(string epi_version, string user);

        bool UpdateTalbeRioLanguageJob(int epiProjectId, Guid tranJobId, string targetLocale);

        List<TalbeRioJob> CreateJob(ref SubmissionData data);
    }
}
