using System;
using System.Web;
using ZalviTo;
using ZalviTo.WebCommunication;

namespace ZalviTo.DalsanoRemoting
{
    /// <summary>
    /// Wire format is base64 of: a 3-char length prefix padded with '_', the assembly-qualified
    /// type name, then the XML of the method.
    /// </summary>
    class DalsanoRemotingCore
    {
        #region serialization/deserialization

        /// <summary>
        /// The encoded type-name length must fit in these 3 chars; PadRight only pads, and the
        /// reader always reads exactly 3.
        /// </summary>
        private const int MAX_TYPE_LEN = 3;

        internal static string setIVRemoteMethod(VRemoteMethod method)
        {
            if (method == null) return string.Empty;
            
                 String data = NLFiles.SaveXml(method, method.GetType());
                 String strType = method.GetType().AssemblyQualifiedName;
                 // The type name must precede the XML because the reader needs the type before it
                 // can deserialize.
                 data = NLCrypts.IntToAZ09(strType.Length).PadRight(MAX_TYPE_LEN, '_') + strType + data; // delka nazvu typu, nazev typu, data
                 data = NLConvs.StringTo64(data);
                 return data;
        }

        /// <summary>
        /// get Serialized object into VRemoteMethod
        /// 
        /// </summary>
        /// <param name="httpRequest"></param>
        /// <param name="orPage">if defined get data from this page, else from InputStream in request</param>
        /// <returns></returns>
        internal static VRemoteMethod getIVRemoteMethod(HttpRequest httpRequest, String orPage = null)
        {
            //pokud neni definovana pomocna stranka tak najdi v request/InputStream
            if (String.IsNullOrEmpty(orPage))
            {
                // The request body is read only when no text is passed in; the client passes the
                // response body, the server may pass pageContent.
                orPage = NLWebComm.GetPageInputStream(httpRequest);
                if (String.IsNullOrEmpty(orPage))
                {
                    return null;
                }
            }

            orPage = NLConvs.StringFrom64(orPage);
            
            // get type name len from 3 first chars (int32 .AZ.)
            int typeLen = NLCrypts.AZ09ToInt(orPage.Substring(0, MAX_TYPE_LEN).Replace("_", ""));
            Type rType = Type.GetType(
                orPage.Substring(MAX_TYPE_LEN, typeLen));
            // Only VRemoteMethod subclasses are accepted; an unknown or other type gives null
            // rather than an exception.
            if (rType == null || !typeof(VRemoteMethod).IsAssignableFrom(rType))
            {
                return null;
            }

            // Drops prefix and type name, leaving only the XML.
            orPage = orPage.Remove(0, typeLen + MAX_TYPE_LEN);
            return NLFiles.LoadXml(orPage, rType) as VRemoteMethod;
        }

        #endregion

    }
}
