namespace ValsaVex.External
{
	/// <summary>
	/// Raised when a gift card setting (url, user name, password, AIIC) is missing.
	/// </summary>
	public class GiftCardException : CpException
	{
		public GiftCardException(string message)
			: base(message)
		{
		}
	}
}
