/*
 * Puts one marker block into a mail's HTML body, where share links are later added, and finds it
 * again. The marker is a div whose id joins a fixed prefix to a hex id. Insertion happens only
 * when the finder sees no marker yet, and the finder rebuilds a ShareMark from the id it reads
 * back.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace MelbeNex.Models
{
    /// <summary>
    /// 邮件正文中放置分享链接的标记，每封邮件只有一个
    /// </summary>
    public class ShareMark
    {
        private const string MarkPrefix = "MelbeNexShareMark_";
        private const string MarkTitle = "云附件：";

        public ShareMark()
        {
            // Format "N" gives 32 hex digits without hyphens, which the finder's hex-only pattern
            // reads back whole.
            Id = Guid.NewGuid().ToString("N");
        }

        public string Id { get; set; }

        /// <summary>
        /// 标记在正文中的id属性值
        /// </summary>
        public string MarkName
        {
            get { return MarkPrefix + Id; }
        }

        /// <summary>
        /// 标记的Html，链接插入到结尾的div之前
        /// </summary>
        public string Html
        {
            get { return "<div id=\"" + MarkName + "\"><p>" + MarkTitle + "</p></div>"; }
        }

        /// <summary>
        /// 正文中还没有标记时，在正文末尾插入标记
        /// </summary>
        public static void InsertMailItemShareMark(MailItem mailItem, ShareMark mark)
        {
            if (FindShareMarkByMailItem(mailItem) != null)
                return;

            string html = mailItem.HTMLBody ?? string.Empty;
            int pos = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            // Without a closing body tag the marker is appended at the very end; otherwise it goes
            // just before the last one.
            mailItem.HTMLBody = pos < 0 ? html + mark.Html : html.Insert(pos, mark.Html);
        }

        /// <summary>
        /// 查找正文中的标记，没有则返回null
        /// </summary>
        public static ShareMark FindShareMarkByMailItem(MailItem mailItem)
        {
            Match match = Regex.Match(mailItem.HTMLBody ?? string.Empty, MarkPrefix + "([0-9a-fA-F]+)");
            if (!match.Success)
                return null;

            ShareMark mark = new ShareMark();
            mark.Id = match.Groups[1].Value;
            return mark;
        }
    }
}
