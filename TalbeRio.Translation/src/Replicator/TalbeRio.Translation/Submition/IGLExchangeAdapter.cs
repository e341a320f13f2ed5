/*
 * Declares calls to begin a submission, upload documents, end it, and fetch a Project by string.
 */
using TalbeRio.Connect.Model;

namespace TalbeRio.Translation.Submition
{
    public interface IGLExchangeAdapter
    {
        void BeginSubmition(Submission submition);
        string UploadDocument(Document doc);
        string EndSubmition();

        Project GetPDProject(string ticket);
    }
}
