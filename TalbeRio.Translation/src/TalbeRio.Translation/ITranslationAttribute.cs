namespace TalbeRio.Translation
{
    /// <summary>
    /// Marks an attribute that steers how a property or content type is translated.
    /// </summary>
    public interface ITranslationAttribute
    {
    }
}
