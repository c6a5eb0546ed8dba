/*
 * Sends mail over SMTP from an object that is itself the MailMessage. The constructor fixes the
 * sender and SMTP host, and each Send or SendeMail call replaces the recipients on that same
 * object before sending it. SendeMail holds a one-slot semaphore for the whole send, so
 * overlapping async calls on one instance go out one after another; the synchronous Send does not
 * take that lock.
 */
using ValsaVex.Tool.GlobalAppSettings;

namespace ValsaVex.Net
{
    using System;
    using System.Net.Mail;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// 郵件
    /// </summary>
    public class Email : MailMessage
    {
        /// <summary>
        /// SMTP客户端
        /// </summary>
        private SmtpClient smtpClient;

        /// <summary>
        /// 异步发送的互斥锁
        /// </summary>
        private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 初始化<see cref="Email"/>类的新实例
        /// </summary>
        /// <param name="host">SMTP服务器IP或主机名称</param>
        /// <param name="sender">E-mail发送者地址</param>
        /// <param name="senderName">发送者名称</param>
        /// <exception cref="System.ArgumentException">
        /// host为空或空白字符，
        /// sender为空或空白字符
        /// </exception>
        /// <exception cref="System.FormatException">
        /// sender格式错误
        /// </exception>
        public Email(string host, string sender, string senderName = null)
        {
            host.ThrowIfNullOrEmpty<ArgumentException>("host is null or empty");
            sender.ThrowIfNullOrEmpty<ArgumentException>("sender is null or empty");

            // MailAddress throws FormatException when sender is not a valid address; senderName
            // becomes the display name only when it is non-empty.
            this.From = string.IsNullOrEmpty(senderName)
                ? new MailAddress(sender)
                : new MailAddress(sender, senderName);

            this.smtpClient = new SmtpClient(host);
        }

        /// <summary>
        /// Read from GlobalAppSettings on each access; the host-only constructor uses it as the
        /// From address.
        /// </summary>
        private string GlobalSender
        {
            get
            {
                return GlobalAppSettings.GlobalSenderEmailAddress;
            }
        }

        /// <summary>
        /// 初始化<see cref="Email"/>类的新实例
        /// </summary>
        /// <param name="host">SMTP服务器IP或主机名称</param>
        public Email(string host)
        {
            this.From = new MailAddress(GlobalSender);
            this.smtpClient = new SmtpClient(host);
        }

        /// <summary>
        /// 发送新的邮件
        /// </summary>
        /// <param name="addresses">
        /// 收件人列表，其中电子邮件地址用逗号(,)等字符分割
        /// </param>
        /// <param name="ccAddresses">
        /// 可选参数，
        /// 抄送给其它收件人列表，其中电子邮件地址用逗号(,)等字符分割
        /// </param>
        /// <exception cref="System.ArgumentException"><paramref name="addresses"/>为 null、空字符或只含空白字符</exception> 
        public void Send(string addresses, string ccAddresses = null)
        {
            addresses.ThrowIfNullOrEmpty<ArgumentException>("addresses is null or empty");

            this.To.Clear();
            this.To.Add(addresses);

            // CC is cleared only when new CC addresses are given, so a blank ccAddresses sends
            // again to whatever CC list the previous call on this instance left.
            if (!string.IsNullOrWhiteSpace(ccAddresses))
            {
                this.CC.Clear();
                this.CC.Add(ccAddresses);
            }

            this.smtpClient.Send(this);
        }

        /// <summary>
        /// 异步发送新邮件
        /// </summary>
        /// <param name="addresses">
        /// 收件人列表，其中电子邮件地址用逗号(,)等字符分割
        /// </param>
        /// <param name="ccaddresses">
        /// 可选参数，
        /// 抄送给其它收件人列表，其中电子邮件地址用逗号(,)等字符分割
        /// </param>        
        /// <exception cref="System.ArgumentException"><paramref name="addresses"/>为 null、空字符或只含空白字符</exception> 
        public async Task SendeMail(string addresses, string ccaddresses = null)
        {
            // Waiting here serializes async sends: the recipients are changed on the shared
            // message, so a second call must not rewrite To while the first is still sending it.
            await this.sendLock.WaitAsync();
            try
            {
                this.To.Clear();
                this.To.Add(addresses);

                if (!string.IsNullOrWhiteSpace(ccaddresses))
                {
                    this.CC.Clear();
                    this.CC.Add(ccaddresses);
                }

                await this.smtpClient.SendMailAsync(this);
            }
            finally
            {
                // Released in finally so that a failed send, such as an SmtpException or an
                // invalid address, does not leave later calls waiting forever.
                this.sendLock.Release();
            }
        }
    }
}
