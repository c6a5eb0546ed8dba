/*
 * Static password rules that each return 1 when the password meets the condition and 0 when it
 * does not, so their results can be summed into a score such as the one PasswordChecker builds.
 * Every rule throws ArgumentNullException on null but accepts an empty string. The length bounds
 * are public static fields, so changing them changes every later check.
 */
using System;

namespace ValsaVex.Security
{
    public class PasswordRuleSet
    {
        public static int MinimumLength = 6;

        public static int MaximumLength = 12;

        /// <summary>
        /// Trims first, so surrounding spaces do not count: "  abcde " becomes "abcde", whose
        /// length of 5 is below the default 6, so the rule returns 0.
        /// </summary>
        public static int HasMinimumLength(string password)
        {
            password.ThrowIfNull<ArgumentNullException>("password");
            const byte minimumLengthNormalCase = 1;
            var value = minimumLengthNormalCase;
            password = password.Trim();

            if (password.Length < MinimumLength)
            {
                value = 0;
            }
            return value;
        }

        public static int HasMaximumLength(string password)
        {
            password.ThrowIfNull<ArgumentNullException>("password");

            const byte maximumLengthNormalCase = 1;
            byte value = maximumLengthNormalCase;
            password = password.Trim();

            if (password.Length < MaximumLength)
            {
                value = 0;
            }

            return value;
        }

        /// <summary>
        /// Needs at least one uppercase and one lowercase character anywhere. Digits and symbols
        /// are ignored and no trimming is done, so "aB1" returns 1 and "ab1" returns 0. The
        /// continue skips the lowercase test for a character already found to be uppercase.
        /// </summary>
        public static int ContainsLowerAndUpper(string password)
        {
            password.ThrowIfNull<ArgumentNullException>("password");

            int normalCase = 1;
            int value = normalCase;
            var hasLower = false;
            var hasUpper = false;
            var length = password.Length;
            for (var i = 0; i < length; i++)
            {
                if (char.IsUpper(password, i))
                {
                    hasUpper = true;
                    continue;
                }
                if (char.IsLower(password, i))
                {
                    hasLower = true;
                }
            }

            if (!(hasLower && hasUpper))
            {
                value = 0;
            }

            return value;
        }

        /// <summary>
        /// Returns 1 at the first character that is neither a letter nor a digit, so a space
        /// counts. A password of only letters and digits, or an empty one, returns 0.
        /// </summary>
        public static int ContainsSpecialCharacter(string password)
        {
            password.ThrowIfNull<ArgumentNullException>("password");

            int normalCase = 1;
            int value = normalCase;

            var length = password.Length;
            for (var i = 0; i < length; i++)
            {
                if (!char.IsLetterOrDigit(password, i))
                {
                    return value;
                }
            }

            return 0;
        }

        /// <summary>
        /// Requires at least one letter and at least one digit; other characters are allowed, so
        /// "abc1!" returns 1 and "abcdef" returns 0.
        /// </summary>
        public static int IsAlphanumeric(string password)
        {
            password.ThrowIfNull<ArgumentNullException>("password");

            int normalCase = 1;
            int value = normalCase;
            var hasLetter = false;
            var hasDigit = false;
            var length = password.Length;
            for (var i = 0; i < length; i++)
            {
                if (char.IsLetter(password, i))
                {
                    hasLetter = true;
                    continue;
                }
                if (char.IsDigit(password, i))
                {
                    hasDigit = true;
                }
            }

            if (!(hasLetter && hasDigit))
            {
                value = 0;
            }

            return value;
        }
    }
}
