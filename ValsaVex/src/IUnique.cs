using System.ComponentModel.DataAnnotations;

using ValsaVex.Db;

namespace ValsaVex
{
    /// <summary>
    /// A unique entity interface that identifies the entitity by its Id.
    /// </summary>
    /// <typeparam name="T">The type of the Id.</typeparam>
    public interface IUnique<T>
    {
        /// <summary>
        /// Implementers must expose a writable Id, not just a getter.
        /// </summary>
        T Id { get; set; }
    }
}
