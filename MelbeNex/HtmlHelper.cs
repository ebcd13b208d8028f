/*
 * Adds one share link to an HTML mail body as a paragraph, with an optional index, a display name
 * and an optional size. The paragraph is inserted just before the first </div> after the div whose
 * opening tag matches the mark. Without that, it goes before </body>, and otherwise it is appended
 * to the end.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using MelbeNex.Models;

namespace MelbeNex
{
    public static class HtmlHelper
    {
        /// <summary>
        /// 在正文的分享标记中加入一条分享链接
        /// </summary>
        /// <param name="html">邮件正文</param>
        /// <param name="mark">分享标记，null或正文中找不到时链接加在正文末尾</param>
        /// <param name="link">分享链接</param>
        /// <param name="name">显示的文件名，为空时显示链接本身</param>
        /// <param name="isShowIndex">是否在行首显示序号</param>
        /// <param name="index">序号</param>
        /// <param name="size">文件大小，为null时不显示</param>
        /// <returns>加入链接后的正文</returns>
        public static string AddShareLink(string html, ShareMark mark, string link, string name, bool isShowIndex, int index, string size)
        {
            html = html ?? string.Empty;
            // Quotes in the link become %22 so they cannot end the href attribute, and the name is
            // HTML-encoded. Example: index 3, name "a.txt", size "2 MB" gives <p>3. <a
            // href="...">a.txt</a> (2 MB)</p>.
            string line = "<p>" + (isShowIndex ? index + ". " : string.Empty)
                + "<a href=\"" + link.Replace("\"", "%22") + "\">" + HttpUtility.HtmlEncode(string.IsNullOrEmpty(name) ? link : name) + "</a>"
                + (string.IsNullOrEmpty(size) ? string.Empty : " (" + size + ")") + "</p>";

            int pos = -1;
            if (mark != null)
            {
                // MarkName is used as a regex pattern, matched case-insensitively anywhere inside
                // a div opening tag.
                Match match = Regex.Match(html, "<div[^>]*" + mark.MarkName + "[^>]*>", RegexOptions.IgnoreCase);
                if (match.Success)
                    pos = html.IndexOf("</div>", match.Index + match.Length, StringComparison.OrdinalIgnoreCase);
            }
            // Reached when there is no mark, no matching div, or no </div> after it.
            if (pos < 0)
                pos = html.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);

            // Insert places the line before the found closing tag.
            return pos < 0 ? html + line : html.Insert(pos, line);
        }
    }
}
