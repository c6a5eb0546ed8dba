using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Linq.Expressions;

using ValsaVex;

namespace ValsaVex.Db
{
    /// <summary>
    /// Wraps one DataContext. Every write calls SubmitChanges, which also saves any other pending
    /// changes tracked by that same context.
    /// </summary>
    public class DbRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// Provides a common ground for all repository operations by 
        /// setting the <see cref="DataContext"/> property to the given <see cref="DataContext"/> object.
        /// </summary>
        public DbRepository(DataContext context)
        {
            DataContext = context;
        }

        private Table<TEntity> Table
        {
            // Fetched on each access, so replacing DataContext also changes the table used.
            get { return DataContext.GetTable<TEntity>(); }
        }

        public DataContext DataContext { get; set; }

        /// <summary>
        /// Gets an <see cref="IQueryable{T}"/> parameter with <see cref="TEntity"/> elements.
        /// </summary>
        /// <returns>a <see cref="IQueryable{T}"/> object with <see cref="TEntity"/> elements.</returns>
        public IQueryable<TEntity> AsQueryable()
        {
            return DataContext.GetTable<TEntity>().AsQueryable<TEntity>();
        }

        
        /// <summary>
        /// Gets a value indicating how many <see cref="TEntity"/> records match a 
        /// given expression.
        /// </summary>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <returns>an <see cref="int"/> type.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public int Count(params Expression<Func<TEntity, bool>>[] predicates)
        {
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            return AsQueryable().Where(predicates).Count();
        }

        /// <summary>
        /// Deletes all <see cref="TEntity"/> records, which match a given expression.
        /// </summary>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <returns>an <see cref="int"/> type specifying now many records were actually deleted.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public int DeleteAll(params Expression<Func<TEntity, bool>>[] predicates)
        {
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            // Rows are loaded first, then LINQ to SQL deletes each loaded entity on SubmitChanges.
            // The return value is the count loaded; if SubmitChanges throws, nothing is returned.
            List<TEntity> entities = AsQueryable().Where(predicates).ToList();
            Table.DeleteAllOnSubmit(entities);

            DataContext.SubmitChanges();

            return entities.Count;
        }

        /// <summary>
        /// Submits a new <see cref="TEntity"/> record to the database.
        /// </summary>
        /// <param name="data">a <see cref="TEntity"/> object containing the record's data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is <b>null</b>.</exception>
        public void Insert(TEntity data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            // Saved at once. Any database-generated member values are written back onto data after
            // submit.
            DataContext.GetTable<TEntity>().InsertOnSubmit(data);
            DataContext.SubmitChanges();
        }

        /// <summary>
        /// Selects all records of the current <see cref="Table"/>.
        /// </summary>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <returns>an <see cref="IList{TEntity}"/> object with all matching <see cref="Table"/> columns.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public IList<TEntity> SelectAll(params Expression<Func<TEntity, bool>>[] predicates)
        {
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            return AsQueryable().Where(predicates).ToList();
        }

        /// <summary>
        /// Selects all records of <see cref="TEntity"/> given a specific selector expression.
        /// </summary>
        /// <typeparam name="T">the type of the records, which <paramref name="selector"/> returns.</typeparam>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <param name="selector">a projection expression that determines which record to select.</param>
        /// <returns>an <see cref="IList{T}"/> object with all matching <see cref="TEntity"/> columns.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public IList<T> SelectAllOf<T>(Expression<Func<TEntity, T>> selector, params Expression<Func<TEntity, bool>>[] predicates)
        {
            selector.ThrowIfNull<ArgumentNullException>("selector");
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            return AsQueryable().Where(predicates).Select(selector).ToList();
        }

        /// <summary>
        /// Gets the first occurrence of a given expression in the <see cref="AsQueryable"/> <see cref="IQueryable{T}"/> object.
        /// </summary>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <returns>the first record of the result set.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public TEntity SelectFirst(params Expression<Func<TEntity, bool>>[] predicates)
        {
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            // Returns null when nothing matches. With no ordering, "first" is whatever row the
            // database returns first.
            return AsQueryable().Where(predicates).FirstOrDefault();
        }

        /// <summary>
        /// Gets the value of the first occurrence of a given expression, in the <see cref="AsQueryable"/>
        /// <see cref="IQueryable{T}"/> object.
        /// </summary>
        /// <typeparam name="T">the type of the records, which <paramref name="selector"/> returns.</typeparam>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <param name="selector">a projection expression that determines which record to select.</param>
        /// <returns>the first value of the result set.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public T SelectFirstOf<T>(Expression<Func<TEntity, T>> selector, params Expression<Func<TEntity, bool>>[] predicates)
        {
            selector.ThrowIfNull<ArgumentNullException>("selector");
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            // Returns default(T) when nothing matches, e.g. 0 for int, which can't be told apart
            // from a real 0.
            return AsQueryable().Where(predicates).Select(selector).FirstOrDefault<T>();
        }

        /// <summary>
        /// Gets the first occurrence of the one and only occurring record of a given expression
        /// in the <see cref="AsQueryable"/> <see cref="IQueryable{T}"/> object.
        /// </summary>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <returns>the first occurrence of the one and only occurring record.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public TEntity SelectSingle(params Expression<Func<TEntity, bool>>[] predicates)
        {
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            // Returns null for no match and throws InvalidOperationException for more than one.
            return AsQueryable().Where(predicates).SingleOrDefault();
        }

        /// <summary>
        /// Gets the first occurrence of the one and only occurring value of a given expression,
        /// in the <see cref="AsQueryable"/> <see cref="IQueryable{T}"/> object.
        /// </summary>
        /// <typeparam name="T">the type of the records, which <paramref name="selector"/> returns.</typeparam>
        /// <param name="predicates">a sequence of boolean <see cref="Expression"/> objects.</param>
        /// <param name="selector">a projection expression that determines which record to select.</param>
        /// <returns>the first occurrence of the one and only occurring value.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is <b>null</b>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="predicates"/> is picked up by the enumerator and is <b>null</b>.</exception>
        public T SelectSingleOf<T>(Expression<Func<TEntity, T>> selector, params Expression<Func<TEntity, bool>>[] predicates)
        {
            selector.ThrowIfNull<ArgumentNullException>("selector");
            predicates.ThrowIfNull<ArgumentNullException>("predicates");

            // Returns default(T) for no match and throws InvalidOperationException for more than
            // one.
            return AsQueryable().Where(predicates).Select(selector).SingleOrDefault<T>();
        }

        /// <summary>
        /// Stores a record to the database's <see cref="Table"/> identified by <see cref="TEntity"/>.
        /// </summary>
        /// <param name="data">a <see cref="TEntity"/> instance with the data values.</param>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> is <b>null</b>.</exception>
        public void Update(TEntity data)
        {
            data.ThrowIfNull<ArgumentNullException>("data");

            // data is not attached. Only changes to entities already tracked by this DataContext
            // are saved, so data must have been loaded through it.
            DataContext.SubmitChanges();
        }
    }
}
