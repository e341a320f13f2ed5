/*
 * Plain data shapes: ResultModel returns an id, an error flag and message, a result object and a
 * status to a caller, while SubmissionParam and PostActionParam hold an item id with either
 * excluded items or a post-action name.
 */
using System;

namespace TalbeRio.Translation.Core
{
    public class ResultModel
    {
        public String Id { get; set; }
        public bool Error { get; set; }
        public String ErrorMessage { get; set; }
        public object Result { get; set; }
        public bool LoadTree { get; set; }
        public int Status { get; set; }
        public string Guid { get; set; }
    }

    public class SubmissionParam
    {
        public String id { get; set; }
        public String[] excludeItems { get; set; }
    }

    public class PostActionParam
    {
        public String id { get; set; }
        public string postAction { get; set; }
    }
}
