/*
 * Names the command prefixes of the label-printer command language, each beginning with a caret. A
 * label runs from StartFormat to EndFormat. Each field is positioned with FieldOrigin, filled with
 * FieldData and closed with FieldSeparator. Parameters such as quantity, margins or font follow
 * their prefix directly. InvertLabel and NormalLabel are complete commands and are alternatives:
 * one rotates the print 180 degrees, the other keeps the current orientation.
 */
namespace ValsaVex.Tool.Print
{
    public class ZebraPrinterCommand
    {
        /// <summary>
        /// Start Format
        /// </summary>
        public const string StartFormat = "^XA";
        /// <summary>
        /// Media Tracking
        /// </summary>
        public const string MediaTracking = "^MN";
        /// <summary>
        /// Print Quantity
        /// </summary>
        public const string PrintQuantity = "^PQ";
        /// <summary>
        /// Label Home
        /// </summary>
        public const string LabelHome = "^LH";
        /// <summary>
        /// Scalable Font
        /// </summary>
        public const string ScalableFont = "^A";
        /// <summary>
        /// Field Variable
        /// </summary>
        public const string FieldVariable = "^FV";
        /// <summary>
        /// Field Separator
        /// </summary>
        public const string FieldSeparator = "^FS";
        /// <summary>
        ///  Field Origin
        /// </summary>
        public const string FieldOrigin = "^FO";
        /// <summary>
        ///  Field Data
        /// </summary>
        public const string FieldData = "^FD";
        /// <summary>
        /// Field Text Block 
        /// </summary>
        public const string FieldBlock = "^FB";
        /// <summary>
        /// Bar Code Field Default
        /// </summary>
        public const string BarCodeFieldDefault = "^BY";
        /// <summary>
        /// Bar Code - Code 39
        /// </summary>
        public const string Code39BarCode = "^B3";
        /// <summary>
        /// End Format
        /// </summary>
        public const string EndFormat = "^XZ";
        /// <summary>
        /// Label Invert - Inverted 180 Degrees
        /// </summary>
        public const string InvertLabel = "^POI";
        /// <summary>
        /// Label Normal - Current orientation
        /// </summary>
        public const string NormalLabel = "^PON";
    }

    
}
