using EPiServer.DataAnnotations;

namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// The folder of the translation jobs; its access rights say who may use the add-on.
    /// </summary>
    [ContentType(DisplayName = "Translation Root", GUID = "5C1D2F6B-7E0A-4B8E-9C3D-2A6F4E1B8D70")]
    public class TranslationRoot : SecurableBasicContent
    {
    }
}
