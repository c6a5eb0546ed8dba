/*
 * Splits a tax-inclusive amount into tax and ex-tax parts for a percentage tax rate.
 */
namespace ValsaVex
{
    public class Calculator
    {
        public static decimal CalculateExTaxAmount(decimal amount, decimal taxRate)
        {
            decimal taxAmount = CalculateTaxAmount(amount, taxRate);
            return amount - taxAmount;
        }

        public static decimal CalculateTaxAmount(decimal amount, decimal taxRate)
        {
            // Example: amount 110 at rate 10 gives 110 - 11000/110 = 10 tax, leaving 100 ex-tax.
            return amount - (100 * amount) / (taxRate + 100);
        }
    }
}
