/*
 * Exposes one integer capacity value as a public constant.
 */
using System.Data.SqlClient;

namespace ValsaVex.Db
{
    public class SqlServerCapacity
    {
        public const int Parameters = 2098;
    }
}
