/*
 * Holds a pattern matching text of one or more digit characters.
 */
namespace ValsaVex
{
    public class RegularExpressionPattern
    {
        /// <summary>
        /// The digits only.
        /// </summary>
        public const string DigitsOnly = @"^\d+$";
    }
}
