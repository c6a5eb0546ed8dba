/*
 * Names the six kinds of gift card request, including cancels and undo.
 */
namespace ValsaVex.External.GiftCard.Entity
{
    public enum RequestType
    {
        Load,
        CancelLoad,
        CheckBalance,
        Undo,
        Refund,
        CancelRefund
    }
}
