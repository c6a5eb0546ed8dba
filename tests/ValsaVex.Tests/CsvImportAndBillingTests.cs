/*
 * Tests CSV reading, billing-file SQL and plan template imports using small files from the Data
 * folder beside the test assembly. Imports write to the client database under the Client
 * connection name, and the results are read back through a new data context. Each writing test
 * draws a fresh random tag and substitutes it for {u} in its own copy of a data file, so tests and
 * repeated runs can share one database without their codes and names colliding. Most import tests
 * validate, then import, then run a relationship or lookup step, and only then assert.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;
using ValsaVex.PlanTemplateImport;
using ValsaVex.Tool;
using ValsaVex.Tool.AccountBilling;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Import;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The small CSV files in Data/: CSV reading, validation and billing
    /// SQL, and the imports that write to the client database (the SQL Server stand-in) under the
    /// login code "client", the connection string the imports open by that name.
    /// </summary>
    public class CsvImportAndBillingTests
    {
        private const string Client = DbFactory.DefaultClientDbConnectionName;
        /// <summary>
        /// The data files sit next to the test assembly, so the path is built from the assembly's
        /// location rather than the working directory.
        /// </summary>
        private static readonly string DataDir = Path.Combine(Path.GetDirectoryName(typeof(CsvImportAndBillingTests).Assembly.Location), "Data");

        /// <summary>
        /// xUnit builds a new instance for each test, so the schema check and the culture setting
        /// run before every test.
        /// </summary>
        public CsvImportAndBillingTests()
        {
            Database.EnsureCreated();
            // Fixes the thread culture so numbers and dates parsed or formatted by the code under
            // test read the same on any machine; en-AU writes decimals with a dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-AU");
        }

        private static string Data(string name)
        {
            return Path.Combine(DataDir, name);
        }

        /// <summary>
        /// Six hex characters from a new GUID, which gives 16^6 = 16,777,216 possible tags, so two
        /// tests in one run are unlikely to draw the same one.
        /// </summary>
        private static string U() { return Guid.NewGuid().ToString("N").Substring(0, 6); }

        /// <summary>
        /// A copy of a data file, under its own name in a folder of its own, with {u} replaced by
        /// the test's tag so that its codes and names are its own in the shared database.
        /// </summary>
        private static string Copy(string name, string u, Func<string, string> edit = null)
        {
            // A fresh folder for each call lets the copy keep the data file's own name, which one
            // import puts into its error message, without two copies of the same file clashing.
            string dir = Path.Combine(Path.GetTempPath(), "csv-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The tag is substituted before the optional edit runs, so the edit works on text that
            // already carries this test's tag.
            string text = File.ReadAllText(Data(name)).Replace("{u}", u);
            File.WriteAllText(Path.Combine(dir, name), edit == null ? text : edit(text));
            return Path.Combine(dir, name);
        }

        /// <summary>The billing helpers delete their input, so each test works on a copy.</summary>
        private static string CopyOf(string name)
        {
            // A random .csv name in the temp folder, so a helper that removes its input never
            // touches the original under Data.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.Copy(Data(name), path);
            return path;
        }

        private static string[] Lines(string text)
        {
            // Splits on either line ending and drops empty entries, so a trailing newline adds no
            // blank element and the expected arrays list only the statements.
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
                // RowIndex is read after each row is yielded; the test expects it to count from 1
                // with the header included, even when a quoted field spans two physical lines.
                foreach (var row in reader.RowEnumerator)
                {
                    rows.Add(row);
                    indexes.Add(reader.RowIndex);
                }
            }

            // Seven rows means the header plus six records: a quoted line break must not start a
            // new row, and an embedded comma must not split a field, so every row keeps nine
            // columns.
            Assert.Equal(7, rows.Count);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7 }, indexes);
            Assert.Equal("MessageID", rows[0][0]);
            Assert.All(rows, r => Assert.Equal(9, r.Length));
            Assert.Equal("Hello, your order is ready", rows[1][4]);
            // The file's line endings may be CRLF or LF, so the embedded break is normalised
            // before comparing.
            Assert.Equal("Two lines\nin one message", rows[2][4].Replace("\r\n", "\n"));
            // Doubled quotes inside a quoted field come back as single quotes.
            Assert.Equal("She said \"hi\"", rows[3][4]);
        }

        // ---- billing files ----

        [Fact]
        public void DpsCreditCard_file_gives_one_update_per_row_and_is_deleted()
        {
            // A copy is used because a successful run removes its input, which the last assert
            // checks.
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
        public void DpsCreditCard_row_with_missing_column_is_refused_with_its_line_and_file_kept()
        {
            var path = CopyOf("DpsCreditCard_MissingColumn.csv");

            // The bad row stops generation with an exception that names its line, and the file is
            // left in place, so the test deletes it itself.
            var ex = Assert.Throws<ApplicationException>(() => new DPSCCFileHelper(path).GenerateUpdateQuery());

            Assert.Equal("Wrong format in line 2", ex.Message);
            Assert.True(File.Exists(path));
            File.Delete(path);
        }

        [Fact]
        public void WestpacDirectDebit_file_gives_updates()
        {
            // Same shape as the card file but with a different procedure; this test checks only
            // the statements, not what happens to the copy.
            var sql = new WestPacDDFileHelper(CopyOf("WestpacDirectDebit.csv")).GenerateUpdateQuery();

            Assert.Equal(new[]
            {
                "EXEC usp_cp_Accounts_UpdateAutoWithdrawalSalePayOfCreateBillingONLYforAccounts   @Invoice = 1001,    @Amount=45.50",
                "EXEC usp_cp_Accounts_UpdateAutoWithdrawalSalePayOfCreateBillingONLYforAccounts   @Invoice = 1002,    @Amount=99.00",
            }, Lines(sql));
        }

        [Fact]
        public void SmsUsage_bills_accounts_with_more_than_one_message()
        {
            // The original file is passed directly, along with a billing date that is quoted into
            // each statement.
            var lines = Lines(new ExcelSMSHelper(Data("SmsUsage.csv")).GenerateUpdateQuery("2024-05-31"));

            // acme: 3 messages (reference case ignored), 0.21 -> 3 messages -> fee 0.66;
            // o'brien: 2 messages -> 0.44 (quote doubled); gamma: 1 message, not billed.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("EXEC usp_cp_Accounts_UpdateSMSFeeONLYforAccounts  @BillingDate = '2024-05-31',    @CompanyLoginCode='acme',    @SMSFEE=", lines[0]);
            // The fee is taken from the text after the last '=', parsed with the invariant culture
            // because the SQL uses a dot, and compared to six decimal places.
            Assert.Equal(0.66, double.Parse(lines[0].Substring(lines[0].LastIndexOf('=') + 1), CultureInfo.InvariantCulture), 6);
            Assert.StartsWith("EXEC usp_cp_Accounts_UpdateSMSFeeONLYforAccounts  @BillingDate = '2024-05-31',    @CompanyLoginCode='o''brien',    @SMSFEE=", lines[1]);
            Assert.Equal(0.44, double.Parse(lines[1].Substring(lines[1].LastIndexOf('=') + 1), CultureInfo.InvariantCulture), 6);
        }

        // ---- Vodafone ----

        [Fact]
        public void Vodafone_plan_template_file_passes_validation()
        {
            // Each of the three validators returns true for a well-formed file of its own kind:
            // plan templates, the phone matrix and product plan codes.
            Assert.True(VodafonePlanTemplateHelper.ValidateImportVodaFoneFile(Data("VodafonePlanTemplate.csv")));
            Assert.True(VodafonePlanTemplateHelper.ValidateVodaFoneImportMatrixData(Data("VodafonePhoneMatrix.csv")));
            Assert.True(VodafonePlanTemplateHelper.ValidateProductTemplateCodeFormat(Data("VodafoneProductPlanCode.csv")));
        }

        [Fact]
        public void Vodafone_row_with_missing_column_is_refused_with_its_row_number()
        {
            // Validation throws rather than returning false, and the message carries the short
            // row's number, here 3.
            var ex = Assert.Throws<ApplicationException>(() => VodafonePlanTemplateHelper.ValidateImportVodaFoneFile(Data("VodafonePlanTemplate_MissingColumn.csv")));

            Assert.Equal("Row:3 missed some data", ex.Message);
        }

        [Fact]
        public void Vodafone_plan_templates_land_with_their_plans_and_lookups_and_a_reimport_updates_in_place()
        {
            string u = U();
            var note = new CompleteNotification();
            // The notification is passed by ref and filled in during the import; its list of new
            // templates is checked after the reads below.
            var templates = VodafonePlanTemplateHelper.ImportVodaFoneTemplate(Copy("VodafonePlanTemplate.csv", u), Client, ref note);
            // The relationship step works on the templates the import returned and must succeed
            // before the carrier, network, plan type, term, value and category lookups below can
            // be found.
            Assert.True(VodafonePlanTemplateHelper.CreateMissingRelationShipsForVodaTemplates(templates, Client, ref note));

            using (var db = Database.Client())
            {
                var red = db.PlanTemplates.Single(t => t.PlanTemplateCode == "VF-RED-40-" + u);
                Assert.Equal("Sim Only", red.PhType);
                Assert.Equal("Red $40 Plan " + u + ", 24 months - Postpaid", red.PlanType);
                Assert.Equal(55.00m, red.Commission); // 50.00 x 1.1
                Assert.Equal(24, red.ContractPeriod);
                Assert.Equal(40f, red.PlanValue);
                Assert.Equal("Consumer", red.NetworkType);
                Assert.Equal("Red Plans " + u, red.PlnType);
                // The template's PlanType text is the plan name in PlanLists, which is how the two
                // rows are matched here.
                var plan = db.PlanLists.Single(p => p.Plan == red.PlanType);
                Assert.Equal("Red Plans " + u, plan.PlanType);
                Assert.Equal((short)24, plan.Term);
                Assert.Equal("Vodafone " + u, plan.Carrier);
                Assert.Equal(1, db.Carriers.Count(c => c.Name == "Vodafone " + u));
                Assert.Equal(new[] { "Business", "Consumer" }, db.CarrierNetwork.Where(c => c.Carrier == "Vodafone " + u).Select(c => c.NetworkType).OrderBy(n => n).ToArray());
                Assert.Equal(2, db.PlanType.Count(t => t.PlanType == "Red Plans " + u || t.PlanType == "Red Business " + u));
                Assert.True(db.PlanTerm.Any(t => t.Term == 12) && db.PlanValue.Any(v => v.PlanValue == 60f) && db.PlanCats.Any(c => c.Category == "Business"));
            }
            // Both templates in the file are new on the first import under this tag.
            Assert.Equal(2, note._refplantemplateNewTemplateaddList.Count);

            // The same plan (code, plan category and tenure) with a new commission: updated, not added.
            note = new CompleteNotification();
            // Same tag, so the stored row matches; the edit changes only the commission field, so
            // 60.00 is stored as 60.00 x 1.1 = 66.00.
            VodafonePlanTemplateHelper.ImportVodaFoneTemplate(Copy("VodafonePlanTemplate.csv", u, t => t.Replace(",50.00,", ",60.00,")), Client, ref note);
            using (var db = Database.Client())
            {
                var red = db.PlanTemplates.Single(t => t.PlanTemplateCode == "VF-RED-40-" + u);
                Assert.Equal(66.00m, red.Commission);
                // On an update the import stamps its own marker into UpdatedBy.
                Assert.Equal("ImpVoda", red.UpdatedBy);
            }
            Assert.Empty(note._refplantemplateNewTemplateaddList);
            // The notification lists only the one template whose commission changed, by its
            // template code.
            Assert.Equal(new[] { "VF-RED-40-" + u }, note._refPlantemplateCommissionModified.Select(t => t.PlanTemplateCode).ToArray());

            // A long plan category with a word shorter than three letters keeps that word whole.
            string w = U();
            note = new CompleteNotification();
            VodafonePlanTemplateHelper.ImportVodaFoneTemplate(Copy("VodafonePlanTemplate.csv", w, t => t.Replace(",Postpaid,", ",4G Mobile Broadband,")), Client, ref note);
            // Worked example: "4G Mobile Broadband" keeps "4G" whole and cuts each longer word to
            // three letters, so 4G + Mob + Bro gives 4GMobBro.
            using (var db = Database.Client())
                Assert.Equal("4GMobBro", db.PlanTemplates.Single(t => t.PlanTemplateCode == "VF-RED-40-" + w).PlanCat);
        }

        [Fact]
        public void Phone_matrix_plan_phones_and_rebate_sheet_set_prices_and_mail_a_summary()
        {
            // The phone names carry the tag so that the Single lookups below find only this test's
            // rows.
            string u = U(), x = "Phone X 64GB " + u, y = "Phone Y 128GB " + u;
            var note = new CompleteNotification();
            VodafonePlanTemplateHelper.ImportVodaFoneTemplate(Copy("VodafonePlanTemplate.csv", u), Client, ref note);
            // The matrix import takes the same notification, here not by ref, and returns the
            // phones that are handed to the relationship step.
            var phones = VodafonePlanTemplateHelper.ImportPhoneMatrixTemplate(Copy("VodafonePhoneMatrix.csv", u), Client, note);
            Assert.True(VodafonePlanTemplateHelper.ImportPhoneMatrixCreateRelationShips(phones, Client, note));
            string summary;
            // Started before the rebate run so that its summary is written as an .eml file under
            // Mail.Dir for the test to read.
            Mail.EnsureStarted();
            // Runs before the rebate file, which the test expects to price the phone-specific
            // template this step creates for phone X.
            VodafonePlanTemplateHelper.CreatePlanTemplatePhoneAndTemplate(Copy("VodafoneProductPlanCode.csv", u), Client);
            VodafonePlanTemplateHelper.ProcessRebateSystem(Copy("VodafoneRebate.csv", u), Client);
            // Mail.Dir is shared by all tests, so the summary is picked by this test's product
            // code and the subject text; Single fails if none or several match.
            summary = Directory.GetFiles(Mail.Dir, "*.eml").Select(File.ReadAllText).Single(m => m.Contains("PX64-" + u) && m.Contains("Rebate File Upload Summary"));

            using (var db = Database.Client())
            {
                var phoneX = db.PhTypeLists.Single(p => p.Type == x);
                Assert.Equal("PX64-" + u, phoneX.SupProdCode);
                Assert.Equal(799m, phoneX.RRP);
                Assert.Equal(110m, phoneX.PurchPrice); // $100 rebate x 1.1
                var phoneY = db.PhTypeLists.Single(p => p.Type == y);
                Assert.Equal(1099m, phoneY.RRP);
                Assert.Equal(0m, phoneY.PurchPrice); // no plan template for this phone
                Assert.Equal(x, db.RefSuppProdCodes.Single(r => r.SupProdCode == "PX64-" + u).PhType);
                Assert.True(db.PHTypeDetails.Any(d => d.PHType == x));
                Assert.True(db.Manufacturer.Any(m => m.MName == "Acme " + u));
                // Phone X now has its own template beside the Sim Only one, with the same 55
                // commission (50.00 x 1.1) and the 110 rebate, while the Sim Only template's
                // rebate stays 0.
                var phonePlan = db.PlanTemplates.Single(t => t.PlanTemplateCode == "VF-RED-40-" + u && t.PhType == x);
                Assert.Equal(55m, phonePlan.Commission);
                Assert.Equal(110m, phonePlan.REBATE);
                Assert.Equal(0m, db.PlanTemplates.Single(t => t.PlanTemplateCode == "VF-RED-40-" + u && t.PhType == "Sim Only").REBATE);
            }

            Assert.StartsWith("X-Envelope-To: dev@vendor.example", summary); // VodaFoneEmailTo, unset here
            // The summary gives the old and new rebate for each phone and names the product codes
            // that matched no plan template.
            Assert.Contains("Rebate value for " + x + " was 0 , New rebate value is 110", summary);
            Assert.Contains("No Plantemplate Found For Product Code PY128-" + u, summary);
        }

        // ---- OneZero ----

        [Fact]
        public void OneZero_file_passes_validation_and_short_row_is_refused_with_its_row_number()
        {
            // Validation reads the original file; the short file is refused on its row 3.
            Assert.True(OneZeroPlanTemplateImportHelper.ValidateImportFile(Data("OneZeroPlanTemplate.csv")));

            var ex = Assert.Throws<ApplicationException>(() => OneZeroPlanTemplateImportHelper.ValidateImportFile(Data("OneZeroPlanTemplate_MissingColumn.csv")));
            Assert.Equal("Row:3 missed some data", ex.Message);
        }

        [Fact]
        public void OneZero_templates_land_with_their_plans_and_lookups()
        {
            string u = U(), path = Copy("OneZeroPlanTemplate.csv", u);

            // ImportFile returns the templates it added, and the relationship step builds the
            // carrier, network, plan type, category and term rows checked below from them.
            var added = OneZeroPlanTemplateImportHelper.ImportFile(path, Client);
            OneZeroPlanTemplateImportHelper.CreateDataForPlanTemplateRelationshipTable(added, Client);

            using (var db = Database.Client())
            {
                var everyday = db.PlanTemplates.Single(t => t.PlanTemplateCode == "OZ-100-" + u);
                Assert.Equal("Everyday 30 Plan " + u, everyday.PlanType);
                Assert.Equal(22.00m, everyday.Commission); // 20.00 x 1.1
                Assert.Equal("PreMobBro", everyday.PlanCat); // "Prepaid Mobile Broadband" cut to fit 10 characters
                Assert.Equal("Business", everyday.NetworkType); // the text before the '/'
                Assert.Equal(24, everyday.ContractPeriod);
                Assert.Equal(30f, everyday.PlanValue);
                var data = db.PlanTemplates.Single(t => t.PlanTemplateCode == "OZ-200-" + u);
                // This row gives no contract period or plan value, so both are stored as 0, and
                // its plan's term is 0 too.
                Assert.Equal(0, data.ContractPeriod);
                Assert.Equal(0f, data.PlanValue);
                var plan = db.PlanLists.Single(p => p.Plan == "Everyday 30 Plan " + u);
                Assert.Equal("Everyday " + u, plan.PlanType);
                Assert.Equal((short)24, plan.Term);
                Assert.Equal("OneZero " + u, plan.Carrier);
                Assert.Equal((short)0, db.PlanLists.Single(p => p.Plan == "Data Only " + u + ", 10GB").Term);
                Assert.Equal(1, db.Carriers.Count(c => c.Name == "OneZero " + u));
                Assert.Equal(new[] { "Business", "Consumer" }, db.CarrierNetwork.Where(c => c.Carrier == "OneZero " + u).Select(c => c.NetworkType).OrderBy(n => n).ToArray());
                Assert.Equal(2, db.PlanType.Count(t => t.PlanType == "Everyday " + u || t.PlanType == "Data Plans " + u));
                Assert.True(db.PlanCats.Any(c => c.Category == "PreMobBro") && db.PlanTerm.Any(t => t.Term == 0));
            }
        }

        // ---- column-mapped plan template import ----

        [Fact]
        public void PlanTemplateImport_validates_a_good_file()
        {
            // The test expects Validate to pass on the file and column mapping alone, given a
            // login name that is not the client connection name.
            var helper = new ValsaVex.PlanTemplateImport.PlanTemplateImportHelper();
            var args = new ImportEventArgs("NoSuchLogin", Data("PlanTemplateImport.csv"), ColumnMappingPool.GetColumnMappingListOfPlanTemplateImport(), "tester", DateTime.Today);

            Assert.True(helper.Validate(this, args));
        }

        [Fact]
        public void Plan_template_import_lands_rows_and_Update_applies_the_previewed_commission()
        {
            string u = U();
            // Seeded templates whose CommissionId and Bonus2Id are what the preview matches
            // against imported rows. After SubmitChanges, LINQ to SQL writes each generated Code
            // back into these objects, and the later lookups rely on that.
            var plan = new PlanTemplates { PhType = "Sim Only", PlanType = "L31 plan " + u, Carrier = "L31", PlanTemplateCode = "L31-" + u, CommissionId = "TAG40-" + u, ContractPeriod = 24, Commission = 10m };
            // Bonus2Id NULL means the bonus must be zero.
            var bonus = new PlanTemplates { PhType = "Sim Only", PlanType = "L31 bonus " + u, Carrier = "L31", PlanTemplateCode = "L31B-" + u, Bonus2Id = "NULL", ContractPeriod = 24, Bonus2 = 5m };
            using (var db = Database.Client())
            {
                db.PlanTemplates.InsertAllOnSubmit(new[] { plan, bonus });
                db.SubmitChanges();
            }

            // A line whose amount does not parse is left out, and the other lines still land.
            ImportPool.PlanTemplateImport(Client, Copy("PlanTemplateImport.csv", u, t => t.TrimEnd() + "\nC300-" + u + ",Commission,Bad,TAG300-" + u + ",Y,2024-01-01,,1E2,Standard,24,Consumer,Red,,\n"), ColumnMappingPool.GetColumnMappingListOfPlanTemplateImport(), "tester", DateTime.Today);

            using (var db = Database.Client())
            {
                var c100 = db.PlanTemplateImport.Single(r => r.CODE == "C100-" + u);
                Assert.Equal(49.50m, c100.ATTRIBUTE1); // 45.00 x 1.1
                Assert.True(c100.ENABLED && c100.Actived);
                Assert.Null(c100.ENDDATE);
                Assert.Equal("tester", c100.LastModifiedUser);
                var c200 = db.PlanTemplateImport.Single(r => r.CODE == "C200-" + u);
                Assert.Equal("0", c200.ATTRIBUTE3); // "24 months" is not a number
                Assert.Equal(new DateTime(2030, 12, 31), c200.ENDDATE);
                // SingleOrDefault returning null shows that the bad row was dropped while the rows
                // before it landed.
                Assert.Null(db.PlanTemplateImport.SingleOrDefault(r => r.CODE == "C300-" + u));
            }

            // The preview proposes the imported commission for the plan whose CommissionId is the
            // TAG (same 24-month term) and saves nothing; Update then applies it.
            var previews = PlanTemplateImportHelper.RemValueNeedUpdateInPlanTemplate(Client, DateTime.Today, false, "tester");
            // Each preview carries its proposed value in an UpdatingAmount property: 49.50 from
            // C100 for the TAG40 plan, and 0 for the bonus whose Bonus2Id is NULL.
            var proposed = previews.Single(p => p.Code == plan.Code);
            Assert.Equal(49.50m, proposed.CommissionUpdatingAmount);
            var zeroed = previews.Single(p => p.Code == bonus.Code);
            Assert.Equal(0m, zeroed.Bonus2UpdatingAmount);
            // Reading through a new context shows that the stored commission is still the seeded
            // 10.
            using (var db = Database.Client()) Assert.Equal(10m, db.PlanTemplates.Single(p => p.Code == plan.Code).Commission);

            // Update is given the preview objects themselves, writes their proposed amounts and
            // records the user in UpdatedBy.
            PlanTemplateImportHelper.Update(Client, new List<PlanTemplates> { proposed, zeroed }, "tester");

            using (var db = Database.Client())
            {
                var stored = db.PlanTemplates.Single(p => p.Code == plan.Code);
                Assert.Equal(49.50m, stored.Commission);
                Assert.Equal("tester", stored.UpdatedBy);
                Assert.Equal(0m, db.PlanTemplates.Single(p => p.Code == bonus.Code).Bonus2);
            }
        }

        [Fact]
        public void PlanTemplateImport_validation_runs_before_import_and_names_the_short_row()
        {
            string u = U();

            // Validation runs first inside PlanTemplateImport, so the short row 3 aborts the whole
            // file.
            var ex = Assert.Throws<ApplicationException>(() => ImportPool.PlanTemplateImport(Client, Copy("PlanTemplateImport_MissingColumn.csv", u), ColumnMappingPool.GetColumnMappingListOfPlanTemplateImport(), "tester", DateTime.Today));

            // The message starts with the file's own name, which is why Copy keeps it, followed by
            // an HTML line break and the row number.
            Assert.Equal("PlanTemplateImport_MissingColumn.csv</br>Row 3 some data missing.", ex.Message);
            using (var db = Database.Client()) Assert.False(db.PlanTemplateImport.Any(r => r.CODE == "C100-" + u)); // nor the good row 2
        }

        [Fact]
        public void Non_numeric_ATTRIBUTE3_is_cleared_to_zero_on_every_data_row()
        {
            var helper = new ValsaVex.PlanTemplateImport.PlanTemplateImportHelper();
            // ColumnIndex 1 tells the helper which column of each row is ATTRIBUTE3; row 0 is
            // treated as the header and left unchanged.
            var mapping = new List<ColumnMapping> { new ColumnMapping { FieldName = "ATTRIBUTE3", FriendlyName = "ATTRIBUTE3", ColumnIndex = 1 } };
            var lines = new List<string[]> { new[] { "CODE", "ATTRIBUTE3" }, new[] { "A", "24" }, new[] { "B", "24 months" } };

            var result = helper.ClearAttribute3InvalidData(lines, mapping);

            Assert.Equal("ATTRIBUTE3", result[0][1]);
            Assert.Equal("24", result[1][1]);
            // "24 months" is not numeric, so it becomes "0", while "24" is kept.
            Assert.Equal("0", result[2][1]);
        }

        // ---- generic import into the client tables ----

        [Fact]
        public void Generic_import_refuses_a_short_row_then_writes_items_and_their_lookups()
        {
            // The import takes its column list from ReportFields, so those rows must be seeded
            // before validation or import.
            SeedAccTypeListReportFields();
            string u = U(), path = Copy("AccTypeListImport.csv", u);

            // The short file, copied with the same tag, is refused on its row 3.
            var ex = Assert.Throws<ApplicationException>(() => ImportHelper.ValidateData((int)TableNames.AccTypeList, Copy("AccTypeListImport_MissingColumn.csv", u)));
            Assert.Equal("Row:3 missed some data", ex.Message);

            ImportHelper.ValidateData((int)TableNames.AccTypeList, path);
            // Validation runs before the import, the same order the refused file went through
            // above.
            ImportHelper.ImportData((int)TableNames.AccTypeList, path);

            using (var db = Database.Client())
            {
                var charger = db.AccTypeLists.Single(a => a.AccBarcode == "93000028" + u);
                Assert.Equal("Charger, USB-C " + u, charger.Type);
                Assert.Equal(29.00m, charger.AccSalePrice);
                Assert.Equal("Acc " + u, charger.Cat0);
                Assert.Equal("Acme Supplies " + u, charger.SupName);
                Assert.Equal("CHARGERS" + u, charger.ProdGroupId);
                // The import stamps LastModified with today's date.
                Assert.Equal(DateTime.Today, charger.LastModified);
                // Shared lookup values are created once: one category and one supplier under this
                // tag.
                Assert.Equal(1, db.AccCat0.Count(c => c.Description == "Acc " + u));
                Assert.Equal(1, db.Suppliers.Count(s => s.Name == "Acme Supplies " + u));
                // The product group takes the category of the items that use it.
                Assert.Equal("Acc " + u, db.RefProductGroups.Single(g => g.ProdGroup == "CASES" + u).Cat0);
                // Each new item gets one profile row per branch profile.
                Assert.Equal(db.BranchProfiles.Count(), db.AccTypeProfiles.Count(p => p.AccType == "Phone Case " + u));
            }
        }

        /// <summary>
        /// The column list of the AccTypeList import (ReportFields rows of table 1 in the central
        /// database), as the site's set-up holds it: file header, entity field and type.
        /// </summary>
        private static void SeedAccTypeListReportFields()
        {
            using (var db = Database.Central())
            {
                // Returns early when the table already has fields, so one seeding serves every
                // later test and run on the same database.
                if (db.ReportFields.Any(f => f.TableID == (int)TableNames.AccTypeList)) return;
                var fields = new[]
                {
                    new object[] { "AccBarcode", "Barcode", "string", true, true },
                    new object[] { "Type", "Item Type", "string", true, false },
                    new object[] { "AccSalePrice", "Sale Price", "decimal", false, false },
                    new object[] { "Cat0", "Category", "string", false, false },
                    new object[] { "SupName", "Supplier", "string", false, false },
                    new object[] { "ProdGroupId", "Product Group", "string", false, false },
                };
                // IDs are inserted explicitly, so each new row takes the next number after the
                // current maximum; on an empty table the null Max becomes 0 and the first ID is 1.
                int id = db.ReportFields.Select(f => (int?)f.ID).Max() ?? 0;
                foreach (var f in fields)
                {
                    // ExecuteCommand sends the {n} placeholders as parameters. The array holds
                    // FieldName, FriendlyName, FieldType, IsMandatory and IsPrimaryKey, and
                    // IsUnique is always false, so Barcode is the only key.
                    db.ExecuteCommand("INSERT INTO ReportFields (ID, TableID, FieldName, FriendlyName, FieldType, IsMandatory, IsPrimaryKey, IsUnique) VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7})",
                        ++id, (int)TableNames.AccTypeList, f[0], f[1], f[2], f[3], f[4], false);
                }
            }
        }
    }
}
