namespace Norvilio.Autorun.Components;

/// <summary>
/// Resource keys of the texts the components show by name.
/// </summary>
public static class LocalizedKeys
{
    public static class Common
    {
        public const string Deleted = "toast.deleted";
    }

    public static class Publication
    {
        public const string PublicationEnabled = "mtx:toast.publication.enabled";
        public const string PublicationPaused = "mtx:toast.publication.paused";
    }
}
