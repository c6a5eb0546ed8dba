/*
 * Exposes a provider row's Key1 as the PxPay user id and Key2 as the key, reading the Keys
 * dictionary on every access; Key is null whenever Key2 is.
 */
using ValsaVex.PaymentMaintenance.Data;

namespace ValsaVex.PaymentMaintenance.PxPay
{
    public class PxProvider : Provider
    {
        public PxProvider(PaymentProviders data)
            : base(data)
        {
        }

        public string UserId
        {
            get { return Keys["Key1"]; }
        }

        public string Key
        {
            get { return Keys["Key2"]; }
        }
    }
}
