/*
 * Exposes the build's four-part version string as one compile-time constant.
 */
namespace Utils
{
    public static class EmbededVersion
    {
        public const string Version = "1.1.8.3542";
    }
}
