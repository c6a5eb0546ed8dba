/*
 * Turns an uploaded comma-separated credit-card list into SQL EXEC statements, one per data row,
 * and deletes the file once every row has parsed. GenerateUpdateQuery reads FilePath through a
 * CsvReader, checks the first row as a header, then validates each other row and appends its
 * statement. ExcelSMS is a separate plain holder of message fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ValsaVex.Tool.AccountBilling
{
    public class DPSCCFileHelper
    {

        public string FilePath { get; set; }
        private int totalColumn = 6;
        public DPSCCFileHelper(string filePath)
        {
            this.FilePath = filePath;
        }

        public string GenerateUpdateQuery()
        {
            StringBuilder completeUpdateStatement = new StringBuilder();
            using (CsvReader reader = new CsvReader(FilePath))
            {
                foreach (string[] row in reader.RowEnumerator)
                {
                    if (reader.RowIndex == 1) //skip first line
                    {
                        // The first row is checked, not just skipped: if its first cell lacks the
                        // marker text, the whole upload is rejected before any statement is built.
                        if (!row[0].Contains("CC list"))
                        {
                            throw new ApplicationException("First line don't contain \"CC list\", please select correct file to upload!");
                        }
                    }
                    else if (row.Length > 1 || !string.IsNullOrWhiteSpace(row[0]))
                    {
                        // A row with a single empty or whitespace cell is passed over as a blank
                        // line; any other row whose cell count is not six fails with its RowIndex.
                        if (row.Length != totalColumn)
                        {
                            throw new ApplicationException(string.Format("Wrong format in line {0}", reader.RowIndex));
                        }
                        else
                        {
                            try
                            {
                                // Only the text before the first space of the trimmed third cell
                                // becomes the invoice, so "1234 ABC" gives 1234; the sixth cell is
                                // parsed with the current culture's number format.
                                int invoiceNumber = int.Parse(row[2].Trim().Split(' ')[0]);
                                decimal amount = decimal.Parse(row[5]);
                                completeUpdateStatement.AppendLine(string.Format("EXEC usp_cp_Accounts_UpdateCrediteCardSalePayOfCreateBillingONLYforAccounts  @Invoice = {0},    @Amount={1} ", invoiceNumber.ToString(), amount.ToString()));
                            }
                            catch (Exception)
                            {
                                // Every parse failure, including an int overflow, is rethrown as
                                // the same line-numbered message.
                                throw new ApplicationException(string.Format("Wrong format in line {0}", reader.RowIndex));
                            }
                        }
                    }
                }
                // Reached only when every row has passed; after any exception the file stays on
                // disk and nothing is returned.
                File.Delete(FilePath);
                return completeUpdateStatement.ToString();
            }
        }
    }

    public class ExcelSMS
    {
        public string MessageID { get; set; }
        public string CreationDate { get; set; }
        public string DestinationNumber { get; set; }
        public string Sender { get; set; }
        public string Text { get; set; }
        public decimal Charge { get; set; }
        public string Status { get; set; }
        public string CustomerReference { get; set; }
        public string API { get; set; }
    }
}
