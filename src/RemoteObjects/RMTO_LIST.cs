using System;
using System.IO;
using System.Web;
using System.Collections.Generic;

namespace ZalviTo.RemoteObjects
{
    [Serializable]
    public class NLRemoteObjectList : List<NLRemoteObjectItem>
    {
        public static NLRemoteObjectList CreateError(string err)
        {
            // An error list carries no items, only ErrorMessage.
            return new NLRemoteObjectList() { ErrorMessage = err };
        }

        public void CreateFrom_String(string[] strs)
        {
            foreach (string s in strs)
            {
                // Each string becomes a folder entry without file info, since is_file is false.
                NLRemoteObjectItem item = new NLRemoteObjectItem(s, false, null);
                Add(item);
            }
        }

        public String ErrorMessage = string.Empty;
    }

    [Serializable]
    public struct NLRemoteObjectItem
    {
        public string Name;
        public string NameFull;
        public DateTime DateCreated;
        public DateTime DateModified;
        public DateTime DateAccessed;
        public long FileLength;
        public FileAttributes FileAttrs;

        public byte[] FileContent;
        public FileStream FileContentStream;
        public object[] Data;

        public string ErrorMessage;

        /// <summary>
        /// IS FOLDER !
        /// </summary>
        public bool IsFolder
        {
            get { return !isFile; }
        }
        public bool IsFile
        {
            get { return isFile; }
        }
        public bool IsImage
        {
            get { return isImage; }
        }

        public void SetMeAsImage(bool testContent)
        {
            isImage = false;
            // With testContent, a null or empty FileContent leaves isImage false. Without it, the
            // item is always marked as an image.
            if (testContent)
            {
                if (FileContent == null) return;
                if (FileContent.Length == 0) return;
            }
            this.isImage = true;
        }

        bool isFile;
        bool isImage;

        public bool HaveException
        {
            get { return !string.IsNullOrEmpty(ErrorMessage); }
        }

        public NLRemoteObjectItem(string fullName, bool is_file, FileInfo fileInfo)
        {
            this.isFile = is_file;
            this.isImage = false;
            Name = string.Empty;
            NameFull = fullName;
            // An empty path leaves Name empty.
            if (fullName != string.Empty)
            {
                Name = ZalviTo.NLTexts.GetOnlyFile(fullName);
            }
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            DateAccessed = DateTime.Now;
            // Without fileInfo, all dates are the current time, the attributes are Offline and the
            // length is zero.
            FileAttrs = FileAttributes.Offline;
            FileLength = 0;
            if (fileInfo != null)
            {
                // READ FileInfo:
                // READ NOT HttpServerUtility.MapPath() !
                DateCreated = fileInfo.CreationTime;
                DateModified = fileInfo.LastWriteTime;
                DateAccessed = fileInfo.LastAccessTime;
                FileAttrs = fileInfo.Attributes;
                // Exact equality, so this matches only when Directory is the sole attribute.
                // FileLength is read otherwise.
                if (FileAttrs == FileAttributes.Directory) isFile = false;
                else FileLength = fileInfo.Length;
            }
            FileContent = null;
            Data = null;
            FileContentStream = null;
            ErrorMessage = string.Empty;
        }

        public string SetException(string code, Exception ex)
        {
            ErrorMessage = string.Format("NLRemoteObjectItem: {0}, exception: {1}", code, NLExcepts.GetExceptionString(ex));
            return ErrorMessage;
        }

        public static NLRemoteObjectItem CreateError(string err)
        {
            // The default struct leaves isFile false, so error items report IsFolder true.
            return new NLRemoteObjectItem() { ErrorMessage = err };
        }
    }

}
