namespace TalbeRio.Translation.Core
{
    /// <summary>
    /// Writes a property of type T into the translation document and reads its translated value back.
    /// A handler names the property types it serves with [TranslationHandlerRegistration].
    /// </summary>
    public interface IPropertyTranslationHandler
    {
    }

    /// <summary>
    /// Typed form: TranslateToXml writes a T as text for the translation document, and
    /// TranslateFromXml parses translated text back into a value.
    /// </summary>
    public interface IPropertyTranslationHandler<T> : IPropertyTranslationHandler
    {
        string TranslateToXml(T property);

        object TranslateFromXml(string xml);
    }

    /// <summary>
    /// Finds the content that a property of type T references.
    /// </summary>
    public interface IPropertyTranslationReferenceHandler
    {
    }

    public interface IPropertyTranslationReferenceHandler<T> : IPropertyTranslationReferenceHandler
    {
    }
}
