/*
 * Validates a direct-debit CSV and turns each data row into an SQL EXEC line that records a
 * payment amount against an invoice number. The first row must contain "Auto Withdrawal list", and
 * every later non-blank row must have exactly totalColumn fields. The input file is deleted once
 * all rows pass.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ValsaVex.Tool.AccountBilling {
    public class WestPacDDFileHelper {
        public string FilePath { get; set; }
        private int totalColumn = 4;
        public WestPacDDFileHelper(string filePath) {
            FilePath = filePath;
        }

        public string GenerateUpdateQuery() {
            StringBuilder sb = new StringBuilder();            
            using (CsvReader csv = new CsvReader(FilePath)) {
                foreach (string[] line in csv.RowEnumerator) {
                    if (csv.RowIndex == 1) {
                        if (!line[0].Contains("Auto Withdrawal list")){
                            throw new ApplicationException("First line don't contain \"CC list\", please select correct file to upload!");
                        }
                    }
                    else if (line.Length > 1 || !string.IsNullOrWhiteSpace(line[0])) {
                        if (line.Length != totalColumn) {
                            throw new ApplicationException(string.Format("Wrong format in line {0}", csv.RowIndex));
                        }
                        // Parse failures in the invoice (field 0) or amount (field 3) are rethrown
                        // with the row's index so the bad line can be found.
                        try {
                            int invoice = int.Parse(line[0]);
                            decimal amount = decimal.Parse(line[3]);
                            sb.AppendLine(string.Format(@"EXEC usp_cp_Accounts_UpdateAutoWithdrawalSalePayOfCreateBillingONLYforAccounts   @Invoice = {0},    @Amount={1}", invoice.ToString(), amount.ToString()));
                        }
                        catch (Exception) {
                            throw new ApplicationException(string.Format("Wrong format in line {0}", csv.RowIndex));
                        }
                    }
                }
                // Reached only if no row threw, so a rejected file stays on disk.
                File.Delete(FilePath);
                return sb.ToString();
            }
        }              

    }
}
