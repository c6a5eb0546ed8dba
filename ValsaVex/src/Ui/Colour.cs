namespace ValsaVex.Ui
{
    using System;

    /// <summary>
    /// Colour of a POS button (product or product group). Stored by name in nvarchar(20)
    /// columns such as refProduct_Group.Colour; None when no colour is set.
    /// </summary>
    public enum Colour
    {
        None = 0,
        Black,
        White,
        Grey,
        Silver,
        Red,
        Maroon,
        Orange,
        Yellow,
        Olive,
        Lime,
        Green,
        Teal,
        Aqua,
        Blue,
        Navy,
        Purple,
        Fuchsia,
        Pink,
        Brown
    }

    public static class ColourExtensions
    {
        /// <summary>
        /// The stored colour name as a Colour (case and outer spaces ignored); None for a null,
        /// empty or unknown name.
        /// </summary>
        public static Colour ToColour(this string value)
        {
            Colour colour;
            if (string.IsNullOrWhiteSpace(value)
                || !Enum.TryParse(value.Trim(), true, out colour)
                || !Enum.IsDefined(typeof(Colour), colour))
            {
                return Colour.None;
            }

            return colour;
        }
    }
}
