namespace ValsaVex.External.Dynu.Data
{
    /// <summary>
    /// Domain details as returned by the DNS domain list
    /// </summary>
    public class DomainInfoFormat
    {
        /// <summary>
        /// Field names must match the JSON keys of the domain list response to be filled; every
        /// value is kept as text.
        /// </summary>
        public string id = "";
        public string user_id = "";
        public string name = "";
        public string token = "";
        public string state = "";
        public string ipv4_address = "";
        public string ipv6_address = "";
        public string wildcard_alias = "";
        public string ttl = "";
        public string created_at = "";
        public string updated_at = "";
    }
}
