/*
 * Converts a UserGrp row into a UserGroup by copying Code to Id and GroupDescription to Name; a
 * null input returns null.
 */
namespace ValsaVex.Security.Data
{
    public static class UserGrpExtensionMethods
    {
        public static UserGroup ToUserGroup(this UserGrp data)
        {
            if (data == null)
            {
                return null;
            }

            return new UserGroup { Id = data.Code, Name = data.GroupDescription };
        }
    }
}
