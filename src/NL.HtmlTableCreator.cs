using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace ZalviTo
{
    /// <summary>
    /// Nastroj na generovani html tabulek (bez CSS)...
    /// </summary>
    public class NLHtmlTableCreator
    {
        /// <summary>
        /// Automaticky nacteny retezec do tohoto objektu...
        /// </summary>
        StringBuilder strb;

        /// <summary>
        /// Objektu pro automaticky rezim...
        /// </summary>
        HttpRequest httpRequest;

        /// <summary>
        /// Pokud je true je otevren objekt...
        /// </summary>
        bool open_table, open_row, open_col;

        public NLHtmlTableCreator( HttpRequest httpRequest = null )
        {
            Clear();

            this.httpRequest = httpRequest;
            // With no request given, the current HTTP context's request is used, so this needs a
            // running request; here the request only serves "?" links in AddAhref.
            if( httpRequest == null )
                this.httpRequest = HttpContext.Current.Request;
        }

        /// <summary>
        /// Smaze vnitřní vyrovnávací paměť i stavové proměnné pro uzavírací tagy
        /// </summary>
        public void Clear()
        {
            strb = new StringBuilder();
            this.open_table = this.open_row = this.open_col = false;
        }

        /// <summary>
        /// Uzavre otevrene tagy...
        /// </summary>
        private void closeTags(bool row = true, bool table = true)
        {
            // Tags close in nesting order, cell, row, table; the flags are reset so a second call
            // appends nothing.
            if (this.open_col)
            {
                strb.Append("</td>");
                this.open_col = false;
            }

            if (row && this.open_row)
            {
                strb.Append("</tr>");
                this.open_row = false;
            }

            if (table && open_table)
            {
                strb.Append("</table>");
                this.open_table = false;
            }
        }

        public bool AddTable( int setWidthPerc = 0, int setWidthPix = 0, string setClass = null,
            string setStyle = null, int setPadding = 0, int setSpacing = 0, int setBorder = 0 )
        {
            // A new table first closes everything still open, so tables are never nested and the
            // previous one ends here.
            closeTags();

            strb.AppendFormat("<table");

            // A percent width wins over a pixel width; both zero leave the width out.
            if (setWidthPerc > 0)
                strb.AppendFormat(" width='{0}%'", setWidthPerc);

            else if (setWidthPix > 0)
                strb.AppendFormat(" width='{0}px'", setWidthPix);

            if (!string.IsNullOrEmpty(setClass))
                strb.AppendFormat(" class='{0}'", setClass);

            if (!string.IsNullOrEmpty(setStyle))
                strb.AppendFormat(" style='{0}'", setStyle);

            // Zero is written too, since the defaults are 0; only a negative value omits padding,
            // spacing or border.
            if (setPadding >= 0)
                strb.AppendFormat(" padding='{0}'", setPadding);

            if (setSpacing >= 0)
                strb.AppendFormat(" spacing='{0}'", setSpacing);

            if ( setBorder >= 0)
                strb.AppendFormat(" border='{0}'", setBorder);

            strb.Append(">");

            open_table = true;
            return true;
        }

        public bool AddRow(int setHeight = 0 )
        {
            // Starting a row closes an open cell and row but leaves the table open.
            closeTags(true, false);

            strb.Append("<tr");

            if (setHeight > 0)
                strb.AppendFormat(" height='{0}px'", setHeight);

            strb.Append(">");

            open_row = true;
            return true;
        }

        public bool AddCol(int setCols = 0, int setWidthPerc = 0, int setWidthPix = 0, string setClass = null,
            string setStyle = null)
        {
            // Only the open cell is closed; the row stays open.
            closeTags(false, false);

            strb.Append("<td");

            if (setWidthPerc > 0)
                strb.AppendFormat(" width='{0}%'", setWidthPerc);

            else if (setWidthPix > 0)
                strb.AppendFormat(" width='{0}px'", setWidthPix);

            if (!string.IsNullOrEmpty(setClass))
                strb.AppendFormat(" class='{0}'", setClass);

            if (!string.IsNullOrEmpty(setStyle))
                strb.AppendFormat(" style='{0}'", setStyle);

            strb.Append(">");

            open_col = true;
            return true;
        }

        public bool AddColContent(string content, params object[] pars)
        {
            // Content outside a row or cell opens them implicitly, so callers may skip AddRow and
            // AddCol.
            if (open_table && !open_row)
                AddRow();

            if (open_row && !open_col)
            {
                strb.Append("<td>");
                open_col = true;
            }

            // content is a composite format string, so literal braces must be doubled even when no
            // pars are given.
            strb.AppendFormat(content, pars);
            return true;
        }

        /// <summary>
        /// Obsah mohy obsahovat provazujici znak: [?]...
        /// </summary>
        public bool AddAhref(string url, string text, string setClass = null, string setTarget = null,
            bool setTargetBlank = false)
        {
            if (string.IsNullOrEmpty(url))
                return false;

            // A leading "?" is dropped and the rest is combined with the current absolute URL
            // through NLTexts.UrlComposeMulti.
            if (url.StartsWith("?"))
            {
                url = url.Remove(0, 1);
                url = NLTexts.UrlComposeMulti(httpRequest.Url.AbsoluteUri, url);
            }
                
            // Only the href is attribute-encoded; class, target and link text are written as
            // given.
            strb.AppendFormat("<a href='{0}'", HttpUtility.HtmlAttributeEncode(url));

            if (!string.IsNullOrEmpty(setClass))
                strb.AppendFormat(" class='{0}'", setClass);

            if (setTargetBlank)
                strb.AppendFormat(" target='_blank'");

            else if (!string.IsNullOrEmpty(setTarget))
            {
                // setTargetBlank takes precedence; any other target gets a leading underscore, so
                // "self" becomes "_self".
                if (!setTarget.StartsWith("_"))
                    setTarget = string.Format("_{0}", setTarget);

                strb.AppendFormat(" target='{0}'", setTarget);
            }
            
            strb.AppendFormat( ">{0}</a>", text );
            return true;
        }

        public bool AddHtml(string content, params object[] pars)
        {
            strb.AppendFormat(content, pars);
            return true;
        }

        public string GetHtml()
        {
            // All open tags are closed here, so anything added afterwards lands after the closed
            // table.
            closeTags();
            return strb.ToString();
        }

        public override string ToString()
        {
            return GetHtml();
        }
    }
}
