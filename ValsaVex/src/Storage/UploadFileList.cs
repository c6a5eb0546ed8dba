/*
 * Looks up the ID of an uploaded file by its stored path in the client database. The data context
 * is created lazily from DbFactory on first use, and the UploadList repository is built on top of
 * it once. GetIdByPath runs its query inside a no-lock transaction.
 */
namespace ValsaVex.Storage
{
    using System;
    using System.Data.Linq;
    using ValsaVex.Data;
    using ValsaVex.Db;        

    /// <summary>
    /// 上传的檔案清单
    /// </summary>
    public class UploadFileList
    {
        /// <summary>
        /// 數據上下文
        /// </summary>
        private DataContext _context;

        /// <summary>
        /// 应用程序数据上下文
        /// </summary>
        private DbRepository<UploadList> _uploadListRepository;

        /// <summary>
        /// 获取应用程序数据上下文
        /// </summary>
        public DataContext Context
        {
            get
            {
                if (this._context == null)  
                {
                    this._context = DbFactory.Instance.CreateClientDataContext();
                }

                return this._context;
            }

            // Setting the context affects the repository only if done before UploadListRepository
            // is first read, since the cached repository keeps the context it was built with.
            set
            {
                this._context = value;
            }
        }        

        /// <summary>
        /// 获取 UploadList 存储库
        /// </summary>
        protected DbRepository<UploadList> UploadListRepository
        {
            get
            {
                if (this._uploadListRepository == null)
                {
                    this._uploadListRepository = new DbRepository<UploadList>(this.Context);
                }

                return this._uploadListRepository;
            }
        }

        /// <summary>
        /// 获取指定路径的文件Id
        /// </summary> 
        /// <param name="path">上传檔路径</param>
        /// <returns>上传檔Id</returns>
        public int GetIdByPath(string path)
        {
            path.ThrowIfNullOrEmpty<ArgumentException>("path is null or empty");

            // The transaction scope is disposed as soon as the single ID has been read.
            using (DataManager.CreateNoLockTransaction())
            {
                return this.UploadListRepository.SelectSingleOf<int>(
                    UploadListSelector.GetId(),
                    UploadListPredicate.PathIs(path));
            }
        }
    }
}
