/*
 * Converts a Usr to a User by compiling the UsrSelector.GetUser expression and running it on this
 * one object, so the result matches the same projection used in queries; a null input returns
 * null.
 */
namespace ValsaVex.Security.Data
{
    public static class UsrExtensionMethods
    {
        public static User ToUser(this Usr data)
        {
            if (data == null)
            {
                return null;
            }

            return UsrSelector.GetUser().Compile().Invoke(data);
        }
    }
}
