/*
 * Builds a filter that matches UploadList rows by their FilePath.
 */
namespace ValsaVex.Data
{
  using System;
  using System.Linq.Expressions;
  public class UploadListPredicate
  {
    public static Expression<Func<UploadList,bool>> PathIs(string value)
    {
      return d => d.FilePath == value;
    }
  }
}
