/*
 * Base for printer types that turn a LabelInfo and a copy count into one command string for the
 * device.
 */
namespace ValsaVex.Tool.Print
{
    public abstract class Printer
    {
        public abstract string GeneratePrintString(LabelInfo info, int quantity = 1);
    }
}
