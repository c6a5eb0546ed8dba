// Stand-in for the reCAPTCHA.MVC package (not served by any package registry here).
// The widget (Html.Recaptcha()) renders a small sum to answer in the field "g-recaptcha-response"
// and a hidden field "recaptcha-challenge" holding the two numbers, an expiry and an HMAC of them
// (key made at process start). CaptchaValidator adds RequiredMessage to ModelState["ReCaptcha"] when
// the response field is missing or empty, and ErrorMessage when the answer is wrong, the challenge
// was tampered with or it has expired. PrivateKey is accepted and not used (there is no service).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Web.Mvc;

namespace reCAPTCHA.MVC
{
    public static class CaptchaChallenge
    {
        public const string ResponseField = "g-recaptcha-response";
        public const string ChallengeField = "recaptcha-challenge";
        public const string ModelStateKey = "ReCaptcha";
        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(30);
        private static readonly byte[] Key = NewKey();

        private static byte[] NewKey()
        {
            var key = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
            return key;
        }

        private static string Sign(string text)
        {
            using (var hmac = new HMACSHA256(Key))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>A new challenge: the question to show and the token for the hidden field.</summary>
        public static void Create(out string question, out string token)
        {
            var bytes = new byte[2];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            int a = 1 + bytes[0] % 9, b = 1 + bytes[1] % 9;
            string text = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", a, b, DateTime.UtcNow.Add(Lifetime).Ticks);
            question = string.Format(CultureInfo.InvariantCulture, "What is {0} + {1}?", a, b);
            token = text + "|" + Sign(text);
        }

        /// <summary>True when the token is one this process issued, has not expired and the answer is its sum.</summary>
        public static bool Verify(string token, string answer)
        {
            string[] parts = (token ?? "").Split('|');
            int a, b, given;
            long expires;
            if (parts.Length != 4
                || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out a)
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out b)
                || !long.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out expires))
                return false;
            string text = parts[0] + "|" + parts[1] + "|" + parts[2];
            if (Sign(text) != parts[3] || expires < DateTime.UtcNow.Ticks) return false;
            return int.TryParse((answer ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out given) && given == a + b;
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class CaptchaValidatorAttribute : ActionFilterAttribute
    {
        public string PrivateKey { get; set; }
        public string ErrorMessage { get; set; }
        public string RequiredMessage { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var form = filterContext.HttpContext.Request.Form;
            string response = form[CaptchaChallenge.ResponseField];
            var modelState = filterContext.Controller.ViewData.ModelState;
            if (string.IsNullOrWhiteSpace(response))
                modelState.AddModelError(CaptchaChallenge.ModelStateKey, RequiredMessage ?? "The captcha field is required.");
            else if (!CaptchaChallenge.Verify(form[CaptchaChallenge.ChallengeField], response))
                modelState.AddModelError(CaptchaChallenge.ModelStateKey, ErrorMessage ?? "Invalid input captcha.");
            base.OnActionExecuting(filterContext);
        }
    }

    public static class HtmlHelperExtensions
    {
        /// <summary>The captcha widget: the question, the answer field and the signed challenge.</summary>
        public static MvcHtmlString Recaptcha(this HtmlHelper htmlHelper)
        {
            string question, token;
            CaptchaChallenge.Create(out question, out token);
            var sb = new StringBuilder();
            sb.Append("<span class=\"g-recaptcha\">");
            sb.AppendFormat("<label for=\"{0}\">{1}</label> ", CaptchaChallenge.ResponseField, htmlHelper.Encode(question));
            sb.AppendFormat("<input type=\"text\" id=\"{0}\" name=\"{0}\" autocomplete=\"off\" value=\"\" />", CaptchaChallenge.ResponseField);
            sb.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />", CaptchaChallenge.ChallengeField, htmlHelper.AttributeEncode(token));
            sb.Append("</span>");
            return MvcHtmlString.Create(sb.ToString());
        }
    }
}
