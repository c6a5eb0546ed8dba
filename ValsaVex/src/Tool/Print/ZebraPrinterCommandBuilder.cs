/*
 * Builds a ZPL label program as text for Zebra printers by appending command codes to one
 * StringBuilder. Calls must follow the label's order: Init opens the format with ^XA and sets
 * orientation, media sensing, quantity and label home; then SetPosition followed by one of the
 * Print methods for each field; End closes with ^XZ; ToString returns the accumulated commands.
 * The private helpers only format comma-separated parameter lists for those commands.
 */
using System.Linq;
using System.Text;

namespace ValsaVex.Tool.Print
{
    public class ZebraPrinterCommandBuilder
    {
        /// <summary>
        /// Parameter for ^MN: media tracking by web sensing for non-continuous labels.
        /// </summary>
        private const string NonContinuousMediaWebSensing = "Y";

        #region Fields
        /// <summary>
        /// Holds every command appended so far; nothing clears it, so one instance builds one label
        /// program.
        /// </summary>
        private StringBuilder builder;
        #endregion

        #region Ctor

        /// <summary>
        /// Quantity is read only inside Init, so set it before calling Init for it to reach the ^PQ
        /// command.
        /// </summary>
        public ZebraPrinterCommandBuilder(int quantity = 1)
        {
            this.Quantity = quantity;
            this.builder = new StringBuilder();

        }
        #endregion

        public int MarginLeft { get; set; }

        public int MarginTop { get; set; }

        public int Quantity { get; set; }

        /// <summary>
        /// Must be called first. For example Init(10, 20, false) with quantity 1 appends
        /// "^XA^PON^MNY^PQ1,0,0,0^LH10,20"; true selects ^POI, which prints the label inverted.
        /// </summary>
        public void Init(int marginLeft, int marginTop, bool invertLabel)
        {
            MarginLeft = marginLeft;
            MarginTop = marginTop;
            builder.Append("^XA");
            if (invertLabel)
            {
                builder.Append("^POI");
            }
            else
            {
                builder.Append("^PON");
            }
            builder.Append("^MN");
            builder.Append(NonContinuousMediaWebSensing);
            var printQuantityParamsText = GetPrintQuantityParamsText(Quantity);
            builder.Append("^PQ");
            builder.Append(printQuantityParamsText);
            var labelHomeParamsText = GetLabelHomeParamsText();
            builder.Append("^LH");
            builder.Append(labelHomeParamsText);
        }

        public void End()
        {
            builder.Append("^XZ");
        }

        /// <summary>
        /// Emits the text with ^FV instead of ^FD; for example Print("A", 30) appends
        /// "^A0N,30,30^FVA^FS".
        /// </summary>
        public void Print(string text, int fontSize)
        {
            var font = GetNormalFont(fontSize, fontSize);
            builder.Append("^A");
            builder.Append(font);
            builder.Append("^FV");
            builder.Append(text);
            builder.Append("^FS");
        }

        /// <summary>
        /// The ^FB block wraps the text within width dots over at most noOfLines lines; its
        /// justification and spacing parameters are left empty.
        /// </summary>
        public void PrintInBlock(string text, int fontSize, int width, int noOfLines)
        {
            var blockParamsText = GetFieldBlockParamsText(width, noOfLines);
            builder.Append("^FB");
            builder.Append(blockParamsText);
            var font = GetNormalFont(fontSize, fontSize);
            builder.Append("^A");
            builder.Append(font);
            builder.Append("^FD");
            builder.Append(text);
            builder.Append("^FS");
        }

        /// <summary>
        /// ^BY sets the narrow bar width before ^B3 selects Code 39; for example
        /// PrintBarCode("123", 20, 2, 50) appends "^A0N,20,20^BY2^B3N,N,50,Y,N^FD123^FS".
        /// </summary>
        public void PrintBarCode(string text, int fontSize, int moduleWidth, int height, bool printInterpretation = true)
        {
            var font = GetNormalFont(fontSize, fontSize);
            builder.Append("^A");
            builder.Append(font);
            builder.Append("^BY");
            builder.Append(moduleWidth);
            var barCodeValue = GetCode39BarCodeValue(height, printInterpretation);
            builder.Append("^B3");
            builder.Append(barCodeValue);
            builder.Append("^FD");
            builder.Append(text);
            builder.Append("^FS");

        }

        /// <summary>
        /// Appends ^FO with x,y in dots from the label home set by Init; call it before each Print
        /// method so the field is placed there.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            var originParamsText = GetFieldOriginParamsText(x, y);
            builder.Append("^FO");
            builder.Append(originParamsText);
        }
        public override string ToString()
        {
            return builder.ToString();
        }

        /// <summary>
        /// The three trailing zeros fill the remaining ^PQ parameters with 0.
        /// </summary>
        private string GetPrintQuantityParamsText(int quantity)
        {
            return string.Format("{0},0,0,0", quantity);
        }

        private string GetLabelHomeParamsText()
        {
            return string.Format("{0},{1}", MarginLeft, MarginTop);
        }

        private string GetNormalFont(int height, int width)
        {
            return GetScalableFontParamsText('0', 'N', height, width);
        }

        /// <summary>
        /// Font '0' is the scalable font, and 'N' normal orientation is the only value
        /// GetNormalFont passes.
        /// </summary>
        private string GetScalableFontParamsText(char fontName, char orientation, int height, int width)
        {
            return string.Format("{0}{1},{2},{3}", fontName, orientation, height, width);
        }

        private string GetFieldOriginParamsText(int x, int y)
        {
            return string.Format("{0},{1}", x, y);
        }

        /// <summary>
        /// The five fields are orientation N, check digit N, height, printInterpretation as Y or N,
        /// then N.
        /// </summary>
        private string GetCode39BarCodeValue(int height, bool printInterpretation = true)
        {
            var orientation = 'N';
            var checkDigit = 'N';
            var addInterpretationLineAbove = printInterpretation ? 'Y' : 'N';
            var addCheckDigit = 'N';
            return string.Format("{0},{1},{2},{3},{4}", orientation, checkDigit, height, addInterpretationLineAbove, addCheckDigit);
        }

        private string GetFieldBlockParamsText(int width, int noOfLines)
        {
            return string.Format("{0},{1},,", width, noOfLines);
        }


    }
}
