namespace ValsaVex.Ui
{
    using System;

    /// <summary>
    /// Where a product group's speed button sits on the POS screen. Stored by name in
    /// refProduct_Group.SpeedButtonRegion (nvarchar(10)); None (null or empty) means no speed button.
    /// </summary>
    public enum SpeedButtonRegion
    {
        None = 0,
        Top,
        Bottom
    }

    public static class SpeedButtonRegionExtensions
    {
        /// <summary>
        /// The stored region name as a SpeedButtonRegion (case and outer spaces ignored); None for
        /// a null, empty or unknown name.
        /// </summary>
        public static SpeedButtonRegion ToSpeedButtonRegion(this string value)
        {
            SpeedButtonRegion region;
            if (string.IsNullOrWhiteSpace(value)
                || !Enum.TryParse(value.Trim(), true, out region)
                || !Enum.IsDefined(typeof(SpeedButtonRegion), region))
            {
                return SpeedButtonRegion.None;
            }

            return region;
        }
    }
}
