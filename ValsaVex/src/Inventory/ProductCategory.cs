/*
 * Holds a product group's display colour, speed-button region, GST rate and account reference, and
 * Parse builds one from a RefProductGroup record. Colour and region are stored as enums but can
 * also be read and written as enum member names, which is how Parse fills them. Clone makes a
 * shallow copy, and ToNames turns a list of categories into their names.
 */
using System;

using System.Collections.Generic;

using ValsaVex.Inventory.Data;

using ValsaVex.Ui;


namespace ValsaVex.Inventory
{
    [Serializable()]

    public class ProductCategory : IUnique<int>, ICloneable
    {
        public Colour Colour { get; set; }

        public string ColourText {
            get
            {
                // Enum.GetName returns null when Colour holds a value that is not a named member.
                return Enum.GetName(typeof(Colour), Colour);
            }
            set
            {
                Colour = (Colour)ValsaVex.Ui.ColourExtensions.ToColour(value);
            }
        }

        public int Id { get; set; }

        public bool IsBundle { get; set; }

        public bool IsEpay { get; set; }
        

        /// <summary>
        /// This is computed from the region, so it has no setter; any region other than None counts
        /// as a speed button.
        /// </summary>
        public bool IsSpeedButton { get { return SpeedButtonRegion != SpeedButtonRegion.None; } }

        public string Name { get; set; }

        public string MasterName { get; set; }

        public SpeedButtonRegion SpeedButtonRegion { get; set; }

        public string SpeedButtonRegionText {
            get
            {
                return Enum.GetName(typeof(SpeedButtonRegion), SpeedButtonRegion);
            }
            set
            {
                SpeedButtonRegion = ValsaVex.Ui.SpeedButtonRegionExtensions.ToSpeedButtonRegion(value);
            }
        }

        public string AccountReference { get; set; }

        public decimal Gst { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The object initializer runs the setters in the listed order, and ColourText and
        /// SpeedButtonRegionText convert the record's text into the enum properties.
        /// </summary>
        public static ProductCategory Parse(RefProductGroup data)
        {
            return new ProductCategory
                       {
                           Id = data.GroupId,
                           Name = data.ProdGroup,
                           MasterName = data.Cat0,
                           ColourText = data.Colour,
                           IsBundle = data.IsBundle,
                           IsEpay = data.EpayEnabled,
                           SpeedButtonRegionText = data.SpeedButtonRegion,
                           AccountReference = data.AccountRef,
                           Gst = data.GST
                       };
        }
    }
    public static class ProductCategoryExtensionMethods
    {
        public static List<string> ToNames(this List<ProductCategory> categories)
        {
            var names = new List<string>();

            // A null or empty input gives a new empty list, never null.
            if (categories == null || categories.Count == 0)
            {
                return names;
            }

            // Input order and duplicates are kept, and a category with a null Name adds a null
            // entry.
            foreach (var c in categories)
            {
                names.Add(c.Name);
            }

            return names;
        }
    }
}
