/*
 * Builds a label-printer command string for one LabelInfo. GeneratePrintString creates a
 * ZebraPrinterCommandBuilder with the copy count and initialises it with the margins and
 * orientation. The private method for the chosen Format then places text and barcodes, and End
 * closes the label. Each layout keeps a running posX/posY cursor and moves it by font and barcode
 * heights, so changing one size shifts every element that follows.
 */
using System;

namespace ValsaVex.Tool.Print
{
    public class ZebraPrinter : Printer
    {
        /// <summary>
        /// Standard currency format, so the symbol and decimals follow the current culture.
        /// </summary>
        const string DefaultPriceFormat = "C";
        const string NonContinuousMediaWebSensing = "Y";

        /// <summary>
        /// Zero margins, company name and price both shown, and the 70x23mm layout.
        /// </summary>
        public ZebraPrinter() : this(marginLeft: 0, marginTop: 0) { }
        public ZebraPrinter(int marginLeft, int marginTop)
        {
            MarginLeft = marginLeft;
            MarginTop = marginTop;
            IsPriceVisible = true;
            IsCompanyNameVisible = true;
            this.Format = ZebraPrintFormat.Size70x23mm;
        }

        public int MarginLeft { get; set; }
        public int MarginTop { get; set; }

        public bool IsCompanyNameVisible { get; set; }
        public bool IsPriceVisible { get; set; }
        public bool InvertLabel { get; set; } 

        public ZebraPrintFormat Format { get; set; }

        /// <summary>
        /// info must not be null. Init, the layout and End always run in that order, so the
        /// returned string holds one complete label; an unsupported Format throws before End is
        /// written.
        /// </summary>
        public override string GeneratePrintString(LabelInfo info, int quantity = 1)
        {
            info.ThrowIfNull<ArgumentException>("info");
             
            var builder = new ZebraPrinterCommandBuilder(quantity);
            builder.Init(MarginLeft, MarginTop, InvertLabel);

            switch (Format)
            {
                case ZebraPrintFormat.Size70x23mm: 
                    Generate70x23ContentPrintString(builder, info);
                    break;
                case ZebraPrintFormat.Size45x15mm:
                    Generate45x15ContentPrintString(builder, info);
                    break;
                case ZebraPrintFormat.CricketBat:
                    GenerateCricketBatPrintString(builder, info);
                    break;
                default:
                    throw new NotImplementedException("Zebra print format is not supported yet");
            }
            
            builder.End();
            return builder.ToString();
        }

        /// <summary>
        /// Trace with every element shown: the company name prints at the initial position, the
        /// barcode at y 20, and the product name at y 20 + 10 + 70 + 15 = 115. The price follows at
        /// y 135 on the left, with Category4Name at x 400 on the same row. Without the company
        /// name, each y is 20 lower.
        /// </summary>
        private void Generate70x23ContentPrintString(ZebraPrinterCommandBuilder builder, LabelInfo info)
        {
            var posX = 0;
            var posY = 0;

            var fontsize1 = 20;
            var fontsize2 = 35;
            var barCodeVerticalSpace = 10;
            var barCodeNarrowWidth = 2;
            var barCodeHeight = 70;

            if (IsCompanyNameVisible)
            {
                builder.Print(info.CompanyName, fontsize1);
                posY += fontsize1;
                builder.SetPosition(posX, posY);
            }
            builder.PrintBarCode(info.Barcode, barCodeVerticalSpace, barCodeNarrowWidth, barCodeHeight, printInterpretation: true);
            // Adds the barcode's spacing and height plus 15 more units, so the product name clears
            // the barcode and its printed interpretation.
            posY += barCodeVerticalSpace + barCodeHeight + 15;
            builder.SetPosition(posX, posY);

            builder.Print(info.ProductName, fontsize1);
            posY += fontsize1;
            builder.SetPosition(posX, posY);

            if (IsPriceVisible)
            {
                var pricestr = info.Price.ToString(DefaultPriceFormat);
                builder.Print(pricestr, fontsize2);
            }

            // Category4Name always goes on the price row at x 400, even when no price is printed.
            posX = 400;  
            builder.SetPosition(posX, posY);

            builder.Print(info.Category4Name, fontsize2);
        }

        /// <summary>
        /// The first line is the barcode value, with " - " and the company name appended when
        /// shown. For example, barcode 12345 and company Bakery give "12345 - Bakery". Only that
        /// combined text goes through Truncate, with limit 40 and a "..." suffix.
        /// </summary>
        private void Generate45x15ContentPrintString(ZebraPrinterCommandBuilder builder, LabelInfo info)
        {
            var posX = 0;
            var posY = 0;
            var fontsize1 = 14;
            var fontsize2 = 24;
            var barCodeVerticalSpace = 10;
            var barCodeNarrowWidth = 1;
            var barCodeHeight = 40;
            var barCodeWidth = 40;

            //compose the first line to print in this format "id - Name"
            var strLine1 = (info.Barcode);
            if (IsCompanyNameVisible)
            {
                strLine1 += string.Format(" - {0}", info.CompanyName);
                strLine1 = strLine1.Truncate(barCodeWidth, "...");
            }

            builder.Print(strLine1, fontsize1);
            posY += fontsize1;
            builder.SetPosition(posX, posY);

            builder.PrintBarCode(info.Barcode, barCodeVerticalSpace, barCodeNarrowWidth, barCodeHeight, false);
            // Trace: the first line prints at the initial position, the barcode at y 14, and the
            // product name at y 14 + 40 + 3 = 57. The price follows at y 71, with Category4Name at
            // x 190 on that row.
            posY += barCodeHeight + 3;
            builder.SetPosition(posX, posY);

            builder.Print(info.ProductName, fontsize1);
            posY += fontsize1;
            builder.SetPosition(posX, posY);

            if (IsPriceVisible)
            {
                var pricestr = info.Price.ToString(DefaultPriceFormat);
                builder.Print(pricestr, fontsize2);
            }
            posX = 190;
            builder.SetPosition(posX, posY);

            builder.Print(info.Category4Name, fontsize2);
        }



        /// <summary>
        /// Trace with the company name and price shown: the name prints at x 146, y 10, and a
        /// barcode at x 146, y 30. The product-name block starts at x 296, y 10, and the price sits
        /// at x 296, y 66.
        /// </summary>
        private void GenerateCricketBatPrintString(ZebraPrinterCommandBuilder builder, LabelInfo info)
        {
            int posX = 0;
            int posY = 0;
            int fontsize1 = 14;
            int fontsize2 = 18;
            int barCodeType = 1;
            int barCodeNarrowWidth = 20;
            int barCodeHeight = 35;
            int barCodeWidth = 120;
            int normalMaxLines = 5;
            int largeFontMaxLines = 10;
            int maxLinesForPriceDisplay = 3;

            // This barcode is printed at the builder's starting position, before any SetPosition
            // call.
            builder.PrintBarCode(info.Barcode, fontsize1, barCodeType, barCodeNarrowWidth, true);
            posX = 146;
            // The value of largeFontMaxLines, 10, is used here only as the top y offset of the
            // right-hand columns.
            posY = largeFontMaxLines;
            if (IsCompanyNameVisible)
            {
                builder.SetPosition(posX, posY);
                builder.Print(info.CompanyName, fontsize1);
                // Moves down by the font size plus 6, to y 30. Without the company name, the
                // barcode below stays at y 10.
                posY += fontsize1 + 6;
            }


            builder.SetPosition(posX, posY);
            builder.PrintBarCode(info.Barcode, fontsize1, barCodeType, barCodeHeight, true);

            // The product-name column sits 150 units right of the barcode column, at x 296, and
            // restarts at y 10.
            posX += 150;
            posY = largeFontMaxLines;
            builder.SetPosition(posX, posY);

            // Three lines when a price must fit below the block, otherwise five.
            normalMaxLines = IsPriceVisible ? maxLinesForPriceDisplay : normalMaxLines;
            // Characters per line are estimated as block width over half the font size: 120 / 7 =
            // 17 with integer division. Multiplied by the line count, that gives 51 characters
            // with a price and 85 without.
            var maxLinesForProductNameDisplay = ((barCodeWidth / (fontsize1/2)) * normalMaxLines);
            var name = info.ProductName.Truncate(maxLinesForProductNameDisplay, "...");

            builder.PrintInBlock(name, fontsize1, barCodeWidth, normalMaxLines);

            if (IsPriceVisible)
            {
                // The price goes one line below the text block: 10 + 14 × (3 + 1) = 66.
                posY += (fontsize1 * (normalMaxLines + 1));
                builder.SetPosition(posX, posY);

                var pricestr = info.Price.ToString(DefaultPriceFormat);
                builder.Print(pricestr, fontsize2);
            }
        }
    }
}
