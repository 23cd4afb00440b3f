/*
 * Extension check that a string holds exactly one plain email address, judged by MailAddress
 * parsing.
 */
using System.Net.Mail;
namespace SymeNix.Common.Helpers
{
    public static class EmailUtilities
    {
        //https://stackoverflow.com/questions/1373100/how-to-add-validation-to-textbox-in-windows-phone-7
        public static bool IsValidEmail(this string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                var addr = new MailAddress(email);
                // Parsing also accepts forms such as a display name plus address, so the parsed
                // address must equal the whole input.
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
