/*
 * Converts between AdvertType and its integer code, where 0 is Text and any other value is Banner.
 * So 7 becomes Banner and then 1, and a round trip turns every non-zero code into 1.
 */
namespace ValsaVex.Internal.Sales.Entity
{
    public static class AdvertTypeExtensions 
    {
        public static AdvertType ToAdvertType(this int value)
        {
            switch (value)
            {
                case 0: return AdvertType.Text;
                default: return AdvertType.Banner;
            }
        }

        public static int ToInt(this AdvertType type)
        {
            switch (type)
            {
                case AdvertType.Text: return 0;
                default: return 1;
            }
        }
    }
}
