/*
 * Turns a scanned text code made of a short header, a JSON body and a trailing footer into a
 * SmartCode object. Parse cuts out the JSON and deserializes it through the two-character
 * DataMember keys. It then fills Header and Footer with separate regex passes over the whole
 * input, so those two are set after deserialization and never read from JSON. TryParse wraps Parse
 * for callers who want a flag instead of an exception. The two date properties parse their text
 * fields each time they are read.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Globalization;

namespace ValsaVex.External.Eltera
{
    /// <summary>
    /// Only properties marked DataMember are read from JSON, by their short keys; a key missing
    /// from the JSON leaves its property at the default, null for strings and 0 for decimals.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SmartCode
    {
        /// <summary>
        /// Not a DataMember, so Parse sets it from the first six characters of the raw code after
        /// deserialization.
        /// </summary>
        public SmartCodeHeader Header { get; set; }


        [DataMember(Name = "NO")]
        public string ContractNumber { get; set; }

        [DataMember(Name = "BN")]
        public string BillingAccountNumber { get; set; }

        [DataMember(Name = "OR")]
        public string OrderId { get; set; }

        [DataMember(Name = "BZ")]
        public string BusinessName { get; set; }

        [DataMember(Name = "FN")]
        public string FirstName { get; set; }

        [DataMember(Name = "LN")]
        public string LastName { get; set; }

        [DataMember(Name = "CT")]
        public string CustomerType { get; set; }

        [DataMember(Name = "AT")]
        public string ActivationType { get; set; }

        [DataMember(Name = "TN")]
        public string MobileNumber { get; set; }

        [DataMember(Name = "TP")]
        public string TempPhoneNumber { get; set; }

        [DataMember(Name = "IM")]
        public string Imei { get; set; }

        [DataMember(Name = "ME")]
        public string Meid { get; set; }

        [DataMember(Name = "IC")]
        public string Iccid { get; set; }

        [DataMember(Name = "PI")]
        public string PlanId { get; set; }

        [DataMember(Name = "VP")]
        public string VoiceRatePlanId { get; set; }

        [DataMember(Name = "VD")]
        public string VoiceRatePlanDescription { get; set; }

        [DataMember(Name = "VM")]
        public decimal VoiceMrc { get; set; }

        [DataMember(Name = "DP")]
        public string DataRatePlanId { get; set; }

        [DataMember(Name = "DD")]
        public string DataRatePlanDescription { get; set; }

        [DataMember(Name = "DM")]
        public decimal DataMrc { get; set; }

        [DataMember(Name = "1P")]
        public string Vas1Id { get; set; }

        [DataMember(Name = "1M")]
        public decimal Vas1Mrc { get; set; }

        [DataMember(Name = "2P")]
        public string Vas2Id { get; set; }

        [DataMember(Name = "2M")]
        public decimal Vas2Mrc { get; set; }

        [DataMember(Name = "3P")]
        public string Vas3Id { get; set; }

        [DataMember(Name = "3M")]
        public decimal Vas3Mrc { get; set; }

        [DataMember(Name = "4P")]
        public string Vas4Id { get; set; }

        [DataMember(Name = "4M")]
        public decimal Vas4Mrc { get; set; }

        [DataMember(Name = "5P")]
        public string Vas5Id { get; set; }

        [DataMember(Name = "5M")]
        public decimal Vas5Mrc { get; set; }

        [DataMember(Name = "6P")]
        public string Vas6Id { get; set; }

        [DataMember(Name = "6M")]
        public decimal Vas6Mrc { get; set; }

        [DataMember(Name = "TE")]
        public string ContractTerm { get; set; }

        [DataMember(Name = "PP")]
        public string ContractType { get; set; }

        [DataMember(Name = "SU")]
        public string SubsidizedDevice { get; set; }

        [DataMember(Name = "PR")]
        public decimal HandsetPrice { get; set; }

        [DataMember(Name = "DI")]
        public decimal DeviceDiscount { get; set; }

        [DataMember(Name = "UF")]
        public decimal EarlyUpgradeFee { get; set; }

        [DataMember(Name = "DE")]
        public decimal Deposit { get; set; }

        [DataMember(Name = "CP")]
        public decimal CarrierPrepayment { get; set; }

        [DataMember(Name = "HP")]
        public decimal HandsetPrepayment { get; set; }

        [DataMember(Name = "CU")]
        public string Currency { get; set; }

        [DataMember(Name = "C1")]
        public string CarrierSpecificField { get; set; }  //not structure

        [DataMember(Name = "CL")]
        public string CustomerLoyalty { get; set; }

        [DataMember(Name = "AD")]
        public string FutureActivationDateText { get; set; }

        /// <summary>
        /// Both patterns put the month first; the invariant culture keeps the '/' separator literal
        /// whatever the machine's locale is.
        /// </summary>
        private static string[] SupportedDateFormats = new string[] { "MM-dd-yyyy", "MM/dd/yyyy" };

        public DateTime? FutureActivationDate
        {
            // Parsed on every read and not cached; text in neither format, including whitespace
            // only, throws FormatException instead of returning null.
            get
            {
                if (string.IsNullOrEmpty(FutureActivationDateText))
                    return null;

                //need to support mixed formated data, so trying to parse by fixed format will throw exception randomly
                return DateTime.ParseExact(FutureActivationDateText, SupportedDateFormats, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
        }

        [DataMember(Name = "DT")]
        public string DeviceType { get; set; }

        [DataMember(Name = "CS")]
        public string CarrierStoreId { get; set; }

        [DataMember(Name = "ED")]
        public string ExistingContractEndDateText { get; set; }

        public DateTime? ExistingContractEndDate
        {
            // Same rules as FutureActivationDate: null for missing or empty text, FormatException
            // for anything outside the two formats.
            get
            {
                if (string.IsNullOrEmpty(ExistingContractEndDateText))
                    return null;

                return DateTime.ParseExact(ExistingContractEndDateText, SupportedDateFormats, System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
        }

        /// <summary>
        /// Set by Parse to whatever follows the JSON on the last line of the code; not read from
        /// JSON.
        /// </summary>
        public string Footer { get; set; }

        /// <summary>
        /// Returns false, with smartCode left null, on any exception from Parse, including a header
        /// without a two-digit version or malformed JSON.
        /// </summary>
        public static bool TryParse(string code, out SmartCode smartCode)
        {
            smartCode = null;

            try
            {
                smartCode = Parse(code);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }


        }

        public static SmartCode Parse(string code)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(code, "code is null or empty");

            //do regular expression first to remove heaer and footer first
            string jsonCode = Regex.Match(code, @"\{.*\}").Value; //get the Json section only
            // The match is greedy but does not cross line breaks, so the JSON must sit on one
            // line; with no braces the value is empty and ReadObject throws. Encoding as ASCII
            // turns any non-ASCII character into '?' before deserializing.
            MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(jsonCode));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(SmartCode));
            SmartCode smartCode = (SmartCode)ser.ReadObject(ms);

            smartCode.Header = ParseHeader(code); //use regular expressoin to match
            smartCode.Footer = ParseFooter(code); //use regular expressoin to match

            return smartCode;

        }

        private static SmartCodeHeader ParseHeader(string code)
        {

            // Takes the first six characters; shorter or whitespace-only input yields no header,
            // and Header stays null.
            string header = Regex.Match(code, "^.{6}").Value;
            if (string.IsNullOrWhiteSpace(header))
            {
                return null;
            }

            // Carrier is the leading four capitals and Version the first two digits within those
            // six characters, so a code starting 'ABCD01{' gives Carrier 'ABCD' and Version 1.
            // Without two digits int.Parse throws, which makes Parse fail.
            SmartCodeHeader newSmartCodeHeader = new SmartCodeHeader()
            {
                Carrier = Regex.Match(header, "^[A-Z]{4}").Value,
                Version = int.Parse(Regex.Match(header, @"[0-9]{2}").Value)
            };
            return newSmartCodeHeader;
        }

        private static string ParseFooter(string code)
        {
            // Matches from the first '}' on the last line through to the end, then strips every
            // leading '}', so 'XX{"a":{}}FOOT' yields 'FOOT'. With no '}' the footer is an empty
            // string.
            var smCodeJSon = Regex.Match(code, @"\}.*$").Value;
            var carrierName= smCodeJSon.TrimStart(new char[]{'}'});
            return carrierName ;
        }


    }

    /// <summary>
    /// Holds the carrier letters and version number that ParseHeader cuts from the code's first six
    /// characters.
    /// </summary>
    [Serializable]
    public class SmartCodeHeader
    {
        public string Carrier { get; set; }

        public int Version { get; set; }
    }

}
