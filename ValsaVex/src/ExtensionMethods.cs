/*
 * Stateless extension helpers used across the program: enum and name lookups, string parsing and
 * reshaping, date stepping by a MonthSpan, guards that throw a caller-chosen exception type, and
 * query filtering. They share no state and can be called in any order. Some build on others: the
 * generic-exception guards build their exception through CreateInstance, and ForEach, GetTableName
 * and the array Where use the two-argument ThrowIfNull. CapitaliseFirstLetterInEachWord calls
 * CapitaliseFirstLetter per word, and ScreenTypeByName passes its result through
 * SeparateCamelCase. Many helpers turn null or blank input into an empty string or a default,
 * while others dereference their input and throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using System.Globalization;
using System.Text;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using ValsaVex.Tool.GlobalEnumeration;
using ValsaVex.Tool.Helper;
using ValsaVex.PaymentMaintenance.Entity;
using System.Collections;
namespace ValsaVex
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Maps the three listed supplier types to fixed labels; any other value, such as an
        /// integer cast to SupplierType, falls out of the switch and yields an empty string.
        /// </summary>
        public static string GetSupplierTypeText(this Tool.GlobalEnumeration.SupplierType e)
        {
            switch (e)
            {
                case Tool.GlobalEnumeration.SupplierType.Trade:
                    return "Trade";
                case Tool.GlobalEnumeration.SupplierType.Shipping:
                    return "Shipping";
                case Tool.GlobalEnumeration.SupplierType.Repairer:
                    return "Repairer";
            }
            return string.Empty;
        }

        /// <summary>
        /// Enum.IsDefined with a string matches member names only and is case-sensitive, so an
        /// exact name comes back unchanged while 'flatrate', a numeric string or an unknown name
        /// yield FlatRate's name; null makes IsDefined throw ArgumentNullException.
        /// </summary>
        public static string GetSurchargeTypeName(this string surchargetypename)
        {
            if (Enum.IsDefined(typeof(SurchargeType), surchargetypename))
            {
                var surchargeType = (SurchargeType)Enum.Parse(typeof(SurchargeType), surchargetypename);
                return surchargeType.ToString();
            }
            return SurchargeType.FlatRate.ToString();
        }

        public static string GetEFTPPOSTypeName(this string eftpposname)
        {
            if (Enum.IsDefined(typeof(EFTPOSType), eftpposname))
            {
                var eftpposType = (EFTPOSType)Enum.Parse(typeof(EFTPOSType), eftpposname);
                return eftpposType.ToString();
            }
            return EFTPOSType.None.ToString();
        }
        /// <summary>
        /// Checks for null.
        /// </summary>
        /// <typeparam name="T">The type of the object.</typeparam>
        /// <param name="o">The oject.</param>
        /// <param name="paramName">Name of the param.</param>
        internal static void ThrowIfNull<T>(this T o, string paramName) where T : class
        {
            // Calls with a string second argument and no explicit type argument bind here, because
            // the other ThrowIfNull cannot infer its exception type.
            if (o == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>
        /// Fors the each.
        /// </summary>
        /// <typeparam name="T">The type of the item.</typeparam>
        /// <param name="source">The source.</param>
        /// <param name="action">The action.</param>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Both checks run before enumeration, so a null action fails even for an empty source;
            // an exception from action stops the loop with earlier items already processed.
            ThrowIfNull(source, "source");
            ThrowIfNull(action, "action");

            foreach (T item in source)
            {
                action(item);
            }
        }
        /// <summary>
        /// Finds the monthly date time.
        /// </summary>
        /// <param name="monthSpan">The month span.</param>
        /// <param name="date">The date.</param>
        /// <returns>The date moved by the month span.</returns>
        public static DateTime Add(this DateTime date, MonthSpan monthSpan)
        {
            // AddMonths clamps to the target month's length, so 31 January plus one month gives
            // the last day of February, and it keeps the time of day.
            DateTime resultDate = date.AddMonths(monthSpan.Months);
            //// If day is valid.
            if (monthSpan.Day > 0)
            {
                // A positive Day pins the result to that day of the shifted month; a Day of zero
                // or less returns the AddMonths result as is.
                int year = resultDate.Year;
                int month = resultDate.Month;
                //// Sets to given day.
                try
                {
                    // Rebuilding from year, month and day drops the time of day; a Day past the
                    // month's end, such as 31 in April, makes the constructor throw, and the catch
                    // uses day 30.
                    resultDate = new DateTime(year, month, monthSpan.Day);
                }
                catch (ArgumentOutOfRangeException)
                {
                    //// If no day on the month.
                    resultDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));
                }

                //// If new date is less than the current, add one month to the result.
                if (resultDate.Date <= date.Date)
                {
                    // Moves on one month when the pinned day is not after date's day: 20 March
                    // with Months 0 and Day 15 gives 15 March, then 15 April. The second AddMonths
                    // can clamp again, so 31 March with Day 31 ends on 30 April. The step happens
                    // once, so a negative Months can leave the result before date.
                    resultDate = resultDate.AddMonths(1);
                }
            }

            return resultDate;
        }

        /// <summary>
        /// Capitalises the first letter and lowers the rest.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string CapitaliseFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // The whole string is lowered first, so 'hELLO wORLD' becomes 'Hello world'; both case
            // changes use the current culture.
            char[] letters = text.ToLower().ToCharArray();
            letters[0] = Convert.ToString(letters[0]).ToUpper()[0];
            return new string(letters);
        }

        /// <summary>
        /// Capitalises the first letter in each word separated by spaces.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string CapitaliseFirstLetterInEachWord(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            var sb = new StringBuilder();

            // Splits on single spaces and keeps empty pieces, so 'a  b' gives 'A  B' and words
            // after tabs or newlines stay lower-case; Trim drops the space appended after the last
            // word and any from leading or trailing spaces.
            foreach (var word in text.Split(new[] { ' ' }))
            {
                sb.AppendFormat("{0} ", word.CapitaliseFirstLetter());
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Creates instance of the specific class with specific arguments passed in.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="args">The args.</param>
        /// <returns>The created instance.</returns>
        public static object CreateInstance(this Type type, params object[] args)
        {
            // Picks the public constructor that fits the runtime types of args, or the
            // parameterless one for no args; no fit throws MissingMethodException, and an
            // exception inside the constructor arrives wrapped in TargetInvocationException.
            return Activator.CreateInstance(type, args);
        }

        /// <summary>
        /// Gets the first string in the text separated by specific separator whick matches all the specific predicates.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="default">The default string that is returned if no string is found.</param>
        /// <param name="predicates">The predicates.</param>
        /// <param name="separators">The separators.</param>
        /// <returns></returns>
        public static string FirstOrDefault(this string text, string @default, char[] separators, params Func<string, bool>[] predicates)
        {
            //// If text empty, return the given default string.
            if (string.IsNullOrWhiteSpace(text))
            {
                return @default;
            }

            var splittedText = text.Split(separators).AsEnumerable();

            foreach (var predicate in predicates)
            {
                // Each predicate adds a Where, so a piece must pass all of them; with no
                // predicates the first piece is taken, and nothing runs until First.
                splittedText = splittedText.Where(predicate);
            }

            try
            {
                // Split keeps empty pieces and predicates see pieces untrimmed, only the chosen
                // one being trimmed: 'a, b' split on ',' with s => s.StartsWith("b") finds
                // nothing, since the piece is ' b'.
                return splittedText.Select(d => d.Trim()).First();
            }
            catch (Exception)
            {
                // First throws when nothing matches; the catch turns that, and any exception from
                // a predicate, into @default.
                return @default;
            }
        }
        /// <summary>
        /// Gets the name of the table from Table Attribute of the object instance. 
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <returns>The name of the table. If the attribute defines no name, returns the class name instead; without the attribute, an empty string.</returns>
        public static string GetTableName(this object instance)
        {
            ThrowIfNull(instance, "instance");

            // Accepts a Type as well as an instance, so typeof(X).GetTableName() reads X's
            // attribute instead of the runtime Type class's.
            Type type = instance is Type ? (Type)instance : instance.GetType();

            Attribute tableAttribute = Attribute.GetCustomAttribute(type, typeof(System.Data.Linq.Mapping.TableAttribute));

            //// Gets the Table Attribute name, which is db table name. 
            if (tableAttribute != null)
            {
                string name = ((System.Data.Linq.Mapping.TableAttribute)tableAttribute).Name;
                //// If no name defined in the attribute, use the class name instead.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    return name;
                }

                return type.Name;
            }

            return string.Empty;
        }


        /// <summary>
        /// Trims each item and appends every delimiter character after it, then trims delimiter
        /// characters from both ends: ['a ', 'b'] with {',', ';'} builds 'a,;b,;' and returns
        /// 'a,;b'. The final Trim also strips delimiter characters belonging to the first or last
        /// item, and a null item throws.
        /// </summary>
        public static string Implode(this string[] array, char[] delimiters)
        {
            var sb = new StringBuilder();

            foreach (var item in array)
            {
                sb.Append(item.Trim());
                sb.Append(delimiters);
            }

            return sb.ToString().Trim(delimiters);
        }


        /// <summary>
        /// Convert string format ip adress into long number
        /// </summary>
        /// <param name="ip">IP</param>
        /// <returns>long equvalent number of IP</returns>
        public static long IpToLong(this string ip)
        {
            long num = 0, sum = 0;
            int i = 0;

            string[] ipparts = ip.Split(new Char[] { '.' });
            if (ipparts.Length == 4)
            {
                for (int index = 0; index < 4; index++)
                {
                    // An empty or non-numeric part throws FormatException; parts are not
                    // range-checked, so 300 is summed as is.
                    num = Convert.ToInt64(ipparts[index]);
                    switch (index)
                    {
                        case 0:
                            i = 16777216;
                            break;
                        case 1:
                            i = 65536;
                            break;
                        case 2:
                            i = 256;
                            break;
                        case 3:
                            i = 1;
                            break;
                    }

                    sum = sum + (num * i);

                }
            }

            return sum;
        }
        /// <summary>
        /// Enumerator for null or empty
        /// </summary>
        /// <typeparam name="TEntity">IEnumerable type</typeparam>
        /// <param name="list">List</param>
        /// <returns></returns>
        public static bool IsNullOrEmpty<TEntity>(this IEnumerable<TEntity> list)
        {
            // The || keeps null from reaching Count(), which walks a non-collection sequence
            // fully, running any lazy query behind it.
            return list == null || list.Count() == 0;
        }
        /// <summary>
        /// Needs exactly three '$'-separated parts: 'A$B$C' gives CompanyId 'A' and UserId 'C', the
        /// middle part not stored; any other input returns an empty dictionary, so callers must
        /// check for the keys.
        /// </summary>
        public static Dictionary<string, string> DecipherBarcode(this string barcode)
        {
            var items = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(barcode)) return items;

            var numbers = barcode.Split(new[] { '$' });
            if (numbers.Length != 3) return items;

            items.Add("CompanyId", numbers[0]);
            items.Add("UserId", numbers[2]);

            return items;
        }
        /// <summary>
        /// Minifies a string removing all white spaces including the new lines
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static string MinifyFormatText(this string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // Each match is a '\n' plus all whitespace after it, so joining the pieces glues lines
            // together: '<a>\n    <b/>' gives '<a><b/>'. Spaces inside a line stay, and a '\r'
            // before '\n' remains unless Trim reaches it.
            var newLineExpr = "\\n[\\s\\t]*";
            var items = System.Text.RegularExpressions.Regex.Split(input, newLineExpr);
            return string.Join(string.Empty, items).Trim();
        }
        /// <summary>
        /// Convert string to decimal
        /// </summary>
        /// <param name="input">input</param>
        /// <param name="style">default style will be Number</param>
        /// <returns>decimal value</returns>
        public static decimal ParseToDecimal(
            this string input, NumberStyles style = NumberStyles.Number)
        {
            var result = new decimal();

            if (string.IsNullOrWhiteSpace(input))
                return result;

            // The UI culture decides the separators, and NumberStyles.Number allows thousands
            // separators, so under a culture with ',' for decimals '1,5' gives 1.5 while '1.5' can
            // give 15.
            var cultureInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;

            // On failure TryParse sets result to 0, so invalid text and '0' both return 0.
            decimal.TryParse(input, style, cultureInfo, out result);

            return result;
        }

        /// <returns>The number in the text or the default value.</returns>
        public static int ToInt32OrDefault(this string text, int @default = default(int))
        {
            int value;
            // Current culture and integer style: surrounding whitespace and a sign pass, while
            // '1,000', '1.5' or out-of-range values return @default.
            if (!string.IsNullOrWhiteSpace(text) && int.TryParse(text, out value))
                return value;

            return @default;
        }


        /// <summary>
        /// Separates the camel case.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public static string SeparateCamelCase(this string text, string separator = " ")
        {
            const System.Text.RegularExpressions.RegexOptions options =
                System.Text.RegularExpressions.RegexOptions.Compiled;

            // The separator goes into a replacement pattern, so a '$' inside it would be read as a
            // substitution.
            string pattern = separator + "$1";

            // Only ASCII A–Z count, each split: 'ScreenTypeName' becomes ' Screen Type Name', then
            // 'Screen Type Name' after Trim, and 'VATRate' gives 'V A T Rate'.
            string result = System.Text.RegularExpressions.Regex.Replace(
                text,
                "([A-Z])",
                pattern,
                options);

            // Trim removes only whitespace, so separator '_' turns 'AbcDef' into '_Abc_Def'.
            return result != null ? result.Trim() : string.Empty;
        }
        /// <summary>
        /// Takes the last specific amount of strings separated by specific separator.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="count">The count.</param>
        /// <param name="separator">The separator.</param>
        /// <returns></returns>
        public static string TakeLast(this string text, int count, string separator)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            // Empty pieces are dropped before counting, so 'a//b/c' split on '/' has three pieces.
            string[] result = text.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToArray();

            if (result.Length > count)
            {
                // Only with more pieces than count are the last count rejoined: 'a/b/c/d', 2, '/'
                // gives 'c/d', and count 0 gives an empty string; otherwise the text comes back
                // untouched, doubled separators included.
                int skip = result.Length - count;
                string[] text2 = (string[])result.Skip<string>(skip).ToArray<string>();
                return string.Join(separator, text2);
            }

            return text;
        }
        /// <summary>
        /// Converts the relativestring path to the absolute path.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string ToAbsolutePath(this string value)
        {
            // IsPathRooted treats '/x' and '\x' as rooted, so those are returned unmapped.
            if (Path.IsPathRooted(value))
            {
                return value;
            }

            // Server.MapPath resolves against the running ASP.NET application, so this branch
            // needs a current request; without one HttpContext.Current is null.
            return System.Web.HttpContext.Current.Server.MapPath(value);
        }
        /// <summary>
        /// Screens the type by name.
        /// </summary>
        /// <param name="screenName">Name of the screen.</param>
        /// <returns></returns>
        public static string ScreenTypeByName(this string screenName)
        {
            GlobalEnumerationSettings.ScreenType screenType;
            // TryParse here is case-sensitive and also accepts numeric or comma-separated text;
            // unparsable names give an empty string.
            if (Enum.TryParse<GlobalEnumerationSettings.ScreenType>(screenName, out screenType))
            {
                // The member name is split at capitals for display, so a member named 'AbcDef'
                // comes back as 'Abc Def'.
                return Enum.GetName(typeof(GlobalEnumerationSettings.ScreenType), screenType).SeparateCamelCase(" ");
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the description of the enum.
        /// </summary>
        /// <param name="logtablename">The logtablename.</param>
        /// <returns></returns>
        public static string LogEntryTableName(this GlobalEnumerationSettings.DeleteTableLogAction logtablename)
        {
            // Each case returns the Value of the EnumMemberAttribute on that same member through
            // EnumHelper; unlisted members and undefined values yield an empty string, so a new
            // DeleteTableLogAction member needs its own case.
            switch (logtablename)
            {
                case GlobalEnumerationSettings.DeleteTableLogAction.Customer:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.Customer).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalePay:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalePay).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.Sales:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.Sales).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalesItem:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalesItem).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.UserDetails:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.UserDetails).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalesRepresentative:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalesRepresentative).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.Branch:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.Branch).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.Supplier:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.Supplier).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.Catalogue:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.Catalogue).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductComboAllocation:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductComboAllocation).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductSubAllocation:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductSubAllocation).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductBarcodeAllocation:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductBarcodeAllocation).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductPropertyCombo:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductPropertyCombo).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.PaymentMethod:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.PaymentMethod).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductAttributeProperty:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductAttributeProperty).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductVariants:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductVariants).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductGroup:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductGroup).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.MasterCategory:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.MasterCategory).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ResourceHeader:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ResourceHeader).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ResourceItem:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ResourceItem).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalesItemCombo).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalesComboHeader).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductItem:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductItem).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductStandardItem:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductStandardItem).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroup:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroup).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroupItemAllocation:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.ProductItemGroupItemAllocation).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.SalesSubLineItem).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintConfiguration:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintConfiguration).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintCategoryConfiguration:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintCategoryConfiguration).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintSubCategoryConfiguration:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.DocketPrintSubCategoryConfiguration).Value;
                case GlobalEnumerationSettings.DeleteTableLogAction.UserGroup:
                    return EnumHelper.GetAttributeOfType<EnumMemberAttribute>(GlobalEnumerationSettings.DeleteTableLogAction.UserGroup).Value;
                default:
                    return "";
            }

        }

        /// <summary>
        /// Matches case-insensitively by lowering the text and each member name, returning the
        /// first value in Enum.GetValues order whose name matches. A non-enum T throws
        /// ArgumentException with the type name, null text throws at ToLower, and no match throws
        /// CpException quoting the lowered text.
        /// </summary>
        public static T ToEnum<T>(this string text)
        {
            var type = typeof(T);
            if (type.IsEnum == false)
            {
                throw new ArgumentException(typeof(T).FullName);
            }

            text = text.ToLower();

            foreach (object variable in Enum.GetValues(typeof(T)))
            {
                if (variable.ToString().ToLower() == text)
                    return (T)variable;
            }

            throw new CpException(String.Format("{0} is not a valid value of enum {1}", text, type.FullName));
        }

        /// <summary>
        /// Throws specific exception if the instance is null.
        /// </summary>
        /// <typeparam name="T">The type of the exception.</typeparam>
        /// <param name="instance">The instance.</param>
        /// <param name="args">The arguments of the exception constructor.</param>
        public static void ThrowIfNull<T>(this object instance, params object[] args)
            where T : Exception
        {
            // T is not inferable, so callers name it: x.ThrowIfNull<ArgumentNullException>("x")
            // throws with ParamName 'x', args going to T's constructor.
            if (instance == null)
            {
                // If no constructor of T fits args, MissingMethodException is thrown instead of T.
                throw (T)CreateInstance(typeof(T), args);
            }
        }

        /// <summary>
        /// Throws the if empty.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instance">The instance.</param>
        public static void ThrowIfEmpty<T>(this object instance, params object[] args)
            where T : System.Exception
        {
            // GetType() runs first, so a null instance throws NullReferenceException rather than
            // T.
            Type type = instance.GetType();

            // Only exact string and boxed int are tested: whitespace-only text or 0 throws T,
            // while a long 0 or an empty list passes.
            if (type == typeof(string))
            {
                if (string.IsNullOrEmpty(((string)instance).Trim()))
                {
                    throw (T)CreateInstance(typeof(T), args);
                }
            }
            else if (type == typeof(int))
            {
                if ((int)instance == 0)
                {
                    throw (T)CreateInstance(typeof(T), args);
                }
            }
        }

        /// <summary>
        /// The null check must come first because ThrowIfEmpty dereferences instance; both get the
        /// same args, so the exception does not tell null from empty.
        /// </summary>
        public static void ThrowIfNullOrEmpty<T>(this object instance, params object[] args) where T : System.Exception
        {
            instance.ThrowIfNull<T>(args);
            instance.ThrowIfEmpty<T>(args);
        }

        /// <summary>
        /// Negatives become 0; zero and positives are unchanged, so the result is never below 0.
        /// </summary>
        public static int ToPositiveInt32(this int number)
        {
            if (number >= 0)
                return number;
            return 0;
        }

        /// <summary>
        /// Null and empty are returned as they are, so null stays null; whitespace-only text
        /// becomes empty.
        /// </summary>
        public static string TrimAndLower(this string input)
        {
            if (!string.IsNullOrEmpty(input))
                input = input.Trim().ToLower();

            return input;
        }

        /// <summary>
        /// Trims in place and returns the same list, not a copy; a null element or a read-only list
        /// throws.
        /// </summary>
        public static IList<string> Trim(this IList<string> list)
        {
            var count = list.Count;
            for (int i = 0; i < count; i++)
            {
                list[i] = list[i].Trim();
            }

            return list;
        }

        /// <summary>
        /// Removes one trailing occurrence: 'a.txt.txt' with '.txt' gives 'a.txt'. A string
        /// argument binds here because String.TrimEnd takes characters.
        /// </summary>
        public static string TrimEnd(this string input, string text)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(text) || !input.EndsWith(text))
                return input;

            return input.Substring(0, input.Length - text.Length);
        }

        /// <summary>
        /// Truncates the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="length">The length.</param>
        /// <param name="endWith">The end with.</param>
        /// <returns></returns>
        public static string Truncate(this string text, int length, string endWith = "")
        {
            // Reserves room for endWith so the result is exactly length long: 'Hello world', 8,
            // '...' gives 'Hello...'. A length below endWith.Length makes Substring throw, as does
            // null text or endWith.
            return text.Length > length
                       ? string.Format("{0}{1}", text.Substring(0, length - endWith.Length), endWith)
                       : text;
        }

        /// <summary>
        /// Extension for 'Where' operation.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity.</typeparam>
        /// <param name="query">The query.</param>
        /// <param name="predicates">The predicates.</param>
        /// <returns>The filtered query.</returns>
        public static IQueryable<TEntity> Where<TEntity>(
            this IQueryable<TEntity> query, Expression<Func<TEntity, bool>>[] predicates)
        {
            // Binds to the null-check overload above; each predicate wraps the query in another
            // Where, so rows must satisfy all, and an empty array leaves the query unchanged.
            predicates.ThrowIfNull("predicates");

            foreach (var predicate in predicates)
            {
                query = query.Where(predicate);
            }

            return query;
        }
        public static IList<T> Clone<T>(this IList<T> SourceList) where T : ICloneable
        {
            // Builds a new List<T> from each item's Clone() cast back to T, so copy depth is up to
            // T; a Clone of another type throws InvalidCastException, and a null item throws.
            return SourceList.Select(item => (T)item.Clone()).ToList();
        }
    }
}
