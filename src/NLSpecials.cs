using System;
using System.Data;
using System.Collections;
using System.Xml;
using System.Net;

namespace ZalviTo
{
    /// <summary>
    /// another tools, converts, regexs, files, more ....
    /// </summary>
    public class NLSpecials : ZalvitoExceptions
    {
        /// <summary>
        /// nastaveni pro DOWNLOAD METHODS ---> "User-Agent"
        /// </summary>        
        public static string DownUserAgent
        {
            get { return NLWebDownload.DownUserAgent; }
            set { NLWebDownload.DownUserAgent = value; }
        }
        /// <summary>
        ///  nastaveni pro DOWNLOAD METHODS ---> "Referer"; default je prazdny retezec
        /// </summary>
        public static string DownReferer
        {
            get { return NLWebDownload.DownReferer; }
            set { NLWebDownload.DownReferer = value; }
        }
        /// <summary>
        /// nastaveni pro DOWNLOAD METHODS ---> cas do urceni TIMEOUT v milisekundach. Default je 0
        /// </summary>
        public static int DownloadTimeoutMs
        {
            get { return NLWebDownload.DownloadTimeoutMs; }
            set { NLWebDownload.DownloadTimeoutMs = value; }
        }
        /// <summary>
        /// nastaveni pro DOWNLOAD METHODS ---> default je false
        /// </summary>
        public static bool DownloadKeepAlive
        {
            get { return NLWebDownload.DownloadKeepAlive; }
            set { NLWebDownload.DownloadKeepAlive = value; }
        }
        /// <summary>
        /// stahnout data z internetu (bez prihlaseni)
        /// </summary>
        /// <param name="url">url adresa</param>
        public static string DownloadWebPage(string url)
        {
            return NLWebDownload.DownloadWebPage(url, string.Empty, string.Empty, null);
        }
        /// <summary>
        /// stahnout data z internetu pomoci HttpWebRequest
        /// </summary>
        /// <param name="url">url adresa</param>
        /// <param name="login">login nebo null</param>
        /// <param name="pass">password nebo null</param>
        public static string DownloadWebPage(string url, string login, string pass)
        {
            return NLWebDownload.DownloadWebPage(url, login, pass, null);
        }
        

        /// <summary>
        /// stahne XML soubor a vrati ho jako XmlDocument (pokud je soucast XML retezec 'xsl'-stylesheet, odstrani se)
        /// </summary>
        /// <param name="url">url adresa</param>
        public static XmlDocument DownloadXmlScript(string url)
        {
            return NLWebDownload.DownloadXmlScript(url, string.Empty, string.Empty, null);
        }
        /// <summary>
        /// stahne XML soubor a vrati ho jako XmlDocument (pokud je soucast XML retezec 'xsl'-stylesheet, odstrani se)
        /// </summary>
        /// <param name="url">url adresa</param>
        /// <param name="login">login nebo null</param>
        /// <param name="pass">password nebo null</param>
        public static XmlDocument DownloadXmlScript(string url, string login, string pass)
        {
            return NLWebDownload.DownloadXmlScript(url, login, pass, null);
        }
        /// <summary>
        /// add row from ArrayList to Table (simple, not typed)
        /// </summary>
        public static bool AddToTable(DataTable dtab, ArrayList oneRow)
        {
            if (dtab == null || oneRow == null) return false;

            // ArrayList items become the new row's values in column order. A count or type that
            // does not fit the table is caught, saved through EXC_Save, and reported by returning
            // false.
            object[] oonRow = (object[])oneRow.ToArray(typeof(object));
            EXC_Clear();
            try
            {
                dtab.Rows.Add(oonRow);
            }
            catch (Exception exc)
            {
                EXC_Save(exc);
                return false;
            }

            return true;
        }

        /// <summary>
        /// anything clone
        /// </summary>     
        public static DataView CloneDataView(DataView dv)
        {
            // Clone copies only the schema. Rows are then copied in the view's current filter and
            // sort order, so rows the view hides are left out of the new table.
            DataTable newDT = dv.Table.Clone();  // copy table with structure
            int columns = dv.Table.Columns.Count;

            // iterate through each row and add to newDT
            foreach (DataRowView dataRowView in dv)
            {
                object[] arr = new object[columns];
                // Values are copied by column index, which relies on the view exposing the columns
                // in the same order as its table.
                for (int i = 0; i < columns; i++) arr[i] = dataRowView[i];
                newDT.Rows.Add(arr);
            }
            return new DataView(newDT);
        }
        /// <summary>
        /// Clone column
        /// </summary>        
        public static DataColumn CloneColumn(DataColumn col)
        {
            // Constraints, expressions and extended properties of the column are not copied; only
            // the properties listed here are.
            return new DataColumn(col.ColumnName, col.DataType)
            {
                AllowDBNull = col.AllowDBNull,
                AutoIncrement = col.AutoIncrement,
                AutoIncrementSeed = col.AutoIncrementSeed,
                AutoIncrementStep = col.AutoIncrementStep,
                Caption = col.Caption,
                ColumnMapping = col.ColumnMapping,
                DefaultValue = col.DefaultValue,
                MaxLength = col.MaxLength,
                Prefix = col.Prefix,
                ReadOnly = col.ReadOnly,
                Unique = col.Unique
            };
        }



    }
}
