using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ValsaVex.Tool;
using ValsaVex.Tool.AccountBilling;
using ValsaVex.Tool.Import;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// Jobs L29-L32 and L47 on the small CSV files in Data/: the file-only parts (CSV reading,
    /// validation, billing SQL). The parts that write to the database need the SQL Server stand-in.
    /// </summary>
    public class CsvImportAndBillingTests
    {
        private static readonly string DataDir = Path.Combine(Path.GetDirectoryName(typeof(CsvImportAndBillingTests).Assembly.Location), "Data");

        public CsvImportAndBillingTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-AU");
        }

        private static string Data(string name)
        {
            return Path.Combine(DataDir, name);
        }

        /// <summary>The billing helpers delete their input, so each test works on a copy.</summary>
        private static string CopyOf(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.Copy(Data(name), path);
            return path;
        }

        private static string[] Lines(string text)
        {
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        // ---- CsvReader ----

        [Fact]
        public void CsvReader_reads_quoted_fields_with_commas_quotes_and_line_breaks()
        {
            var rows = new List<string[]>();
            var indexes = new List<long>();
            using (var reader = new CsvReader(Data("SmsUsage.csv")))
            {
                foreach (var row in reader.RowEnumerator)
                {
                    rows.Add(row);
                    indexes.Add(reader.RowIndex);
                }
            }

            Assert.Equal(7, rows.Count);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7 }, indexes);
            Assert.Equal("MessageID", rows[0][0]);
            Assert.All(rows, r => Assert.Equal(9, r.Length));
            Assert.Equal("Hello, your order is ready", rows[1][4]);
            Assert.Equal("Two lines\nin one message", rows[2][4].Replace("\r\n", "\n"));
            Assert.Equal("She said \"hi\"", rows[3][4]);
        }

        // ---- L47 billing files ----

        [Fact]
        public void L47_DpsCreditCard_file_gives_one_update_per_row_and_is_deleted()
        {
            var path = CopyOf("DpsCreditCard.csv");

            var sql = new DPSCCFileHelper(path).GenerateUpdateQuery();

            Assert.Equal(new[]
            {
                "EXEC usp_cp_Accounts_UpdateCrediteCardSalePayOfCreateBillingONLYforAccounts  @Invoice = 1001,    @Amount=45.50 ",
                "EXEC usp_cp_Accounts_UpdateCrediteCardSalePayOfCreateBillingONLYforAccounts  @Invoice = 1002,    @Amount=1200.00 ",
            }, Lines(sql));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void L47_DpsCreditCard_row_with_missing_column_is_refused_with_its_line_and_file_kept()
        {
            var path = CopyOf("DpsCreditCard_MissingColumn.csv");

            var ex = Assert.Throws<ApplicationException>(() => new DPSCCFileHelper(path).GenerateUpdateQuery());

            Assert.Equal("Wrong format in line 2", ex.Message);
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void L47_WestpacDirectDebit_file_gives_updates()
        {
            var sql = new WestPacDDFileHelper(CopyOf("WestpacDirectDebit.csv")).GenerateUpdateQuery();

            Assert.Equal(new[]
            {
                "EXEC usp_cp_Accounts_UpdateAutoWithdrawalSalePayOfCreateBillingONLYforAccounts   @Invoice = 1001,    @Amount=45.50",
                "EXEC usp_cp_Accounts_UpdateAutoWithdrawalSalePayOfCreateBillingONLYforAccounts   @Invoice = 1002,    @Amount=99.00",
            }, Lines(sql));
        }

        [Fact]
        public void L47_SmsUsage_bills_accounts_with_more_than_one_message()
        {
            var lines = Lines(new ExcelSMSHelper(Data("SmsUsage.csv")).GenerateUpdateQuery("2024-05-31"));

            // acme: 3 messages (reference case ignored), 0.21 -> 3 messages -> fee 0.66;
            // o'brien: 2 messages -> 0.44 (quote doubled); gamma: 1 message, not billed.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("EXEC usp_cp_Accounts_UpdateSMSFeeONLYforAccounts  @BillingDate = '2024-05-31',    @CompanyLoginCode='acme',    @SMSFEE=", lines[0]);
            Assert.Equal(0.66, double.Parse(lines[0].Substring(lines[0].LastIndexOf('=') + 1), CultureInfo.InvariantCulture), 6);
            Assert.StartsWith("EXEC usp_cp_Accounts_UpdateSMSFeeONLYforAccounts  @BillingDate = '2024-05-31',    @CompanyLoginCode='o''brien',    @SMSFEE=", lines[1]);
            Assert.Equal(0.44, double.Parse(lines[1].Substring(lines[1].LastIndexOf('=') + 1), CultureInfo.InvariantCulture), 6);
        }

        // ---- L29 Vodafone ----

        [Fact]
        public void L29_Vodafone_plan_template_file_passes_validation()
        {
            Assert.True(VodafonePlanTemplateHelper.ValidateImportVodaFoneFile(Data("VodafonePlanTemplate.csv")));
            Assert.True(VodafonePlanTemplateHelper.ValidateVodaFoneImportMatrixData(Data("VodafonePhoneMatrix.csv")));
            Assert.True(VodafonePlanTemplateHelper.ValidateProductTemplateCodeFormat(Data("VodafoneProductPlanCode.csv")));
        }

        [Fact]
        public void L29_Vodafone_row_with_missing_column_is_refused_with_its_row_number()
        {
            var ex = Assert.Throws<ApplicationException>(() => VodafonePlanTemplateHelper.ValidateImportVodaFoneFile(Data("VodafonePlanTemplate_MissingColumn.csv")));

            Assert.Equal("Row:3 missed some data", ex.Message);
        }

        // ---- L30 OneZero ----

        [Fact]
        public void L30_OneZero_file_passes_validation_and_short_row_is_refused_with_its_row_number()
        {
            Assert.True(OneZeroPlanTemplateImportHelper.ValidateImportFile(Data("OneZeroPlanTemplate.csv")));

            var ex = Assert.Throws<ApplicationException>(() => OneZeroPlanTemplateImportHelper.ValidateImportFile(Data("OneZeroPlanTemplate_MissingColumn.csv")));
            Assert.Equal("Row:3 missed some data", ex.Message);
        }

        // ---- L31 column-mapped plan template import ----

        [Fact]
        public void L31_PlanTemplateImport_validates_a_good_file()
        {
            var helper = new ValsaVex.PlanTemplateImport.PlanTemplateImportHelper();
            var args = new ImportEventArgs("NoSuchLogin", Data("PlanTemplateImport.csv"), ColumnMappingPool.GetColumnMappingListOfPlanTemplateImport(), "tester", DateTime.Today);

            Assert.True(helper.Validate(this, args));
        }

        [Fact]
        public void L31_PlanTemplateImport_validation_runs_before_import_and_names_the_short_row()
        {
            // "NoSuchLogin" names no connection string: had the import started, it would fail on
            // the database, not with the validation message.
            var ex = Assert.Throws<ApplicationException>(() => ImportPool.PlanTemplateImport("NoSuchLogin", Data("PlanTemplateImport_MissingColumn.csv"), ColumnMappingPool.GetColumnMappingListOfPlanTemplateImport(), "tester", DateTime.Today));

            Assert.Equal("PlanTemplateImport_MissingColumn.csv</br>Row 3 some data missing.", ex.Message);
        }

        [Fact]
        public void L31_non_numeric_ATTRIBUTE3_is_cleared_to_zero_on_every_data_row()
        {
            var helper = new ValsaVex.PlanTemplateImport.PlanTemplateImportHelper();
            var mapping = new List<ColumnMapping> { new ColumnMapping { FieldName = "ATTRIBUTE3", FriendlyName = "ATTRIBUTE3", ColumnIndex = 1 } };
            var lines = new List<string[]> { new[] { "CODE", "ATTRIBUTE3" }, new[] { "A", "24" }, new[] { "B", "24 months" } };

            var result = helper.ClearAttribute3InvalidData(lines, mapping);

            Assert.Equal("ATTRIBUTE3", result[0][1]);
            Assert.Equal("24", result[1][1]);
            Assert.Equal("0", result[2][1]);
        }
    }
}
