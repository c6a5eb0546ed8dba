namespace ValsaVex.External.Dynu.Data
{
    /// <summary>
    /// Request body for adding a DNS entry
    /// </summary>
    public class DNSRequestFormat
    {
        /// <summary>
        /// Field names are the JSON keys sent to the API; renaming one changes the request.
        /// </summary>
        public string name = "";
        public string ipv4_address = "";
    }
}
