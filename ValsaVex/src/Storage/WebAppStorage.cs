namespace ValsaVex.Storage
{
    using System;
    using System.Web;
    using ValsaVex.Db;

    /// <summary>
    /// 网站下的文件存储
    /// </summary>
    public class WebAppStorage : FileStorage
    {
        /// <summary>
        /// 网站路径
        /// </summary>
        private string _appPath;

        /// <summary>
        /// Initializes a new instance of the WebAppStorage class.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// <paramref name="path"/> 為 Null 或空字元。
        /// </exception>
        public WebAppStorage(string path) : base(path)
        {
            // Every instance queries the database for the file id. A null or empty path therefore
            // throws ArgumentException here, not later.
            var uploadFileList = new UploadFileList();

            this.FileId = uploadFileList.GetIdByPath(path);
        }

        /// <summary>
        /// 获取网站路径
        /// </summary>
        private string AppPath
        {
            get
            {
                if (this._appPath == null)
                {
                    // With no current request, links start with an empty app path, and nothing is
                    // cached, so a later call during a request still picks up the real path.
                    if (HttpContext.Current == null)
                    {
                        return string.Empty;
                    }

                    this._appPath = HttpContext.Current.Request.ApplicationPath?.TrimEnd('/');
                }

                return this._appPath;
            }
        }

        /// <summary>
        /// 上传檔Id
        /// </summary>
        public int FileId
        {
            get;
            set;
        }

        /// <summary>
        /// 获取下载链接
        /// </summary>
        public override string DownloadLink
        {
            get
            {
                // Example: app path "/pos" and FileId 42 give "/pos/PSUploadGet.aspx?uid=42".
                return string.Format(
                    "{0}/{1}?{2}={3}", 
                    this.AppPath,
                    PageName.Download,
                    QueryStringName.Id,
                    this.FileId
                    );
            }
        }

        /// <summary>
        /// 获取缩略图链接
        /// </summary>
        public override string ThumbnailLink
        {
            get
            {
                // Backslashes become slashes so stored Windows-style paths work in a URL. Files
                // sit under a folder named after the current client connection, e.g.
                // "/pos/_Uploads/C1/a/b.png".
                var imagePath = string.Format(
                    "{0}/_Uploads/{1}/{2}", 
                    this.AppPath, 
                    DbFactory.Instance.ClientConnectionName,
                    this.Path.Replace("\\", "/")
                                );

                // Example:
                // "/pos/Thumbnail.aspx?img=/pos/_Uploads/C1/a/b.png&width=360&height=210", with
                // the size taken from ThumbnailSize.
                return string.Format(
                    "{0}/{1}?{2}={3}&{4}={5}&{6}={7}", 
                    this.AppPath,
                    PageName.Thumbnail,                                        
                    QueryStringName.ImagePath,
                    imagePath,                    
                    QueryStringName.Width,
                    ThumbnailSize.Width,
                    QueryStringName.Height,
                    ThumbnailSize.Height
                                );
            }
        }

        /// <summary>
        /// 获取预览链接
        /// <remarks>
        /// 暂时使用和下载链接一样的地址
        /// </remarks>
        /// </summary>
        public override string ViewLink
        {
            get
            {
                // Preview uses the same address as download, so both depend on FileId only.
                return DownloadLink; 
            }
        }

        /// <summary>
        /// 页面名称
        /// </summary>
        private class PageName
        {
            /// <summary>
            /// 页面名以常量 PageName.Download 替代
            /// </summary>
            public const string Download = "PSUploadGet.aspx";

            /// <summary>
            /// 页面名以常量 PageName.Thumbnail 替代
            /// </summary>
            public const string Thumbnail = "Thumbnail.aspx";
        }

        /// <summary>
        /// QueryString 名稱
        /// </summary>
        private class QueryStringName
        {
            /// <summary>
            /// QueryString 名稱常量以常量 QueryStringName.Id 替代
            /// </summary>
            public const string Id = "uid";

            /// <summary>
            /// QueryString 名稱常量以常量 QueryStringName.ImagePath 替代
            /// </summary>
            public const string ImagePath = "img";

            /// <summary>
            /// QueryString 名稱常量以常量 QueryStringName.Width 替代
            /// </summary>
            public const string Width = "width";

            /// <summary>
            /// QueryString 名稱常量以常量 QueryStringName.Height 替代
            /// </summary>
            public const string Height = "height";
        }

        /// <summary>
        /// 縮圖的尺寸
        /// </summary>
        private class ThumbnailSize
        {
            /// <summary>
            /// 縮圖的寬度
            /// </summary>
            public const int Width = 360;

            /// <summary>
            /// 縮圖的高度
            /// </summary>
            public const int Height = 210;
        }
    }
}
