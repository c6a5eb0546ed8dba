namespace ValsaVex.Storage
{
    using System;
    using System.Text;
    using System.Web;

    /// <summary>
    /// 使用web api实现的文件储存
    /// </summary>
    public class WebDriveStorage : FileStorage
    {
        /// <summary>
        /// 动词常量
        /// </summary>
        private class Verb
        {            
            /// <summary>
            /// 下载链接中的动词常量
            /// </summary>
            public const string Download = "get";

            /// <summary>
            /// Logo链接中的动词常量
            /// </summary>
            public const string Thumbnail = "logo";

            /// <summary>
            /// 预览链接中的动词常量
            /// </summary>
            public const string View = "view";
        }

        /// <summary>
        /// 当前动态令牌
        /// </summary>
        private string _currentToken;

        /// <summary>
        /// 初始化WebDriveStorage类的新实例
        /// </summary>
        /// <param name="path">档案路径</param>
        /// <param name="webDriveUrl">WebDrive的Url</param>
        /// <param name="args">参数列表，指定用户请求的文件是用来做什么用途的</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="webDriveUrl"/> 為 Null。
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="webDriveUrl"/> 為空字元。
        /// </exception>
        public WebDriveStorage(string path, string webDriveUrl, params string[] args)
            : base(path)
        {
            // Trailing slashes are removed so BuildLink can join segments with a single "/".
            this.WebDriveUrl = webDriveUrl.TrimEnd("/");
            // Args may be null. BuildLink then adds no argument segments.
            this.Args = args;
        }

        /// <summary>
        /// 获取当前动态令牌
        /// </summary>
        protected string CurrentToken
        {
            get
            {
                if (this._currentToken == null)  
                {
                    // Read once per instance from session key "UniqueUser". This needs a current
                    // request with session state, because HttpContext.Current is dereferenced
                    // directly.
                    this._currentToken = (string)HttpContext.Current.Session["UniqueUser"];
                }

                return this._currentToken;
            }
        }

        /// <summary>
        /// 获取下载链接
        /// </summary>
        public override string DownloadLink
        {
            get
            {
                // Each link is built once and cached. Changing Path, Args or WebDriveUrl
                // afterwards does not alter a link that was already read.
                if (this._downloadLink == null)
                {
                    this._downloadLink = this.BuildLink(Verb.Download);
                }

                return this._downloadLink;
            }
        }

        /// <summary>
        /// 获取缩略图链接
        /// <remarks>
        /// 使用WebDrive的Logo接口获取缩略图，缩略图宽度为360，高度为210
        /// </remarks>
        /// </summary>
        public override string ThumbnailLink
        {
            get
            {
                if (this._thumbnailLink == null)
                {
                    this._thumbnailLink = this.BuildLink(Verb.Thumbnail);
                }

                return this._thumbnailLink;
            }
        }

        /// <summary>
        /// 获取预览链接
        /// </summary>
        public override string ViewLink
        {
            get
            {
                if (this._viewLink == null)
                {
                    this._viewLink = this.BuildLink(Verb.View);
                }

                return this._viewLink;
            }
        }

        /// <summary>
        /// WebDrive的Url
        /// <example>
        /// http://localhost:7595
        /// </example>
        /// </summary>
        public string WebDriveUrl
        {
            get;
            set;
        }

        /// <summary>
        /// 参数列表，指定用户请求的文件是用来做什么用途的
        /// <remarks>
        /// <para>1. 下载文件时使用时，最后一个参数应为用户下载后的文件名</para>
        /// </remarks>
        /// </summary>
        public string[] Args
        {
            get;
            set;
        }

        /// <summary>
        /// 根据动词生成文件的链接
        /// </summary> 
        /// <param name="verb">
        /// 动词有：
        /// <list type="bullet">
        /// <item>get：下载文件</item>
        /// <item>logo：获取缩略图</item>
        /// <item>view：在线浏览文件</item>  
        /// </list> 
        /// </param>
        /// <returns>链接地址</returns>
        private string BuildLink(string verb)
        {
            var sb = new StringBuilder();

            // The layout is {url}/{verb}/{token}/, then optional argument segments, then the path.
            sb.AppendFormat("{0}/{1}/{2}/", this.WebDriveUrl, verb, this.CurrentToken);
            
            // Args go into every link. Example with token "T", Args {"x"} and
            // Path "d\\f.pdf": view gives "{url}/view/T/x/d/f.pdf", download gives
            // "{url}/get/T/x/d/f.pdf".
            if (this.Args != null)
            {
                // The bound is computed once. Null Args give zero iterations.
                for (int i = this.Args == null ? 0 : this.Args.Length, j = 0; j < i; j++)
                {
                    var arg = this.Args[j];
                    sb.AppendFormat("{0}/", arg);
                }
            }

            sb.Append(this.Path.Replace("\\", "/"));

            // An empty Path would otherwise leave a trailing slash after the last segment.
            return sb.ToString().TrimEnd("/");
        }        
    }
}
