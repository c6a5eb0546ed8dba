namespace ValsaVex.Storage
{
    /// <summary>
    /// 儲存的檔案
    /// </summary>
    public abstract class FileStorage
    {
        /// <summary>
        /// 下載链接
        /// </summary>
        protected string _downloadLink;

        /// <summary>
        /// 缩略图链接
        /// </summary>
        protected string _thumbnailLink;

        /// <summary>
        /// 查看链接
        /// </summary>
        protected string _viewLink;

        /// <summary>
        /// 初始化 FileStorage 类的新实例
        /// </summary>
        /// <param name="path">檔案路径</param>
        public FileStorage(string path)
        {
            // The path is stored as given. Derived classes decide how to check it and turn
            // backslashes into URL slashes.
            this.Path = path;
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string Path
        {
            get;
            set;
        }

        /// <summary>
        /// 获取下载链接
        /// </summary>
        public abstract string DownloadLink
        {
            get;
        }

        /// <summary>
        /// 获取缩略图链接
        /// <remarks>
        /// 缩略图宽度为360，高度为210
        /// </remarks>
        /// </summary>
        public abstract string ThumbnailLink
        {
            // The 360 by 210 size is applied by derived classes when they build the link, not by
            // this property.
            get;
        }

        /// <summary>
        /// 获取预览链接
        /// </summary>
        public abstract string ViewLink
        {
            get;
        }
    }
}
