/*
 * Supplies one shared user-facing retry message through a read-only static property.
 */
namespace SymeNix.Constants
{
    public static class Messages
    {
        public static string PleaseTryAgain => "Please try again or contact customer services if the problem persists.";
    }
}
