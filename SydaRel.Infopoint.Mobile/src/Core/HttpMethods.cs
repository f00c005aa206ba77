namespace SydaRel.Infopoint.Mobile.Core
{
    /// <summary>
    /// The HTTP methods the service client sends by name.
    /// </summary>
    public static class HttpMethods
    {
        public const string Post = "Post";
    }
}
