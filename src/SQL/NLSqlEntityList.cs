using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml.Serialization;
using ZalviTo;

namespace ZalviTo.SQL
{
    /// <summary>
    /// List of SQL entity objects
    /// </summary>
    [Serializable]
    public class NLSqlEntityList<T> : List<NLSqlEntityObject>
    {
        /// <summary>
        /// Load the list from SQL
        /// </summary>
        /// <param name="where">Where clause</param>
        /// <param name="top">show only top N rows</param>
        /// <param name="ignoreColumns">Ignore SQL columns/properties</param>
        /// <param name="allowColumns">Allow only columns</param>
        public void Load(String where, int top = 0, String ignoreColumns = null, String allowColumns = null)
        {
            Type t = typeof(T);
            // A helper object built for T supplies the engine and the ignore/allow column lists;
            // it is never added to the list itself.
            NLSqlEntityObject newObj = new NLSqlEntityObject(t);
            // base code of method ENTITY_LoadListBegin
            newObj.ENTITY_IgnoreColumns(ignoreColumns);
            newObj.ENTITY_AllowColumns(allowColumns);
            SqlDataReader dr = newObj.ENTITY_LoadListBegin(where, top);
            // A null reader leaves the list as it was; existing items are never cleared before
            // loading.
            if (dr == null) return;
            
            Object[] o = null;
            while (dr.Read())
            {
                // T must derive from NLSqlEntityObject and have a public parameterless
                // constructor, or CreateInstance or this cast fails.
                NLSqlEntityObject s = (NLSqlEntityObject)Activator.CreateInstance(t);
                newObj.ENTITY_GetSqlEntityEngine.LoadReader(dr, s, newObj.ENTITY_GetIgnoredColumns, newObj.ENTITY_GetAllowedColumns, out o);
                // Storing the row values marks the item as loaded, so ENTITY_UpdateMe updates it
                // instead of auto-inserting it.
                s.ENTITY_SetLoadedData(o);
                this.Add(s);
            }
            // base code of method ENTITY_LoadListEnd
            newObj.ENTITY_LoadListEnd(dr);
        }
    }
}
