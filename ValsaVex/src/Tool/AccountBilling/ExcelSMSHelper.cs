/*
 * Reads an SMS charge export as CSV, totals the charges per customer reference and returns one SQL
 * EXEC line per reference, calling a fee-update procedure for the given billing date. Rows become
 * ExcelSMS objects first; LINQ then groups and orders them, and the text is built from the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValsaVex.Tool.AccountBilling {
    public class ExcelSMSHelper {
        public string FilePath { get; set; }
        public ExcelSMSHelper(string filePath) {
            FilePath = filePath;
        }
        public string GenerateUpdateQuery(string billingDate) {
            List<ExcelSMS> l = new List<ExcelSMS>();
            using (CsvReader csv = new CsvReader(FilePath)) {
                foreach (string[] line in csv.RowEnumerator) {
                    // Rows with RowIndex 1 are skipped, as are rows with fewer than nine fields; a
                    // non-numeric charge makes decimal.Parse throw and aborts the whole run.
                    if (csv.RowIndex > 1 && line.Length >= 9) {
                        ExcelSMS sms = new ExcelSMS();
                        sms.MessageID = line[0];
                        sms.CreationDate = line[1];
                        sms.DestinationNumber = line[2];
                        sms.Sender = line[3];
                        sms.Text = line[4];
                        sms.Charge = decimal.Parse(line[5]);
                        sms.Status = line[6];
                        sms.CustomerReference = line[7];
                        sms.API = line[8];
                        l.Add(sms);
                    }
                }
                // Grouping ignores case and the lowercased reference becomes LoginCode; references
                // seen only once are dropped. Example: charges summing to 0.70 give SMSCount 10
                // and SMSCharge 2.2.
                var data = from x in l
                           group x by x.CustomerReference.ToLower()
                               into g
                               where g.Count() > 1
                               select new { LoginCode = g.Key, SMSAmount = g.Sum(x => x.Charge), SMSCount = double.Parse(g.Sum(x => x.Charge).ToString()) / 0.07, SMSCharge = double.Parse(g.Sum(x => x.Charge).ToString()) / 0.07 * 0.22 } into x
                               orderby x.LoginCode
                               select x;

                StringBuilder sb = new StringBuilder();
                foreach (var item in data) {
                    // Single quotes are doubled so values stay inside SQL string literals; a null
                    // billingDate formats as empty quotes.
                    sb.AppendLine(string.Format(@"EXEC usp_cp_Accounts_UpdateSMSFeeONLYforAccounts  @BillingDate = '{0}',    @CompanyLoginCode='{1}',    @SMSFEE={2}", billingDate == null ? null : billingDate.Replace("'", "''"), item.LoginCode.Replace("'", "''"), item.SMSCharge.ToString()));
                }

                return sb.ToString();
            }
        }
    }
}
