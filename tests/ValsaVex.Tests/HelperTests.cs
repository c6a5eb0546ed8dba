/*
 * Checks the library's helpers that need no database: tax and month arithmetic, paging, password
 * strength, hashing and encryption, login barcodes, label print strings, XML, dates and time
 * zones, QR and smart-code parsing, and enum and string extensions. Each test feeds fixed inputs
 * and compares exact results, so a change to a helper's format or rounding shows up here. Tests
 * that format prices set the thread culture first, so the currency sign and decimals don't depend
 * on the machine.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ValsaVex.External.Eltera;
using ValsaVex.Linq;
using ValsaVex.Security;
using ValsaVex.Tool;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using ValsaVex.Tool.PageHelper;
using ValsaVex.Tool.Print;
using ValsaVex.Tool.QRCodeImage;
using ValsaVex.Tool.TimeZone;
using Xunit;
using HashAlg = ValsaVex.Tool.GlobalEnumeration.HashAlgorithm;
using ScreenType = ValsaVex.Tool.GlobalEnumeration.GlobalEnumerationSettings.ScreenType;

namespace ValsaVex.Tests
{
    /// <summary>
    /// The library's pure helpers, no database.
    /// </summary>
    public class HelperTests
    {
        /// <summary>
        /// Parsed with the invariant culture so the test strings mean the same on every machine; a
        /// date without time gives midnight.
        /// </summary>
        private static DateTime D(string text) { return DateTime.Parse(text, CultureInfo.InvariantCulture); }

        [Fact]
        public void Calculator_SplitsTaxInclusiveAmount()
        {
            // 15% tax included in 115: tax is 115 × 15 / 115 = 15, leaving 100 before tax.
            Assert.Equal(15m, Calculator.CalculateTaxAmount(115m, 15m));
            Assert.Equal(100m, Calculator.CalculateExTaxAmount(115m, 15m));
        }

        // The day-0 path keeps the time; a given day is clamped to the month and moved a month
        // on when it is not after the start date.
        [Theory]
        [InlineData("2024-01-31 10:30", 1, 0, "2024-02-29 10:30")]
        [InlineData("2024-01-10 10:30", 0, 25, "2024-01-25")]
        [InlineData("2024-01-20 10:30", 0, 20, "2024-02-20")]
        [InlineData("2024-01-10", 1, 31, "2024-02-29")]
        public void AddMonthSpan_MovesToTheNextGivenDay(string from, int months, int day, string expected)
        {
            // Day 0 keeps the time and clamps the 31st to the 29th of a leap-year February; a
            // given day after the start stays in the month, an equal day moves a month on, and the
            // time is dropped.
            Assert.Equal(D(expected), D(from).Add(new MonthSpan(months, day)));
        }

        [Fact]
        public void Pagination_SlicesTheRequestedPage()
        {
            var query = Enumerable.Range(0, 10).AsQueryable();
            // Page numbers start at 1, so page 2 of size 3 skips 3 items and takes 3, 4, 5.
            var page = new Pagination(2) { PageSize = 3 }.Slice(query).ToList();
            Assert.Equal(new[] { 3, 4, 5 }, page);
            // 10 items at 3 per page round up to 4 pages; no items give 0 pages.
            Assert.Equal(4, new PageResult<int>(page, 2, 3, 10).Paging.PageCount);
            Assert.Equal(0, new PageResult<int>(new int[0], 1, 3, 0).Paging.PageCount);
            Assert.Throws<ArgumentNullException>(() => new Pagination().Slice<int>(null));
        }

        [Fact]
        public void PartitionToSize_SplitsInOrderWithShortLastChunk()
        {
            // 10 items in chunks of 4 give 4, 4, 2 with the order kept; an empty list gives no
            // chunks and null throws.
            var parts = Enumerable.Range(1, 10).ToList().PartitionToSize(4);
            Assert.Equal(new[] { 4, 4, 2 }, parts.Select(p => p.Count));
            Assert.Equal(Enumerable.Range(1, 10), parts.SelectMany(p => p));
            Assert.Empty(new List<int>().PartitionToSize(4));
            Assert.Throws<ArgumentNullException>(() => ((List<int>)null).PartitionToSize(4));
        }

        [Fact]
        public void PasswordChecker_CountsOptionalRulesOnceMandatoryRulesPass()
        {
            var checker = new PasswordChecker
            {
                MandatoryRules = new List<PasswordRule> { PasswordRuleSet.HasMinimumLength },
                OptionalRules = new List<PasswordRule>
                {
                    PasswordRuleSet.ContainsLowerAndUpper, PasswordRuleSet.ContainsSpecialCharacter,
                    PasswordRuleSet.IsAlphanumeric, PasswordRuleSet.HasMaximumLength
                }
            };
            // Strength is the sum of rule results; here each rule gives 1 when it passes.
            Assert.Equal(0, checker.GetStrength("Ab1!"));          // too short: optional rules not counted
            // Six lower-case letters pass only the minimum length, so the score is 1.
            Assert.Equal(1, checker.GetStrength("abcdef"));
            // Length, mixed case, a special character and letters with digits give 4; at 8
            // characters the maximum-length rule is not met.
            Assert.Equal(4, checker.GetStrength("Abcdef1!"));
            Assert.Equal(5, checker.GetStrength("Abcdefghij1!"));  // 12 characters reach the maximum length
            Assert.Throws<ArgumentException>(() => checker.GetStrength(""));
            Assert.Throws<ArgumentException>(() => checker.GetStrength(null));

            // a rule's result is its weight; a mandatory result of 0 or less stops the check
            checker.OptionalRules.Add(p => 3);
            // An added optional rule returning 3 adds its 3 to the earlier 5.
            Assert.Equal(8, checker.GetStrength("Abcdefghij1!"));
            checker.MandatoryRules.Add(p => -1);
            // One mandatory result below 1 makes the whole score 0, whatever the optional rules
            // give.
            Assert.Equal(0, checker.GetStrength("Abcdefghij1!"));
        }

        [Fact]
        public void PasswordRuleSet_RulesNeedEveryRequiredKindOfCharacter()
        {
            // Trimmed to five letters, one short of the length that passes.
            Assert.Equal(0, PasswordRuleSet.HasMinimumLength("  abcde   "));  // trimmed first
            Assert.Equal(0, PasswordRuleSet.ContainsLowerAndUpper("abcdef"));
            Assert.Equal(0, PasswordRuleSet.ContainsLowerAndUpper("ABCDEF"));
            Assert.Equal(0, PasswordRuleSet.ContainsSpecialCharacter("abc123"));
            // Letters alone or digits alone both fail; both kinds are needed.
            Assert.Equal(0, PasswordRuleSet.IsAlphanumeric("abcdef"));
            Assert.Equal(0, PasswordRuleSet.IsAlphanumeric("123456"));
            // Trimmed to 11 characters, one short of the 12 the maximum-length rule needs.
            Assert.Equal(0, PasswordRuleSet.HasMaximumLength(" abcdefghijk "));
            Assert.Throws<ArgumentNullException>(() => PasswordRuleSet.ContainsLowerAndUpper(null));
        }

        // One case per algorithm (each has its own hash size)
        [Theory]
        [InlineData(HashAlg.MD5, 16)]
        [InlineData(HashAlg.SHA384, 48)]
        [InlineData(HashAlg.SHA512, 64)]
        public void HashValue_SaltedHashVerifiesOnlyTheRightText(HashAlg algorithm, int hashBytes)
        {
            // Each call salts the hash with new random bytes, so the same text gives two different
            // strings.
            var first = HashValueHelper.ObtainHashValueText("s3cret Pässword", algorithm);
            var second = HashValueHelper.ObtainHashValueText("s3cret Pässword", algorithm);
            Assert.NotEqual(first, second);
            // The decoded value is the hash plus 4 to 7 salt bytes, so its length falls in that
            // range for each algorithm.
            Assert.InRange(Convert.FromBase64String(first).Length, hashBytes + 4, hashBytes + 7);
            Assert.True(HashValueHelper.CheckHashValueText("s3cret Pässword", algorithm, first));
            Assert.True(HashValueHelper.CheckHashValueText("s3cret Pässword", algorithm, second));
            Assert.False(HashValueHelper.CheckHashValueText("s3cret Password", algorithm, first));
            // Checking with a different algorithm fails even for the right text.
            Assert.False(HashValueHelper.CheckHashValueText("s3cret Pässword", algorithm == HashAlg.MD5 ? HashAlg.SHA512 : HashAlg.MD5, first));

            var salt = new byte[] { 1, 2, 3, 4, 5 };
            // With a given salt the result is the same every time.
            Assert.Equal(HashValueHelper.ObtainHashValueText("x", algorithm, salt), HashValueHelper.ObtainHashValueText("x", algorithm, salt));
        }

        [Fact]
        public void SecurityTool_EncryptsWithTheDefaultDesKey()
        {
            // The default encryptor has a fixed key and vector, so the same text always encrypts
            // to the same string.
            var encrypted = SecurityTool.Encrypt("Pässword 123", SecurityTool.CreateDefaultDesEncryptor());
            Assert.Equal(encrypted, SecurityTool.Encrypt("Pässword 123", SecurityTool.CreateDefaultDesEncryptor()));

            // Decrypting with the standard DES provider, this key and this vector recovers the
            // UTF-8 text, which ties the default encryptor to them.
            var key = Encoding.UTF8.GetBytes(SecurityTool.EncryptionKey.Substring(0, 8));
            var vector = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xab, 0xcd, 0xef };
            using (var des = new System.Security.Cryptography.DESCryptoServiceProvider())
            using (var decryptor = des.CreateDecryptor(key, vector))
            {
                var bytes = Convert.FromBase64String(encrypted);
                var plain = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                Assert.Equal("Pässword 123", Encoding.UTF8.GetString(plain));
            }
        }

        // Parse(string) of a well-formed barcode reloads company and user from the database
        // (LoadData), so only its format check runs here.
        [Fact]
        public void UserLoginBarcode_ToStringOfParsedUser()
        {
            var company = new Company { Id = 7, Code = "ACME", Password = "company-pw" };
            var user = new User { Id = 42, Username = "bob", Password = "pw", Company = company };

            // The text has the default length and three '$'-separated parts: company id, an
            // upper-case hex middle part and user id.
            var text = UserLoginBarcode.Parse(user).ToString();
            Assert.Equal(UserLoginBarcode.DefaultLength, text.Length);
            var parts = text.Split('$');
            Assert.Equal(3, parts.Length);
            Assert.Equal("7", parts[0]);
            Assert.Equal("42", parts[2]);
            Assert.Matches("^[0-9A-F]+$", parts[1]);

            var custom = UserLoginBarcode.Parse(user);
            custom.Delimiter = "#";
            // A custom delimiter and length change the output: 20 characters, still starting with
            // the company id and the same hex part and ending with the user id.
            custom.Length = 20;
            var customText = custom.ToString();
            Assert.Equal(20, customText.Length);
            Assert.StartsWith("7#" + parts[1], customText);
            Assert.EndsWith("#42", customText);

            // Changing the company password changes the barcode text, so that password feeds into
            // the hex part.
            company.Password = "other-pw";
            Assert.NotEqual(text, UserLoginBarcode.Parse(user).ToString());

            // Two parts instead of three are refused; a user without a name gives
            // ArgumentException, one without a company ArgumentNullException.
            Assert.Throws<ArgumentException>(() => UserLoginBarcode.Parse("7$42"));
            Assert.Throws<ArgumentException>(() => UserLoginBarcode.Parse(new User { Id = 42, Company = company }));
            Assert.Throws<ArgumentNullException>(() => UserLoginBarcode.Parse(new User { Id = 42, Username = "bob" }));
        }

        private static LabelInfo Label(string companyName = "Acme", string productName = "Widget")
        {
            return new LabelInfo { CompanyName = companyName, Barcode = "12345", ProductName = productName, Price = 9.5m, Category4Name = "Red" };
        }

        [Fact]
        public void ZebraPrinter_Generates70x23Label()
        {
            // en-AU formats the price as "$9.50".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-AU");
            // Offsets 5 and 7 become the label home ^LH5,7, and 2 copies become ^PQ2.
            var zpl = new ZebraPrinter(5, 7).GeneratePrintString(Label(), 2);
            Assert.Equal(
                "^XA^PON^MNY^PQ2,0,0,0^LH5,7" +
                "^A0N,20,20^FVAcme^FS^FO0,20" +
                "^A0N,10,10^BY2^B3N,N,70,Y,N^FD12345^FS^FO0,115" +
                "^A0N,20,20^FVWidget^FS^FO0,135" +
                "^A0N,35,35^FV$9.50^FS^FO400,135" +
                "^A0N,35,35^FVRed^FS^XZ", zpl);

            // Inverting switches ^PON to ^POI; hiding company and price leaves their fields out,
            // so the barcode comes first.
            var plain = new ZebraPrinter { IsCompanyNameVisible = false, IsPriceVisible = false, InvertLabel = true }.GeneratePrintString(Label());
            Assert.StartsWith("^XA^POI^MNY^PQ1,0,0,0^LH0,0^A0N,10,10^BY2^B3", plain);
            Assert.DoesNotContain("Acme", plain);
            Assert.DoesNotContain("$", plain);
        }

        [Fact]
        public void ZebraPrinter_SmallFormatsTruncateTheirText()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-AU");
            var company = "Acme Widgets and Gadgets Proprietary Ltd";
            var small = new ZebraPrinter { Format = ZebraPrintFormat.Size45x15mm }.GeneratePrintString(Label(company));
            // Barcode and company name share one line, cut to 37 characters plus "...".
            Assert.Contains("^LH0,0^A0N,14,14^FV" + ("12345 - " + company).Substring(0, 37) + "...^FS", small);
            Assert.Contains("^BY1^B3N,N,40,N,N^FD12345^FS", small);

            var name = new string('n', 60);
            var bat = new ZebraPrinter { Format = ZebraPrintFormat.CricketBat }.GeneratePrintString(Label(productName: name));
            // With a price the name gets a three-line block cut to 48 characters plus "...";
            // without it, a five-line block holds all 60 characters.
            Assert.Contains("^FB120,3,,^A0N,14,14^FD" + name.Substring(0, 48) + "...^FS", bat);
            Assert.Contains("^A0N,18,18^FV$9.50^FS^XZ", bat);
            var batNoPrice = new ZebraPrinter { Format = ZebraPrintFormat.CricketBat, IsPriceVisible = false }.GeneratePrintString(Label(productName: name));
            Assert.Contains("^FB120,5,,^A0N,14,14^FD" + name + "^FS^XZ", batNoPrice);

            // An undefined format throws NotImplementedException; a null label throws
            // ArgumentException.
            Assert.Throws<NotImplementedException>(() => new ZebraPrinter { Format = (ZebraPrintFormat)99 }.GeneratePrintString(Label()));
            Assert.Throws<ArgumentException>(() => new ZebraPrinter().GeneratePrintString(null));
        }

        public class XmlItem { public string Name { get; set; } public int Qty { get; set; } }

        [Fact]
        public void XmlSerializerHelper_RoundTripsAndCanIgnoreNamespaces()
        {
            // The serialised text carries no xmlns declarations and reads back to the same values.
            var xml = XmlSerializerHelper.Serialize(new XmlItem { Name = "Bolt", Qty = 3 });
            Assert.DoesNotContain("xmlns", xml);
            var back = XmlSerializerHelper.Deserialize<XmlItem>(xml);
            Assert.Equal("Bolt", back.Name);
            Assert.Equal(3, back.Qty);

            var foreign = "<XmlItem xmlns=\"urn:other\"><Name>Nut</Name><Qty>5</Qty></XmlItem>";
            // Text in another namespace reads only when namespaces are ignored; otherwise
            // XmlSerializer throws InvalidOperationException.
            Assert.Equal("Nut", XmlSerializerHelper.Deserialize<XmlItem>(foreign, ignoreNamespace: true).Name);
            Assert.Throws<InvalidOperationException>(() => XmlSerializerHelper.Deserialize<XmlItem>(foreign));
        }

        [Fact]
        public void DateHelpers_GiveMonthAndDayBounds()
        {
            var date = D("2024-02-17 13:45:30");
            Assert.Equal(D("2024-02-01"), date.FirstDayOfMonth());
            Assert.Equal(D("2024-02-29"), date.LastDayOfMonth());
            Assert.Equal(D("2023-02-28"), D("2023-02-03").LastDayOfMonth());
            Assert.Equal(D("2024-02-17"), date.AddTimeStartOfDate());
            // The end of day is 23:59:00, not 23:59:59.
            Assert.Equal(D("2024-02-17 23:59:00"), date.AddMidnightForDate());

            // The current time comes back with offset zero and within five seconds of the system
            // clock.
            var now = DateTimeDayOfMonthHelper.ObtainCurrentUTC();
            Assert.Equal(TimeSpan.Zero, now.Offset);
            Assert.InRange((DateTimeOffset.UtcNow - now).TotalSeconds, 0, 5);
        }

        // MelbourneTimezone uses the Windows id "AUS Eastern Standard Time", which test.sh adds to
        // the tz database Mono reads (TZDIR).
        [Fact]
        public void TimezoneService_GivesTheHoursAheadOfMelbourne()
        {
            var now = DateTimeOffset.UtcNow;
            var perth = TimeZoneInfo.FindSystemTimeZoneById("Australia/Perth").GetUtcOffset(now);
            var melbourne = TimeZoneInfo.FindSystemTimeZoneById("Australia/Melbourne").GetUtcOffset(now);
            // Both offsets are taken at the same instant, so daylight saving on either side is
            // reflected in the difference.
            Assert.Equal(perth - melbourne, TimezoneService.FindDiffInHoursWithMelbourne("Australia/Perth"));
            Assert.Equal(TimeSpan.Zero, TimezoneService.FindDiffInHoursWithMelbourne(TimezoneService.MelbourneTimeZoneId));
            Assert.Equal(TimeSpan.FromHours(10), TimezoneService.MelbourneTimezone.BaseUtcOffset);
            // An unknown zone id throws instead of returning zero.
            Assert.Throws<TimeZoneNotFoundException>(() => TimezoneService.FindDiffInHoursWithMelbourne("Nowhere/Else"));
        }

        [Fact]
        public void TimezoneService_ListsTheSystemTimeZones()
        {
            // One detail per system zone; a zone with daylight saving is compared to show the
            // fields are copied.
            var details = TimezoneService.GetTimezoneDetails();
            var zones = TimeZoneInfo.GetSystemTimeZones();
            Assert.Equal(zones.Count, details.Count);
            var zone = zones.First(z => z.SupportsDaylightSavingTime);
            var detail = details.Single(d => d.Id == zone.Id);
            Assert.Equal(zone.BaseUtcOffset, detail.BaseUtcOffset);
            Assert.Equal(zone.DaylightName, detail.DaylightName);
            Assert.True(detail.SupportsDaylightSavingTime);
        }

        // 26 bytes need version 2 at levels L/M, 3 at Q and 4 at H; a matrix of version 3 has
        // 29 modules plus 4 quiet-zone modules each side.
        [Fact]
        public void QRCodeService_CreatesCodeAtLevelQ()
        {
            var code = new QRCodeService().CreateQrCode("https://example.com/abcdef");
            using (var bitmap = code.GetGraphic(2))
            {
                // Version 3 gives 29 + 2 × 4 = 37 modules a side, at 2 pixels per module.
                Assert.Equal(37 * 2, bitmap.Width);
                Assert.Equal(37 * 2, bitmap.Height);
            }
        }

        [Fact]
        public void SmartCode_ParsesHeaderJsonBodyAndFooter()
        {
            // Four characters of carrier, a two-digit version, a JSON body and trailing footer
            // text; the activation date uses dashes and the end date slashes.
            var code = SmartCode.Parse("VZWN01{\"NO\":\"C-100\",\"FN\":\"Ann\",\"1P\":\"VAS9\",\"VM\":12.5,\"AD\":\"03-15-2024\",\"ED\":\"12/31/2025\"}TAIL");
            Assert.Equal("VZWN", code.Header.Carrier);
            Assert.Equal(1, code.Header.Version);
            Assert.Equal("C-100", code.ContractNumber);
            Assert.Equal("Ann", code.FirstName);
            Assert.Equal("VAS9", code.Vas1Id);
            Assert.Equal(12.5m, code.VoiceMrc);
            // Keys missing from the body come back as null for text and 0 for amounts.
            Assert.Null(code.LastName);
            Assert.Equal(0m, code.DataMrc);
            Assert.Equal(new DateTime(2024, 3, 15), code.FutureActivationDate);
            Assert.Equal(new DateTime(2025, 12, 31), code.ExistingContractEndDate);
            Assert.Equal("TAIL", code.Footer);

            // Text that starts with the body has no header.
            Assert.Null(SmartCode.Parse("{}").Header);
            // A date in another layout parses but throws FormatException when the property is
            // read.
            Assert.Throws<FormatException>(() => SmartCode.Parse("VZWN01{\"AD\":\"2024-03-15\"}").FutureActivationDate);
        }

        [Fact]
        public void SmartCode_TryParseRejectsMalformedCodes()
        {
            SmartCode code;
            Assert.True(SmartCode.TryParse("ABCD02{\"NO\":\"1\"}", out code));
            Assert.Equal(2, code.Header.Version);
            // A non-numeric version, broken JSON, empty text and null all return false and set the
            // output to null.
            foreach (var bad in new[] { "ABCDEF{\"NO\":\"1\"}", "ABCD01{\"NO\":}", "", null })
            {
                Assert.False(SmartCode.TryParse(bad, out code));
                Assert.Null(code);
            }
            // Parse, unlike TryParse, throws on empty text.
            Assert.Throws<ArgumentException>(() => SmartCode.Parse(""));
        }

        /// <summary>
        /// A carries a string value attribute and B none, to check both paths.
        /// </summary>
        public enum Coded { [StringValue("code-a")] A = 1, B = 2 }

        [Fact]
        public void EnumHelpers_ReadAttributesAndConvertNumbers()
        {
            Assert.Equal("code-a", StringEnum.GetStringValue(Coded.A));
            // With no attribute the string value is null, while the description falls back to the
            // member name.
            Assert.Null(StringEnum.GetStringValue(Coded.B));
            Assert.Equal("MYOB CFI", GlobalEnumerationSettings.GetEnumDescription(GlobalEnumerationSettings.FIType.MYOB_CFI));
            Assert.Equal("B", GlobalEnumerationSettings.GetEnumDescription(Coded.B));
            Assert.Equal("User", GlobalEnumerationSettings.DeleteTableLogAction.UserDetails.LogEntryTableName());

            Coded result;
            Assert.True(EnumHelper.TryConvert(2, out result));
            Assert.Equal(Coded.B, result);
            // 3 is not a defined member, so conversion fails and the output is the enum's default.
            Assert.False(EnumHelper.TryConvert(3, out result));
            Assert.Equal(default(Coded), result);
        }

        [Fact]
        public void ThrowIfNull_ThrowsTheGivenExceptionWithItsArguments()
        {
            // The arguments go to the exception's constructor, so the text becomes ParamName; a
            // non-null value passes without throwing.
            var ex = Assert.Throws<ArgumentNullException>(() => ((object)null).ThrowIfNull<ArgumentNullException>("param"));
            Assert.Equal("param", ex.ParamName);
            "x".ThrowIfNull<ArgumentNullException>("param");

            // A whitespace-only string and the number 0 count as empty; 5 does not.
            Assert.Equal("empty", Assert.Throws<ArgumentException>(() => "  ".ThrowIfNullOrEmpty<ArgumentException>("empty")).Message);
            Assert.Throws<ArgumentException>(() => 0.ThrowIfNullOrEmpty<ArgumentException>("zero"));
            5.ThrowIfNullOrEmpty<ArgumentException>("zero");
        }

        [Fact]
        public void IpToLong_WeighsTheFourOctets()
        {
            // 192 × 2^24 + 168 × 2^16 + 1 × 2^8 + 10 = 3232235786; three octets give 0.
            Assert.Equal(3232235786L, "192.168.1.10".IpToLong());
            Assert.Equal(4294967295L, "255.255.255.255".IpToLong());
            Assert.Equal(0L, "192.168.1".IpToLong());
        }

        /// <summary>
        /// The Table attribute's Name is used when set; without a name the class name is used.
        /// </summary>
        [Table(Name = "dbo.Things")] private class NamedTable { }
        [Table] private class UnnamedTable { }

        [Fact]
        public void StringExtensions_FormatAndCutText()
        {
            // Truncate counts the suffix in the length: 5 letters plus "..." make 8.
            Assert.Equal("User Maintenance", "UserMaintenance".SeparateCamelCase());
            Assert.Equal("Hello...", "Hello World".Truncate(8, "..."));
            Assert.Equal("Hi", "Hi".Truncate(8, "..."));
            Assert.Equal("Hello Big World", "hELLO bIG wORLD".CapitaliseFirstLetterInEachWord());
            // TakeLast keeps the last two segments, or the whole text when there are no more.
            Assert.Equal("c/d", "a/b/c/d".TakeLast(2, "/"));
            Assert.Equal("a/b", "a/b".TakeLast(2, "/"));
            Assert.Equal("report", "report.csv".TrimEnd(".csv"));
            // Splits on commas and returns the first trimmed part that matches, or the fallback.
            Assert.Equal("bb", "a, bb, ccc".FirstOrDefault("none", new[] { ',' }, s => s.Trim().Length == 2));
            Assert.Equal("none", "a, ccc".FirstOrDefault("none", new[] { ',' }, s => s.Trim().Length == 2));
            Assert.Equal("a,b,c", new[] { " a", "b ", "c" }.Implode(new[] { ',' }));
            Assert.Equal(7, "x".ToInt32OrDefault(7));
            Assert.Equal(12, "12".ToInt32OrDefault(7));
            // An object whose type has no Table attribute, such as a string, gives an empty name.
            Assert.Equal("dbo.Things", new NamedTable().GetTableName());
            Assert.Equal("UnnamedTable", typeof(UnnamedTable).GetTableName());
            Assert.Equal("", "text".GetTableName());
        }

        [Fact]
        public void ToEnum_MatchesNamesIgnoringCase()
        {
            // Names match without regard to case; an unknown name throws CpException and a
            // non-enum type ArgumentException.
            Assert.Equal(ScreenType.UserMaintenance, "usermaintenance".ToEnum<ScreenType>());
            Assert.Throws<CpException>(() => "nope".ToEnum<ScreenType>());
            Assert.Throws<ArgumentException>(() => "1".ToEnum<int>());
            Assert.Equal("Percentage", "Percentage".GetSurchargeTypeName());
            // Only the exact text "Percentage" is kept; any other text, even differing only in
            // case, gives "FlatRate".
            Assert.Equal("FlatRate", "percentage".GetSurchargeTypeName());
            Assert.Equal("Integrated", "Integrated".GetEFTPPOSTypeName());
            Assert.Equal("None", "other".GetEFTPPOSTypeName());
        }
    }
}
