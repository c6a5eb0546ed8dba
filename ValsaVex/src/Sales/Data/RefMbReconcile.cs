/*
 * Maps rows of the RefMBReconcile table to objects through LINQ to SQL attribute mapping, exposing
 * an integer Code and a floating-point Denomination column, each stored in a private field.
 */
namespace ValsaVex.Sales.Data
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    [Table(Name="RefMBReconcile")]
    public class RefMbReconcile
    {
        [Column]
        public int Code
        {
            get { return code; }
            set
            {
                code = value;
            }
        }

        [Column]
        public double Denomination
        {
            get { return denomination; }
            set
            {
                denomination = value;
            }
        }

        private int code;
        private double denomination;
    }
}
