/*
 * Holds the outcome of checking one journal: its narration, any error text and a success flag.
 */
using MYOB.AccountRight.SDK;
using MYOB.AccountRight.SDK.Contracts.Version2.Sale;
using MYOB.AccountRight.SDK.Services.Sale;

namespace ValsaVex.External.MYOBApi.Helpers
{
    public struct JournalValidations
    {
        public string Narration { get; set; }
        public string ErrorMessages { get; set; }
        public bool IsSuccess { get; set; }
    }
}
