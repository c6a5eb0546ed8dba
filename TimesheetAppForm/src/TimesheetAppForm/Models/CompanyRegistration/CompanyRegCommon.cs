/*
 * Formats the two confirmation texts shown after sign-up: one after the first registration and one
 * after a resend. Each text names the address the mail went to. A null address leaves that spot
 * empty.
 */
namespace TimesheetAppForm.Models.CompanyRegistration
{
    /// <summary>Texts shown by the sign-up pages.</summary>
    public static class CompanyRegCommon
    {
        public static string GetSuccessMsg(string email)
        {
            return string.Format("Thank you for registering. A verification e-mail has been sent to {0}. "
                + "Please open the link in it to activate your account.", email);
        }

        public static string GetSuccessMsg_EmailResend(string email)
        {
            return string.Format("The verification e-mail has been sent again to {0}. "
                + "Please open the link in it to activate your account.", email);
        }
    }
}
