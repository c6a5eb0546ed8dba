/*
 * Lists eleven payment methods for MYOB in alphabetical order; the multi-word members join their
 * words with underscores, as identifiers cannot hold spaces.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts;
using MYOB.AccountRight.SDK.Contracts.Version2;
using System.Security.Cryptography.X509Certificates;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public enum MYOBPaymentMethods {
        American_Express,
        Bank_Card,
        Barter_Card,
        Cash,
        Cheque,
        Diners_Club,
        EFTPOS,
        MasterCard,
        Money_Order,
        Other,
        Visa
    };
    
}
