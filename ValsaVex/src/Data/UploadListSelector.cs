/*
 * Supplies an expression projecting each UploadList row to its Uid.
 */
namespace ValsaVex.Data
{
  using System;
  using System.Linq.Expressions;
  public class UploadListSelector
  {
    public static Expression<Func<UploadList, int>> GetId()
    {
      return d => d.Uid;
    }
  }
}
