/*
 * Holds the server base address and the relative API paths that PelvodorClient resolves against
 * HttpClient.BaseAddress.
 */
namespace Pelvodor.DataAccess
{
    public static class PelvodorEndpoints
    {
        #region Providers

        /// <summary>
        /// Read again on every access, so a change to PELVODOR_BASE_URI takes effect at the next
        /// ConnectAsync. When the variable is unset, the built-in address is used.
        /// </summary>
        public static string BaseURI => System.Environment.GetEnvironmentVariable("PELVODOR_BASE_URI") ?? "https://classifier-api.example";
        public static string Authentication => "/api/authenticate";
        public static string Segments => "/api/segments";
        public static string Classifiers => "/api/classifiers";
        public static string MetafieldRelations => "/api/helpers/metafields/relations";
        #endregion
    }
}
