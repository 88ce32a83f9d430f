using System;
using System.IO;
using System.Collections;

using ZalviTo.DalsanoSerializer;

namespace ZalviTo.VPA
{
	/// <summary>
	/// This structure contains information for one specified one file
	/// </summary>
	[Serializable]
	public struct VPAFileInfo : IObjectSaving
	{
		/// <summary>
		/// File name
		/// </summary>
		public string FileName;

		/// <summary>
		/// File folder
		/// </summary>
		public string FileFolder;

		/// <summary>
		/// File size
		/// </summary>
		public long FileSize;

		/// <summary>
		/// File .NET attributes
		/// </summary>
		public FileAttributes FileAttrib;

		/// <summary>
		/// File created
		/// </summary>
		public DateTime FileCreated;

		/// <summary>
		/// File accessed
		/// </summary>
		public DateTime FileAccessed;

		/// <summary>
		/// File modified
		/// </summary>
		public DateTime FileModified;

		/// <summary>
		/// Flag for special info.
		/// + 0x1: encrypted
		/// </summary>
		public int FileSpecInfo;

		/// <summary>
		/// Cas pridani do archivu
		/// </summary>
		public DateTime FileAdded;

		/// <summary>
		/// From array to file
		/// </summary>
		public ArrayList FileData;


		/// <summary>
		/// Empty instance.
		/// </summary>
		public static readonly VPAFileInfo Empty =
			new VPAFileInfo(string.Empty, string.Empty);


		/// <summary>
		/// Constructor, if origFile is not Null, than load information about this file.
		/// </summary>
		/// <param name="file">Path to file</param>
		public VPAFileInfo(string file, string origFile)
		{
			// FileFolder is derived from the name here and again on load; it is never serialized.
			this.FileName = file;
			this.FileFolder = NLTexts.GetOnlyPath(file);

			// A FileSize of -1 means the original file's details were not read.
			this.FileSize = -1;
			this.FileAttrib = FileAttributes.Normal;
			this.FileAdded = DateTime.Now;

			this.FileCreated = DateTime.MinValue;
			this.FileAccessed = DateTime.MinValue;
			this.FileModified = DateTime.MinValue;
			this.FileSpecInfo = 0;

			this.FileData = new ArrayList();

			// if read original info of file
			if ( ! string.IsNullOrEmpty( origFile ) )
			{
				// Read errors are recorded in NLVPAPacking.LastException and not thrown; for a
				// missing file Length throws, so FileSize stays -1 while fields set before it may
				// already hold values.
				try
				{
					FileInfo fi = new FileInfo(origFile);

					this.FileAttrib = fi.Attributes;
					this.FileAccessed = fi.LastAccessTime;
					this.FileModified = fi.LastWriteTime;
					this.FileCreated = fi.CreationTime;
					this.FileSize = fi.Length;
				}
				catch (Exception exc)
				{
					NLVPAPacking.LastException = exc.Message;
				}
			}
		} // end of VPAFileInfo() constructor

		public override string ToString()
		{
			return string.Format("{0}, SIZE={1}, CREATED=[{2}], MODIFIED=[{3}]",
				this.FileName, this.FileSize, this.FileCreated, this.FileModified);
		}

		/// <summary>
		/// Equality compares FileName only, ordinal and case-sensitive.
		/// </summary>
		public static bool operator == (VPAFileInfo o1, VPAFileInfo o2)
		{
			return o1.FileName == o2.FileName;
		}

		public static bool operator != (VPAFileInfo o1, VPAFileInfo o2)
		{
			return o1.FileName != o2.FileName;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is VPAFileInfo))
				return false;

			return ((VPAFileInfo)obj).FileName == this.FileName;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}


		// ----------------------------- IObjectSaving -----------------------

		/// <summary>
		/// Vraceni objektu jako pole bytu
		/// </summary>
		/// <param name="os">VIOSSaver objekt pro pripadne dalsi natestovani a vylad. info</param>
		/// <returns>Objekt serializovany</returns>
		public byte[] WriteObjectBytes(VIOSSaver os = null)
		{
			// toto je nutne takto...
			os = new VIOSSaver();

			// The write order must match ReadObjectBytes field for field; a passed saver is
			// ignored and a new one is used.
			os.Save(this.FileName);
			os.Save(this.FileSize);
			// Attributes are stored as an int and cast back on load.
			os.Save((int)this.FileAttrib);
			os.Save(this.FileCreated);
			os.Save(this.FileAccessed);
			os.Save(this.FileModified);

			os.Save(this.FileSpecInfo);
			os.Save(this.FileAdded);

			os.Save(this.FileData);

			return os.Finish();
		}

		/// <summary>
		/// Tato metoda vrati cely objekt jako jeden serializator ulozeny na souboru...
		/// </summary>
		/// <param name="ol">Loader</param>
		/// <returns>Vysledek v podobe objektu</returns>
		public object ReadObjectBytes(VIOSLoader ol)
		{
			// toto je nutne takto...
			this.FileName = ol.Load_STRING();
			this.FileFolder = NLTexts.GetOnlyPath(this.FileName);
			this.FileSize = ol.Load_LONG();
			this.FileAttrib = (System.IO.FileAttributes)ol.Load_INT();
			this.FileCreated = ol.Load_DATETIME();
			this.FileAccessed = ol.Load_DATETIME();
			this.FileModified = ol.Load_DATETIME();

			this.FileSpecInfo = ol.Load_INT();
			this.FileAdded = ol.Load_DATETIME();

			this.FileData = ol.Load_ARRAYLIST();

			// Being a struct, this returns a boxed copy of the loaded values.
			return this;
		}
	} // end of VPAFileInfo struct
}
