/*
 * Turns a one-letter customer code into a SmartCodeCustomerType. Null or empty input gives
 * Unknown.
 */
namespace ValsaVex.External.Eltera
{
    public static class SmartCodeCustomerTypeExtension
    {
        public static SmartCodeCustomerType ToSmartCodeCustomerType(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return SmartCodeCustomerType.Unknown;
            }

            // Lower-casing makes "C" and "B" match too. Any other text, including longer strings
            // such as "cb", falls to Unknown.
            switch (value.ToLower())
            {
                case "c":
                    return SmartCodeCustomerType.Consumer;
                case "b":
                    return SmartCodeCustomerType.Business;
                default:
                    return SmartCodeCustomerType.Unknown;
            }
        }
    }
}
