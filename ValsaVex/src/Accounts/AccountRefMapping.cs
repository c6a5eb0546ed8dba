/*
 * Pairs a name with one key/value pair of strings.
 */
using System.Collections.Generic;

namespace ValsaVex.Accounts
{
    public class AccountRefMapping
    {
        public string Name { get; set; }
        public KeyValuePair<string, string> MapElement { get; set; }
    }
}
