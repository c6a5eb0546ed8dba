/*
 * Builds LINQ expression filters over SalesRepList rows, each a static method returning a new
 * expression for use as a query filter. Arguments are captured in the expression and read only
 * when the query is evaluated. Discontinued == true is what IsBranch tests and IsNotBranch
 * negates. The other predicates either add one side of that test or leave it out, so check each
 * one before reusing it.
 */
namespace ValsaVex.Data
{
  using System;
  using System.Linq.Expressions;
  public class SalesRepListsPredicate
  {

    public static Expression<Func<SalesRepList, bool>> AccountingGroupNameIs(string name)
    {
      // A null name skips trimming and lower-casing, so the expression compares the lowered group
      // name with null.
      if (name != null)
      {
        // Lower-casing both sides makes the match ignore case; for example ' Payroll ' becomes
        // 'payroll' and matches a stored 'PAYROLL'.
        name = name.Trim().ToLower();
      }
      return d => d.XeroGroupName.ToLower().Equals(name);
    }

    /// <summary>
    /// Same flag test as IsBranch, narrowed to one PCode.
    /// </summary>
    public static Expression<Func<SalesRepList, bool>> BranchCodeIs(string code)
    {
      return d => d.Discontinued == true && d.PCode == code;
    }
    public static Expression<Func<SalesRepList, bool>> RecordId(int recordid)
    {
      return k => k.Code == recordid;
    }

    public static Expression<Func<SalesRepList, bool>> BranchNameIs(string name)
    {
      return d => d.Discontinued == true && d.Name == name;
    }
    public static Expression<Func<SalesRepList, bool>> IsBranch()
    {
      return d => d.Discontinued == true;
    }

    /// <summary>
    /// Negation of IsBranch; IsRepAllocated builds the identical test.
    /// </summary>
    public static Expression<Func<SalesRepList, bool>> IsNotBranch()
    {
      return (l => l.Discontinued == false);
    }
    
    public static Expression<Func<SalesRepList, bool>> IsRepExistByBranchCode(string branchCode)
    {
      return p => p.Discontinued == false && p.PCode == branchCode;
    }

    //Sales Rep Predicates

    public static System.Linq.Expressions.Expression<Func<SalesRepList, bool>> IsRepAllocated()
    {
      // Identical to IsNotBranch despite the different name.
      return (y => y.Discontinued == false);
    }

    /// <summary>
    /// Matches on PCode alone, whatever Discontinued holds.
    /// </summary>
    public static Expression<Func<SalesRepList, bool>> PCodeIs(string value)
    {
      return d => d.PCode == value;
    }

    public static Expression<Func<SalesRepList, bool>> PCodeList(System.Collections.Generic.List<string> codelist)
    {
      // The list object is captured rather than copied, so items added to it before the query runs
      // are included.
      return (m => codelist.Contains(m.PCode) && m.Discontinued == true);
    }

    public static Expression<Func<SalesRepList, bool>> SalesRepOfBranchCode(string code)
    {
      // Besides Discontinued being false, the row must also have SaleScrDispSalesRepInd set.
      return d => d.Discontinued == false && d.SaleScrDispSalesRepInd == true && d.PCode.Equals(code);
    }
    public static Expression<Func<SalesRepList, bool>> SalesRepOfDealderCode(string dealdercode)
    {
      // Unlike the other rep predicates, this one requires Discontinued == true.
      return d => d.DealerCode == dealdercode && d.Discontinued == true;
    }

    public static Expression<Func<SalesRepList, bool>> XeroEmployeeIDIs(string employeeID)
    {
      return d => d.XeroEmployeeID == employeeID;
    }

    public static Expression<Func<SalesRepList, bool>> SalesrepNameExists
                                                     (string salesrepname)
    {
      return (i => i.Discontinued == false && i.Name.Equals(salesrepname));
    }

    public static Expression<Func<SalesRepList, bool>> SalesRepExistsWithPCode
                                                     (string salesrepname, string branchcode)
    {
      // Same as SalesrepNameExists plus a PCode match, so a name can be checked within one code.
      return (p => p.Discontinued == false && p.Name.Equals(salesrepname) && p.PCode == branchcode);
    }



    public static Expression<Func<SalesRepList, bool>> IsName(string salesrepname)
    {
      // Trim runs on the argument when the expression is evaluated, not when it is built, and the
      // stored Name is not trimmed.
      return (o => o.Name == salesrepname.Trim());
    }

    public static Expression<Func<SalesRepList, bool>> NotBranchRecordNumber(int branchrecordnumber)
    {
      // Keeps every row except the one whose Code equals the given number; RecordId matches that
      // same row.
      return (o => o.Code != branchrecordnumber);
    }

    //predicate for sales rep serach for xero item
    public static Expression<Func<SalesRepList, bool>> isCreatedDateGreaterUTC(System.DateTimeOffset systemactondateutc)
    {
      // The stored value is rebuilt with a zero offset, so it is read as UTC and keeps its
      // milliseconds. For example, 10:15:30.7 compares as 10:15:30.700 against the given time.
      return (o => o.ModifiedDateUTC != null &&
                    new DateTimeOffset(o.ModifiedDateUTC.Year, o.ModifiedDateUTC.Month,
                    o.ModifiedDateUTC.Day, o.ModifiedDateUTC.Hour,
                    o.ModifiedDateUTC.Minute, o.ModifiedDateUTC.Second, o.ModifiedDateUTC.Millisecond, TimeSpan.Zero)
                    >= systemactondateutc);
    }




  }
}
