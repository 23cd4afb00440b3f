/*
 * String helpers for page URLs and for reading or deleting the file that a path names.
 */
using System.IO;

namespace SymeNix.Extensions.Types
{
    public static class StringExtensions
    {
        /// <summary>Asks a web page for its mobile layout.</summary>
        public static string AddMobileViewQueryString(this string url) =>
            url + (url.Contains("?") ? "&" : "?") + "mobileView=true";

        /// <summary>
        /// Reads the whole file into memory; File.ReadAllBytes throws when the file is missing.
        /// </summary>
        public static byte[] GetBytesFromFile(this string path) => File.ReadAllBytes(path);

        public static void DeleteFile(this string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
