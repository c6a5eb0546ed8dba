/*
 * Carries a forgot-password request into AcceptForgotPasswordRequest and its outcome back out. It
 * also holds two small projections that the method uses when it matches an email to a user.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ValsaVex.Tool.UserAccountManagement.Entity
{
    public class ForgotPasswordInfo
    {
        [Required(ErrorMessage = "Login Code is Required")]
        [MaxLength(50, ErrorMessage = "Length Can't exceed 50 characters.")]
        public string LoginCode { get; set; }

        [Required(ErrorMessage = "Email Id is Required")]
        [MaxLength(100, ErrorMessage = "Length Can't exceed 100 characters.")]
        public string EmailId { get; set; }

        public string FirstName { get; set; }
        public string ValidationKey { get; set; }
        public string AppURL { get; set; }

        /// <summary>
        /// An empty ErrorMsg means every check passed; AcceptForgotPasswordRequest stops at the
        /// first check that sets it.
        /// </summary>
        public string ErrorMsg { get; set; }
        public bool IsSuccess { get; set; }
        public string UserId { get; set; }

        /// <summary>
        /// Strings start empty, so a new object passes the empty-ErrorMsg check until some step
        /// records an error.
        /// </summary>
        public ForgotPasswordInfo()
        {
            LoginCode = "";
            EmailId = "";
            FirstName = "";
            ErrorMsg = "";
            ValidationKey = Guid.Empty.ToString();
            AppURL = "";
            IsSuccess = false;
            UserId = "";
        }
    }

    /// <summary>
    /// Holds the name and email projected from SalesRepLists rows whose email matches the request.
    /// </summary>
    public class ResetPsw_SalesRep_Temp
    {
        public string Name { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Holds the UId and FNa projected from the Usrs row matched to the rep name.
    /// </summary>
    public class ResetPsw_Usr_Temp
    {
        public string UId { get; set; }
        public string FNa { get; set; }
    }
}
