/*
 * Builds a Provider for a provider name. Only the exact, case-sensitive name "PxPay" yields a
 * PxProvider; any other non-empty name returns null, so callers must check the result.
 */
using ValsaVex.PaymentMaintenance.Data;
using ValsaVex.PaymentMaintenance.PxPay;

namespace ValsaVex.PaymentMaintenance
{
    public class PaymentProviderFactory
    {
        public static Provider Create(string name, PaymentProviders data)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<System.ArgumentException>(name, new object[] {"name is null or empty"});

            if (name == "PxPay")
            {
                return new PxProvider(data);
            }

            return null;
        }
    }
}
