/*
 * Serves the password-recovery pages. The forgot-password form posts a request that carries a link
 * back to this controller's ChangePassword action. The reset flows first check that the key is a
 * GUID before the user may set a new password. ChangePassword hands the key to
 * UserAccountManagerConsumer.ValidateAndResetPassword in one call. UserRequestForPasswordChange
 * validates the key itself, matches the user name, stores the password through SecurityDataManager
 * and then updates the reset record through UpdatePasswordResetDetails. Each action renders its
 * own view with a model whose ErrorMsg holds any failure.
 */
using reCAPTCHA.MVC;
using ValsaVex.Db;
using ValsaVex.Publicmodels.PublicModelInformation;
using ValsaVex.Security;
using ValsaVex.Tool.UserAccountManagement.Entity;
using TimesheetAppForm.Models;
using TimesheetAppForm.Models.UserManagement;
using TimesheetAppForm.Models.UserManagement.Model;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace TimesheetAppForm.Controllers
{
    public class UserManagementController : Controller
    {
        #region Properties

        private string ControllerURL
        {
            get
            {
                return String.Format("{0}://{1}{2}{3}", Request.Url.Scheme, Request.Url.Authority, Url.Content("~"),
                   ControllerContext.RouteData.Values["controller"].ToString());
            }
        } 

        #endregion

        #region "Password Management"

        //
        // GET: /ForgotPassword/

        [HttpGet]
        public ActionResult ForgotPassword(bool IsApp=false)
        {
            ViewBag.Title= Resources.AppCommon.AppForgotPasswordTitle;
            ViewBag.IsApp = IsApp;
           
            ForgotPasswordInfo  passwordInfo = new ForgotPasswordInfo();
           
            return View(passwordInfo);
        }

        //
        // POST: /ForgotPassword/

        [HttpPost]
        [ValidateAntiForgeryToken]
        [CaptchaValidator(PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY", ErrorMessage = "Invalid input captcha.", RequiredMessage = "The captcha field is required.")]
        public ActionResult ForgotPassword(ForgotPasswordInfo passwordInfo,bool IsApp=false)
        {
            ViewBag.IsApp = IsApp     ;
            ViewBag.Title     = "Forgot Password";
            // The service is called only after the anti-forgery token, captcha and model
            // validation all pass; otherwise the posted model is shown again with its validation
            // errors.
            if (ModelState.IsValid)
            {
                // Link target handed to the service, aimed at the GET ChangePassword action, which
                // expects a Key parameter.
                string controllerUrl = string.Format("{0}/ChangePassword", ControllerURL);
                // The consumer is given the caller's IP address, as in the other reset actions
                // except the GET UserRequestForPasswordChange.
                UserAccountManagerConsumer service = new UserAccountManagerConsumer(HelperClass.GetClientIP());
                passwordInfo = service.AcceptForgotPasswordRequest(passwordInfo, IsApp, controllerUrl);
            }
            return View(passwordInfo);
        }

        //
        // GET: /ChangePassword/

        [HttpGet]
        public ActionResult ChangePassword(string Key,bool IsApp=false)
        {
              ViewBag.Title     =  Resources.AppCommon.AppChangeFormTitle;
              ViewBag.IsApp = IsApp     ;

            //get the key from the database
            PasswordResetDetails info = new PasswordResetDetails();

            // An empty key and a key that is not a GUID get different messages, so only
            // well-formed keys reach the service. For example, "abc" fails Guid.TryParse and never
            // leaves this method.
            if (string.IsNullOrEmpty(Key))
            {
                 info.ErrorMsg =  Resources.AppCommon.AppPasswordInvalid;
            }
            else
            {
               //check to see if it is valid guid
                Guid guid;
                bool IsValidToken = Guid.TryParse(Key, out guid);
                if (!IsValidToken)
                {
                    info.ErrorMsg =  Resources.AppCommon.AppPasswordrequestKey;
                }
                else
                {
                    //get the values from our key
                    //get from database
                    UserAccountManagerConsumer service = new UserAccountManagerConsumer(HelperClass.GetClientIP());
                    // The service result replaces info entirely, so its ErrorMsg decides what the
                    // view shows.
                    info = service.ValidatePasswordResetRequest(new PasswordResetInfo() { ValidationKey=Key});
                  
                }
            }
            return View(info);
        }
        [HttpGet]
        public ActionResult UserRequestForPasswordChange(string requestToken,bool IsApp=false)
        {
            ViewBag.Title    =  Resources.AppCommon.AppResetFormTitle;
            ViewBag.IsApp = IsApp;
         
            // This consumer is built without the client IP, unlike the other actions in this
            // controller.
            UserAccountManagerConsumer service = new UserAccountManagerConsumer();
           
            IOSUserPasswordResetRequest pr = new IOSUserPasswordResetRequest();
            string requestKey = requestToken;
            if (string.IsNullOrWhiteSpace(requestToken))
            {
                pr.ErrorMsg =  Resources.AppCommon.AppPasswordrequestKey;
            }
            Guid guid;
            bool IsValidToken = Guid.TryParse(requestKey, out guid);
            if (!IsValidToken)
            {
                pr.ErrorMsg =  Resources.AppCommon.AppPasswordrequestKey;
            }
            // Any exception from trimming the token or from the service lookup becomes the
            // fatal-error message on the model instead of an error page.
            try
            {
                PasswordResetInfo info123 = new PasswordResetInfo() { ValidationKey=requestKey.Trim()};
                pr = service.IOSValidatePasswordResetRequest(info123);
            }
            catch (Exception)
            {
                pr.ErrorMsg =  Resources.AppCommon.AppFatalError;
            }
            return View(pr);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
   
        [CaptchaValidator(PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY", ErrorMessage = "Invalid input captcha.", RequiredMessage = "The captcha field is required.")]
        public ActionResult UserRequestForPasswordChange(IOSUserPasswordResetRequest passwordrequest)
        {
            IOSUserPasswordResetRequest IosUserRequest = passwordrequest;
            // Captcha or model-binding failures redisplay the posted data with their validation
            // messages.
            if (!ModelState.IsValid)
            {
                return View(IosUserRequest);
            }
            // The login code, user name and token must contain non-whitespace text. The two
            // password fields are checked only for null or empty, so a password made only of
            // spaces passes this check.
            if (string.IsNullOrWhiteSpace(IosUserRequest.LoginCode) || string.IsNullOrWhiteSpace(IosUserRequest.UserName)
                || string.IsNullOrWhiteSpace(IosUserRequest.RequestTokenKey)
                || string.IsNullOrEmpty(IosUserRequest.Password) || string.IsNullOrEmpty(IosUserRequest.ConfirmPassword))
            {
                IosUserRequest.ErrorMsg = Resources.AppCommon.AppPasswordrequestKey;
                IosUserRequest.PasswordResetSuccessful = false;
                return View(IosUserRequest);
            }
            string clientLogincode = IosUserRequest.LoginCode.Trim();
            string userName = IosUserRequest.UserName.Trim();
            string userToken = IosUserRequest.RequestTokenKey.Trim();
            // Passwords are not trimmed, so leading or trailing spaces stay part of the stored
            // password.
            string password = IosUserRequest.Password.ToString();
            string cmpassword = IosUserRequest.ConfirmPassword.ToString();
            // A fresh model is returned on every later path, so the posted fields, passwords
            // included, are not sent back to the view.
            IOSUserPasswordResetRequest IOSUserPasswordReq = new IOSUserPasswordResetRequest();
            //validate this password request key
            PasswordResetInfo info = new PasswordResetInfo(clientLogincode, password, userToken);
            UserAccountManagerConsumer um = new  UserAccountManagerConsumer(HelperClass.GetClientIP());
           // Checks the token against the login code and the new password before anything is
           // written.
           PasswordResetDetails IsValid= um.ValidatePasswordResetRequest(info);
            // Rejects the request when there is no result, when the service reported an error, or
            // when the user name does not match the one bound to the token. The match ignores case
            // and outer spaces, so "Alice " matches a stored "alice". A null stored name is
            // compared as "", so it never matches the non-empty name required above.
            if (IsValid == null || !string.IsNullOrEmpty(IsValid.ErrorMsg)
                || !string.Equals(userName, (IsValid.UserName ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
            {
                // The service's own message is kept when it gave one; otherwise the generic
                // invalid-key message is used.
                IOSUserPasswordReq.ErrorMsg = (IsValid != null && !string.IsNullOrEmpty(IsValid.ErrorMsg))
                    ? IsValid.ErrorMsg
                    : Resources.AppCommon.AppPasswordrequestKey;
                IOSUserPasswordReq.PasswordResetSuccessful = false;
                return View(IOSUserPasswordReq);
            }
            //update in the database
            DbFactory.Instance.ClientConnectionName = clientLogincode;
             //get the user
            UserDetails user = new UserDetails() { UserName = userName, UserPassword = password };
            // The ClientConnectionName set just before this call selects the database by login
            // code, so it must come first. The update counts as successful only when a user with a
            // positive ID comes back.
            UserDetails ret = new SecurityDataManager().UpdateUserPasswordDetails(user);
            if (ret != null && ret.ID > 0)
            {
                //update user password details
                PasswordResetDetails passResetInfo = new PasswordResetDetails() { Key = userToken, LoginCode = clientLogincode };
                // The reset record is updated only after the new password is stored. If this
                // update fails, the password has already changed, yet the user sees an error.
                if (um.UpdatePasswordResetDetails(passResetInfo))//update the table so that you cannot access it 
                {
                    IOSUserPasswordReq.ErrorMsg = String.Empty;
                    IOSUserPasswordReq.PasswordResetSuccessful = true;
                    return View(IOSUserPasswordReq);
                }
                else
                {
                    IOSUserPasswordReq.ErrorMsg =  Resources.AppCommon.AppUserupdateInvalid; ;
                    IOSUserPasswordReq.PasswordResetSuccessful = false;
                    return View(IOSUserPasswordReq);
                }
            }
            else
            {
                IOSUserPasswordReq.ErrorMsg =  Resources.AppCommon.AppFatalError;
                IOSUserPasswordReq.PasswordResetSuccessful = false;
                return View(IOSUserPasswordReq);
            }
        }

        //
        // POST: /ChangePassword/

        [HttpPost]
        [ValidateAntiForgeryToken]
            [CaptchaValidator(PrivateKey = "YOUR_RECAPTCHA_PRIVATE_KEY", ErrorMessage = "Invalid input captcha.", RequiredMessage = "The captcha field is required.")]
        public ActionResult ChangePassword(PasswordResetDetails info,bool IsApp=false)
        {
              // The posted key is checked the same way as in the GET ChangePassword action, but a
              // non-GUID key here gets the token-invalid message.
              ViewBag.Title     =  Resources.AppCommon.AppChangeFormTitle;
              ViewBag.IsApp = IsApp     ;
            if (ModelState.IsValid)
            {
             //validate the key, if its valid then reset the password, else return and error
                if (string.IsNullOrEmpty(info.Key))
                {
                    info.ErrorMsg = Resources.AppCommon.AppPasswordInvalid;
                    
                }
                else
                {
                    //validate the key
                    Guid guid;
                    bool IsValidToken = Guid.TryParse(info.Key, out guid);
                    if (!IsValidToken)
                    {
                        info.ErrorMsg = Resources.AppCommon.AppTokenKeyInvalid;

                    }
                    else
                    {
                    //reset the password
                        //validate the key and reset the password
                        UserAccountManagerConsumer service = new UserAccountManagerConsumer(HelperClass.GetClientIP());
                         // One service call both validates the key and sets the new password, and
                         // its result replaces the posted model.
                         info = service.ValidateAndResetPassword(info);
                         // Success is taken only from the absence of an error message on the
                         // returned model.
                         info.PasswordResetSuccessful = string.IsNullOrEmpty(info.ErrorMsg);
                         info.DontShowLogin = false;
                    }
                }
               
            }


            // Model errors and local key failures return the posted model itself, with ErrorMsg
            // set where a key check failed.
            return View(info);
        }
        #endregion
    }
}
