/*
 * Maps rows of the AllowedNetworkAddresses table to a start and an end IP address, both kept as
 * plain strings with no parsing or range check.
 */
#region Using Directives

using System.Data.Linq.Mapping;

#endregion

namespace ValsaVex.Security.Data
{
    [Table]
    public class AllowedNetworkAddresses
    {
        private string _ipStartRange;
        private string _ipEndRange;

        /// <summary>
        /// Name maps the property to the IPstartRange column, and UpdateCheck.Never leaves it out
        /// of update concurrency checks.
        /// </summary>
        [Column(UpdateCheck = UpdateCheck.Never, Name = "IPstartRange")]
        public string IpStartRange
        {
            get { return _ipStartRange; }
            set { _ipStartRange = value; }
        }

        [Column(UpdateCheck = UpdateCheck.Never, Name = "IPEndRange")]
        public string IpEndRange
        {
            get { return _ipEndRange; }
            set { _ipEndRange = value; }
        }
    }
}
