
/*
 * Exception Load throws when epay settings are missing or incomplete; it passes its message to
 * CpException.
 */
namespace ValsaVex.External
{
	public class EpayException:CpException
    {
		public EpayException(string message)
			: base(message)
			{
			}
    }
}
