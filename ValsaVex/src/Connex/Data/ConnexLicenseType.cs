/*
 * Names the two Connex license types, print and pceftpos.
 */
namespace ValsaVex.Connex.Data
{
    public enum ConnexLicenseType
    {
        print,
        pceftpos
    }
}
