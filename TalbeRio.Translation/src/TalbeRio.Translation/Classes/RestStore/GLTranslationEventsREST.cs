/*
 * Holds a project id, content id and custom action posted together.
 */
namespace TalbeRio.Translation.RestStore
{
    public class MyPostObject
    {
        public string projectId { set; get; }
        public string contentId { set; get; }
        public string customaction { get; set; }
    }
}
