/*
 * Scores a password against two rule lists held by a lazily created shared instance. Mandatory
 * rules act as a gate: every one must return a positive value or the score is 0. Passing the gate
 * is worth one point, and each optional rule's return value is added on top.
 */
using System;
using System.Collections.Generic;

namespace ValsaVex.Security
{
    public class PasswordChecker
    {
        private static PasswordChecker instance;

        public static PasswordChecker Instance
        {
            get
            {
                // Both lists start empty, so until rules are added, any non-empty password scores
                // 1.
                if (instance == null)
                {
                    instance = new PasswordChecker();
                    instance.MandatoryRules = new List<PasswordRule>();
                    instance.OptionalRules = new List<PasswordRule>();
                }

                return instance;
            }
        }

        public IList<PasswordRule> MandatoryRules { get; set; }

        public IList<PasswordRule> OptionalRules { get; set; }

        /// <summary>
        /// Example: with HasMinimumLength mandatory and ContainsLowerAndUpper,
        /// ContainsSpecialCharacter and IsAlphanumeric optional, "Abc12!" passes the gate for 1 and
        /// gains 1 from each optional rule, giving 4. "Ab1!" fails the gate and scores 0.
        /// </summary>
        public int GetStrength(string password)
        {
            password.ThrowIfNullOrEmpty<ArgumentException>("password is null or empty");

            int strength = 0;

            var mandatoryRules = this.MandatoryRules;
            var length = mandatoryRules.Count;
            for (var i = 0; i < length; i++)
            {
                var rule = mandatoryRules[i];
                var mandatoryPasswordCheckResult = rule.Invoke(password);
                if (mandatoryPasswordCheckResult <= 0)
                {
                    // strength is still 0 here, so any failing mandatory rule yields 0 and the
                    // later rules are not run.
                    return strength;
                }
            }
            strength++;

            var optionalRules = this.OptionalRules;
            length = optionalRules.Count;
            for (var i = 0; i < length; i++)
            {
                var rule = optionalRules[i];

                var optionalPasswordCheckResult = rule.Invoke(password);
                strength += optionalPasswordCheckResult;
            }

            return strength;
        }
    }
}
