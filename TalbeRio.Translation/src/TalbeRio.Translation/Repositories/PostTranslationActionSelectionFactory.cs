/*
 * Provides the three choices for what happens after a translation returns, in a fixed order with
 * None first.
 */
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using TalbeRio.Translation.Common;
using TalbeRio.Translation.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using TalbeRio.Translation.ui;

namespace TalbeRio.Translation.Repositories
{
    public class PostTranslationActionSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            return new[] 
            {
                new SelectItem
                    {
                        // Each Value is the enum member's name from ToString, such as
                        // "AUTO_PUBLISH". Renaming a PostTranslationAction member therefore
                        // changes the stored string, and previously saved values stop matching.
                        Text = "None",
                        Value = PostTranslationAction.NONE.ToString()
                    },
                     new SelectItem
                    {
                        Text = "Auto Publish",
                        Value = PostTranslationAction.AUTO_PUBLISH.ToString()
                    },
                    new SelectItem
                    {
                        Text = "Create EPiServer Project For Approval",
                        Value = PostTranslationAction.PROJECT_APPROVAL.ToString()
                    }
            };
        }
    }
}
