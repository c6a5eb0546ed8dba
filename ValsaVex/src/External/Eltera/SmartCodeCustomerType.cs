/*
 * Classifies a SmartCode customer as consumer, business or unknown.
 */
namespace ValsaVex.External.Eltera
{
    public enum SmartCodeCustomerType
    {
        Consumer,
        Business,
        Unknown
    }
}
