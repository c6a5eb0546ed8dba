/*
 * Marks a stock row that carries an IMEI; Stock.Parse creates it, and it adds no members of its
 * own.
 */
namespace ValsaVex.Inventory
{
	using ValsaVex.Inventory.Data;

	public class PhoneStock : Stock
    {
	}
}
