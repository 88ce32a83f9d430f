/*
 * Converts an object's fields into an XML document and fills an object back from such XML, using
 * the DalsanoSerializer engine to scan types into VIOS_Object and VIOS_Field descriptions.
 * Serialize creates a root element named after the scanned class and pushes it onto the xml_deep
 * stack. serializeObject then walks the fields: saveData turns supported values into element text,
 * while nested objects, arrays and generic lists become child elements that are pushed, filled
 * recursively and popped. Deserialize accepts plain XML, or Base64 of bytes run through
 * NLZip.Packing. deserializeObject matches child elements to fields by name, parses text with
 * loadData and builds nested instances with createInstanceAndGetValue. Errors and warnings are
 * collected for GetSerializedLog, and closeLog ends each run by closing the detail log and
 * dropping the engine event subscription.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;
using System.Collections;

using ZalviTo.DalsanoSerializer;

namespace ZalviTo.DalsanoSerializer
{
	/// <summary>
	/// Per-run state lives in instance fields (the xml_deep stack, xmlResult, the error lists), so
	/// results are read back through GetXml, GetXmlZipped or the Save methods after Serialize has
	/// finished.
	/// </summary>
	public class DalsanoXmlSerializer
	{
		/// <summary>
		/// A saver returns an XML fragment that becomes the InnerXml of the field's element, so it
		/// must be well-formed markup. The matching loader later receives that same InnerXml.
		/// </summary>
		public delegate string OwnXmlSaver(object obj);
		public delegate object OwnXmlLoader(string data);

		/// <summary>
		/// One registration from AddObjectResolver, pairing a type with the saver and loader used
		/// for fields declared with exactly that type.
		/// </summary>
		internal class OwnXmltem
		{
			internal Type ObjType;
			internal OwnXmlSaver xmlSaver;
			internal OwnXmlLoader xmlLoader;

			public override string ToString()
			{
				return string.Format("[{0}] saver=[{1}] loader=[{2}]", ObjType.FullName, xmlSaver, xmlLoader);
			}
		}

		internal class OwnXmlList : List<OwnXmltem>
		{
			/// <summary>
			/// Types are compared with ==, so only a field whose declared type is exactly the
			/// registered type matches; a derived type is not found. Returns null when nothing
			/// matches.
			/// </summary>
			internal OwnXmltem FindOwn(Type findType)
			{
				return Find(s => s.ObjType == findType);
			}
		}

		public const int MY_XML_VERSION = 1;

		internal string XmlVersionTextSign
		{
			// Written into the root element's "about" attribute when SET_AddXmlInformation is set;
			// nothing in the loading path reads it.
			get { return string.Format("VXS-20160106-{0}", DalsanoXmlSerializer.MY_XML_VERSION); }
		}

		/// <summary>
		/// Raised once for each non-null field during serialization, and once for each field of an
		/// element with children during deserialization. The sender is the field name when
		/// SET_EventSendDetail is set; otherwise it is null.
		/// </summary>
		public event EventHandler OnItemWorked;

		/// <summary>
		/// Set by Deserialize to the object that was filled, which is the one it created when no
		/// object was passed in. It is cleared to null at the start of each Deserialize call.
		/// </summary>
		public object ResultObject = null;
		/// <summary>
		/// Reset to 0 by Serialize and Deserialize, and incremented at each point where
		/// OnItemWorked would be raised.
		/// </summary>
		public int ItemsWorkeds = 0; // count of work items
		public bool SET_EventSendDetail = false;
		public string SET_LogFolder = "";
		public string SET_LogFileName = "";
		/// <summary>
		/// Detail-log values longer than this many characters are cut by getLogValue.
		/// </summary>
		public int SET_LogDetailStringLength = 32;
		public bool SET_LogDetail = false;
		/// <summary>
		/// When true, addException throws at the first error, after writing it to the detail log
		/// and closing the log.
		/// </summary>
		public bool SET_ThrowExceptionsImmediately = false;
		/// <summary>
		/// When true, Serialize throws once the whole walk and the log files are done, with every
		/// collected error in the message. Deserialize does not read this setting.
		/// </summary>
		public bool SET_ThrowExceptionsAfter = true;
		public bool SET_AddXmlInformation = true;
		/// <summary>
		/// Written as the root's "info" attribute when not null or empty.
		/// </summary>
		public string SET_AddMyInformation = "";

		// constants
		private const string XML_ATTR_Data = "data";
		/// <summary>
		/// Holds the field's VarType on each field element.
		/// </summary>
		private const string XML_ATTR_Type = "type";
		/// <summary>
		/// Holds the element count of a serialized array; deserializeObject uses it to size the new
		/// array.
		/// </summary>
		private const string XML_ATTR_Array = "array";
		/// <summary>
		/// Value of the "data" attribute that marks a null field or null list item; checkNullObject
		/// tests for it.
		/// </summary>
		private const string XML_DATA_IsNull = "null";
		/// <summary>
		/// Tag name of every array or list item element, each nested under the element named after
		/// the field.
		/// </summary>
		private const string XML_ArrayItem = "ARI";

		// internal variables
		string xmlResult = null;
		/// <summary>
		/// Resolvers added with AddObjectResolver; each type is present at most once.
		/// </summary>
		OwnXmlList ownXmlObjects = null;

		/// <summary>
		/// Both lists are created in the constructor and cleared at the start of Serialize.
		/// </summary>
		NLListString logWarnings, logErrors = null;
		/// <summary>
		/// Opened lazily by addDetailLog on first use and closed by closeLog.
		/// </summary>
		NLFiles.FileLog flog = null;
		/// <summary>
		/// Serialize sets this to the root tag name. addDetailLog then replaces it with the full
		/// log path when it opens the log.
		/// </summary>
		string flog_file_name = null;
		/// <summary>
		/// MinValue means no serialization has been timed, and GetSerializedLog then omits the time
		/// line.
		/// </summary>
		TimeSpan total_time = TimeSpan.MinValue;

		// private variables for serializer/deserializer
		public int MaxSavingDeep = 8*32;
		/// <summary>
		/// Cache of scanned type descriptions keyed by class name. It is kept across runs, so each
		/// type is scanned once per serializer instance.
		/// </summary>
		VIOS_Objects myObjects = null;
		/// <summary>
		/// The document being built by Serialize, or the one parsed by Deserialize.
		/// </summary>
		XmlDocument xml_serial = null;
		XmlElement xml_now = null;
		/// <summary>
		/// Stack of open elements, with the root at index 0. New field elements are appended to the
		/// last entry, and its depth sets the detail-log indentation.
		/// </summary>
		List<XmlElement> xml_deep = null;

		// constructor
		public DalsanoXmlSerializer()
		{
			// All collections are created here, so the methods below can use them without null
			// checks.
			ownXmlObjects = new OwnXmlList();
			myObjects = new VIOS_Objects();
			logErrors = new NLListString();
			logWarnings = new NLListString();

			// the engine must not throw any exceptions, because I want serialize
			// also icomplete objects - without this flag, engine will throw exception and end
			DalsanoSerializer.ENGINE__IGNORE_EXCEPTIONS = true;
		}

		// destructors
		~DalsanoXmlSerializer()
		{
			// clear all
			this.closeLog();
		}

		/// <summary> some minimal definition - only for development </summary>
		public static DalsanoXmlSerializer CreateSimple()
		{
			// Turns off the root information attributes, detail logging and log-folder output.
			// Both exception settings keep their defaults, so Serialize still throws after
			// finishing if errors were logged.
			DalsanoXmlSerializer vxs = new DalsanoXmlSerializer();
			vxs.SET_AddMyInformation = null;
			vxs.SET_AddXmlInformation = false;
			vxs.SET_LogDetail = false;
			vxs.SET_LogFolder = null;
			
			return vxs;
		}

		/// <summary>
		/// The engine passes the exception itself as the sender, so the cast recovers it for the
		/// error list.
		/// </summary>
		private void DalsanoSerializer_ON_EXCEPTION_THROWED(object sender, EventArgs e)
		{
			Exception ex = sender as Exception;
			this.addException("DalsanoSerializer(core)#156", ex, ex.Message);
		}

		public override string ToString()
		{
			// Returns the plain XML of the last Serialize, or null before any run.
			return GetXml(true);
		}

		/// <summary> compressed in base64 string </summary>
		public string GetXml(bool open_xml)
		{
			// With open_xml the stored text is returned as is. Otherwise its UTF-8 bytes go
			// through NLZip.Packing and are Base64-encoded, which is the form Deserialize(string)
			// detects with isBase64.
			if (open_xml) return xmlResult;

			// make a clean source
			byte[] bb = Encoding.UTF8.GetBytes(xmlResult);
			var packstream = new MemoryStream(bb);
			bb = NLZip.Packing(packstream);
			packstream.Close();
			packstream.Dispose();
			return Convert.ToBase64String(bb);
		}

		/// <summary> compressed in bytes </summary>
		public byte[] GetXmlZipped()
		{
			// Same packing as GetXml(false) without the Base64 step; Deserialize(byte[]) and
			// SaveBinary use this byte form.
			byte[] bb = Encoding.UTF8.GetBytes(xmlResult);
			var packstream = new MemoryStream(bb);
			bb = NLZip.Packing(packstream);
			packstream.Close();
			packstream.Dispose();
			return bb;
		}

		public int GetSerializedBytes()
		{
			// Measures the length in characters of the current document's InnerXml. After a
			// Deserialize this is the loaded document, and 0 before any document exists.
			if (xml_serial == null) return 0;
			if (xml_serial.InnerXml == null) return 0;
			return xml_serial.InnerXml.Length;
		}

		/// <summary>
		/// string.Format runs only when args are given, so a message containing braces but no args
		/// stays unformatted. For example, code "X#1", text "bad {0}" and args 5 become "ERROR:
		/// X#1: bad 5". An exception's text is appended after ", EXC: ".
		/// </summary>
		private void addException(string code, Exception ex, string text, params object[] args)
		{
			if (args.Length > 0) text = string.Format(text, args);
			text = string.Format("{0}: {1}", code, text);

			if (ex != null)
			{
				text = string.Format("{0}, EXC: {1}", text, NLExcepts.GetExceptionString(ex));
			}
			logErrors.Add("ERROR: " + text);

			// The log is closed before throwing, which also removes the engine event subscription.
			if (SET_ThrowExceptionsImmediately)
			{
				this.addDetailLog("EXCEPTION: "+text);
				this.closeLog();
				throw new Exception("DalsanoXmlSerializer: " + text);
			}
		}

		private void addWarning(string code, string text, params object[] args)
		{
			// Stored as "WARNING: code: text". Unlike errors, warnings never throw.
			if (args.Length > 0) text = string.Format(text, args);
			text = string.Format("WARNING: {0}: {1}", code, text);
			logWarnings.Add(text);
			this.addDetailLog("WARNING: "+text);
		}

		private bool addDetailLog(string info, params object[] args)
		{
			// if log is not desired
			if (!SET_LogDetail) return false;
			// The first call of a run builds the path from flog_file_name and deletes any existing
			// file, so each detail log starts empty.
			if (flog == null)
			{
				this.flog_file_name = this.getLogPathAndName(flog_file_name, "detail", "log");
				if (File.Exists(this.flog_file_name))
				{
					File.Delete(this.flog_file_name);
				}
				this.flog = new NLFiles.FileLog(NLTexts.GetOnlyPath(this.flog_file_name), NLTexts.GetOnlyFile(this.flog_file_name));
			}

			// deep pre-information
			StringBuilder sb = new StringBuilder();
			// Two spaces per stack level below the root; with three open elements a line gets four
			// spaces.
			for (int i = 0; xml_deep != null && i < xml_deep.Count-1; i++) sb.Append("  ");

			flog.AddLog(sb.ToString() + info, args);
			return true;
		}

		private string getLogPathAndName(string cls_name, string add_name, string ext)
		{
			var sb = new StringBuilder();
			// A set SET_LogFileName replaces the class name. For example, class "Foo", add_name
			// "detail" and ext "log" give "Foo-detail.log" inside SET_LogFolder.
			if (!string.IsNullOrEmpty(this.SET_LogFileName))
			{
				sb.Append(this.SET_LogFileName);
			}
			else
			{
				sb.Append(cls_name);
			}

			if (!string.IsNullOrEmpty(add_name))
			{
				sb.AppendFormat("-{0}", add_name);
			}

			sb.AppendFormat(".{0}", ext);

			// result name
			return  NLTexts.PathCombine(this.SET_LogFolder, sb.ToString());
		}

		private void logSerialization(string cls_name)
		{
			// Nothing is written unless a log folder is set.
			if (string.IsNullOrEmpty(SET_LogFolder)) return;

			// check console log folder
			string fileName = this.getLogPathAndName(cls_name, "", "xml");

			try
			{
				// A failed XML save becomes a warning. A failed summary save below is ignored.
				NLFiles.SaveFile(fileName, xmlResult);
			}
			catch (Exception ex)
			{
				this.addWarning("Serialize#328", "Cannot save XML log:" + NLExcepts.GetExceptionString(ex));
			}

			try
			{
				fileName = this.getLogPathAndName(cls_name, "", "log");
				NLFiles.SaveFile(fileName, this.GetSerializedLog());
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary> Provide a type X time serialized log </summary>
		public string GetSerializedLog()
		{
			// Builds a plain-text summary: the elapsed time when one was measured, then the error
			// count and each error, then the warning count and each warning.
			var sb = new StringBuilder();
			
			if (this.total_time != TimeSpan.MinValue)
			{
				sb.AppendFormat("Time of serialization: {0}", NLTexts.GetDeltaTimeText(this.total_time));
				sb.AppendLine();
			}

			sb.AppendFormat("Errors: {0}", this.logErrors.Count);
			sb.AppendLine();
			if (this.logErrors.Count > 0)
			{
				foreach (string nerr in this.logErrors)
				{
					sb.AppendLine(nerr);
				}
				sb.AppendLine();
			}

			sb.AppendFormat("Warnings: {0}", this.logWarnings.Count);
			if (this.logWarnings.Count > 0)
			{
				foreach (string warn in this.logWarnings)
				{
					sb.AppendLine(warn);
				}
				sb.AppendLine();
			}

			return sb.ToString();
		}

		private void closeLog()
		{
			// Serialize and Deserialize subscribe to the engine event at their start, and this
			// removal ends that subscription.
			if (flog != null)
			{
				flog.CloseLog();
				flog = null;
			}
			DalsanoSerializer.ON_EXCEPTION_THROWED -= DalsanoSerializer_ON_EXCEPTION_THROWED;
		}

		/// <summary>
		/// True, if this type value can be serialized.
		/// </summary>
		public static bool IsSupportedType(string typeName)
		{
			// The name is lowercased and trimmed, so both Type.Name forms such as "Int32" or
			// "Int32[]" and C# aliases such as "int" match. Scalar decimal is not in the list;
			// only decimal arrays are.
			if (string.IsNullOrEmpty(typeName)) return false;
			typeName = typeName.ToLower().Trim();
			switch (typeName)
			{
				// system data types
				case "bool":
				case "boolean":
				case "sbyte":
				case "byte":
				case "char":
				case "int":
				case "int32":
				case "uint":
				case "uint32":
				case "int64":
				case "long":
				case "uint64":
				case "ulong":
				case "short":
				case "int16":
				case "uint16":
				case "ushort":
				case "float":
				case "single":
				case "double":
				case "datetime":
				case "string":

				// bitmap data types
				case "point":
				case "pointf":
				case "size":
				case "sizef":
				case "rectangle":
				case "rectanglef":
				case "color":

				// array data types
				case "string[]":
				case "bool[]":
				case "boolean[]":
				case "byte[]":
				case "sbyte[]":
				case "short[]":
				case "ushort[]":
				case "int16[]":
				case "uint16[]":
				case "int32[]":
				case "uint32[]":
				case "int64[]":
				case "uint64[]":
				case "int[]":
				case "uint[]":
				case "long[]":
				case "ulong[]":
				case "float[]":
				case "single[]":
				case "double[]":
				case "decimal[]":

				// 2D array data types
				case "bool[,]":
				case "boolean[,]":
				case "byte[,]":
				case "sbyte[,]":
				case "int16[,]":
				case "short[,]":
				case "uint16[,]":
				case "ushort[,]":
				case "int32[,]":
				case "int[,]":
				case "uint32[,]":
				case "uint[,]":
				case "int64[,]":
				case "long[,]":
				case "uint64[,]":
				case "ulong[,]":
				case "float[,]":
				case "single[,]":
				case "double[,]":
				case "decimal[,]":

					return true;
			}

			return false;
		}

		/// <summary>
		/// True, if this type value can be serialized.
		/// </summary>
		public static bool IsSupportedType(Type type)
		{
			// Only Name is checked, so the namespace plays no part; any type named "Point" matches
			// the drawing case.
			return IsSupportedType(type.Name.ToLower());
		}

		private string saveData(Type my_type, object data)
		{
			// A null return here and for any unlisted type tells serializeObject to try the
			// nested-object, resolver, array and list paths.
			if (data == null) return null;

			string tname = my_type.Name.ToLower();
			switch (tname)
			{
				// system data types
				case "bool":
				case "boolean":
					// Booleans are stored as "1" or "0"; loadData treats only 1 as true.
					return (NLConvs.PBool(data, false) ? "1" : "0");

				case "sbyte":
				case "byte":
				case "int":
				case "int32":
				case "short":
				case "int16":
				case "uint16":
				case "ushort":
					// Types that fit in int share the int conversion.
					int iData = NLConvs.PInt(data, 0);
					return iData.ToString();

				case "uint":
				case "uint32":
				case "int64":
				case "long":
				case "uint64":
				case "ulong":
					// Wider integers go through decimal, so the full uint64 range is written
					// without overflow.
					return NLConvs.PDecimal(data, 0).ToString();
				
				case "char":
					return data.ToString();

				case "float":
				case "single":
					// The "R" format keeps enough digits to parse back to the same float or
					// double.
					return ((float)data).ToString("R");
				case "double":
					return ((double)data).ToString("R");

				case "datetime":
					DateTime dtData = NLConvs.PDateTime(data);
					// Only Ticks is stored; loadData rebuilds the value with new DateTime(ticks).
					return dtData.Ticks.ToString();
				
				case "string":
					return NLConvs.PString(data);


				// bitmap data types
				case "point":
					System.Drawing.Point pnt = (System.Drawing.Point)data;
					// Drawing values are joined with ':'. For example, Rectangle(1,2,3,4) becomes
					// "1:2:3:4", which getFloatItems splits on load.
					return string.Format("{0}:{1}", pnt.X, pnt.Y);

				case "pointf":
					System.Drawing.PointF pnt2 = (System.Drawing.PointF)data;
					return string.Format("{0}:{1}", pnt2.X, pnt2.Y);

				case "size":
					System.Drawing.Size size = (System.Drawing.Size)data;
					return string.Format("{0}:{1}", size.Width, size.Height);

				case "sizef":
					System.Drawing.SizeF size2 = (System.Drawing.SizeF)data;
					return string.Format("{0}:{1}", size2.Width, size2.Height);

				case "rectangle":
					System.Drawing.Rectangle rect = (System.Drawing.Rectangle)data;
					return string.Format("{0}:{1}:{2}:{3}", rect.X, rect.Y, rect.Width, rect.Height);

				case "rectanglef":
					System.Drawing.RectangleF rect2 = (System.Drawing.RectangleF)data;
					return string.Format("{0}:{1}:{2}:{3}", rect2.X, rect2.Y, rect2.Width, rect2.Height);

				case "color":
					System.Drawing.Color col = (System.Drawing.Color)data;
					// Color is stored as its 32-bit ARGB integer and restored with Color.FromArgb.
					int icol = col.ToArgb();
					return icol.ToString();


				// array data types
				case "string[]":
					// String arrays are nested XML with one "S" element per item, so a ';' inside
					// a string cannot be mistaken for a separator.
					NLSimpleXml xr = new NLSimpleXml("STRINGS");
					string[] strs = (string[])data;
					for (int i = 0; i < strs.Length; i++)
					{
						string onestr = strs[i];
						xr.AddElement("S", onestr);
					}
					return xr.ToString();

				case "bool[]":
				case "boolean[]":
					bool[] arb = (bool[])data;
					// Booleans are turned into 1 or 0 before joining, giving text such as "1;0;1".
					object[] objb = new object[arb.Length];
					for (int i = 0; i < arb.Length; i++)
					{
						objb[i] = arb[i] ? 1 : 0;
					}
					return saveObjectArray(objb);

				case "byte[]":
					return saveObjectArray(Array.ConvertAll((byte[])data, item => (object)item));

				case "sbyte[]":
					return saveObjectArray(Array.ConvertAll((sbyte[])data, item => (object)item));

				case "short[]":
				case "int16[]":
					return saveObjectArray(Array.ConvertAll((Int16[])data, item => (object)item));

				case "ushort[]":
				case "uint16[]":
					return saveObjectArray(Array.ConvertAll((UInt16[])data, item => (object)item));

				case "int[]":
				case "int32[]":
					return saveObjectArray(Array.ConvertAll((Int32[])data, item => (object)item));

				case "uint[]":
				case "uint32[]":
					return saveObjectArray(Array.ConvertAll((UInt32[])data, item => (object)item));

				case "long[]":
				case "int64[]":
					return saveObjectArray(Array.ConvertAll((Int64[])data, item => (object)item));

				case "ulong[]":
				case "uint64[]":
					return saveObjectArray(Array.ConvertAll((UInt64[])data, item => (object)item));

				case "float[]":
				case "single[]":
					return saveObjectArray(Array.ConvertAll((float[])data, item => (object)item));

				case "double[]":
					return saveObjectArray(Array.ConvertAll((double[])data, item => (object)item));

				case "decimal[]":
					return saveObjectArray(Array.ConvertAll((decimal[])data, item => (object)item));


				// 2D array data types
				case "bool[,]":
				case "boolean[,]":
				case "byte[,]":
				case "sbyte[,]":
				case "int16[,]":
				case "short[,]":
				case "uint16[,]":
				case "ushort[,]":
				case "int32[,]":
				case "int[,]":
				case "uint32[,]":
				case "uint[,]":
				case "int64[,]":
				case "long[,]":
				case "uint64[,]":
				case "ulong[,]":
				case "float[,]":
				case "single[,]":
				case "double[,]":
				case "decimal[,]":

					// All 2D numeric and bool arrays share one row/column text format.
					return saveObjectArray2D(data);
			}

			return null;
		}

		private string saveData(VIOS_Field field, object data)
		{
			if (field == null) return null;
			Type my_type = field.DataType;
			// The engine converts the enum value and may change my_type through ref. The converted
			// value is written as a string.
			if (field.IsEnum)
			{
				object ed = DalsanoSerializer.getEnumValue(data, ref my_type);
				return NLConvs.PString(ed);
			}

			return saveData(my_type, data);
		}

		private string saveObjectArray(object[] objs)
		{
			// Each item gets a trailing ';' and the last one is removed. For example, {1,2,3}
			// becomes "1;2;3", and an empty array becomes "".
			var sb = new StringBuilder();
			foreach (object obj in objs)
			{
				sb.AppendFormat("{0};", obj);
			}
			return NLTexts.RemoveIfEnd(sb.ToString(), ";");
		}

		private string saveObjectArray2D(object m_array)
		{
			Array obj = (Array)m_array;

			var sb = new StringBuilder();
			// Rows (dimension 0) are separated by '*' and columns by ';'. For example, int[2,3]
			// {{1,2,3},{4,5,6}} becomes "1;2;3*4;5;6".
			int width = obj.GetLength(0);
			int height = obj.GetLength(1);
			for (int i = 0; i < width; i++)
			{
				if (i > 0) sb.Append("*");
				for (int j = 0; j < height; j++)
				{
					if (j > 0) sb.Append(";");
					sb.Append(obj.GetValue(i, j));
				}
			}

			return sb.ToString();
		}

		private object loadData(Type my_type, object data)
		{
			// The type name picks the parser, mirroring saveData. A null return means the type is
			// not a simple value, and deserializeObject then tries the other paths.
			string tname = my_type.Name.ToLower();
			// an empty text is an empty array, not one default item
			if (tname.EndsWith("[]") && tname != "string[]" && NLConvs.PString(data) == string.Empty) return Array.CreateInstance(my_type.GetElementType(), 0);
			switch (tname)
			{
				// system data types
				case "bool":
				case "boolean":
					return (NLConvs.PInt(data, 0) == 1);
				
				case "sbyte":
					return (sbyte)NLConvs.PInt(data, 0);
				case "byte":
					return NLConvs.PByte(data, 0);
				case "int":
				case "int32":
					return NLConvs.PInt(data, 0);
				case "uint":
				case "uint32":
					// uint is read through long and ulong through decimal, so values above the
					// signed range survive the parse.
					return (uint)NLConvs.PLong(data, 0);
				case "int64":
				case "long":
					return NLConvs.PLong(data, 0);
				case "uint64":
				case "ulong":
					return (ulong)NLConvs.PDecimal(data, 0);
				case "short":
				case "int16":
					return (short)NLConvs.PInt(data, 0);
				case "uint16":
				case "ushort":
					return (ushort)NLConvs.PInt(data, 0);

				
				case "char":
					// A char was written with ToString, so its first character is the value.
					return data.ToString()[0];

				case "float":
				case "single":
					return NLConvs.PFloat(data, 0);
				case "double":
					return NLConvs.PDouble(data, 0);
				case "datetime":
					return new DateTime(NLConvs.PLong(data, 0));

				case "string":
					return NLConvs.PString(data);

				// bitmap data types
				case "point":
					// Parts are parsed as float, and the integer types truncate them with a cast.
					// Fewer parts than needed give the type's Empty value.
					float[] parr = getFloatItems(data, 2);
					if (parr != null)
						return new System.Drawing.Point((int)parr[0], (int)parr[1]);
					return System.Drawing.Point.Empty;

				case "pointf":
					float[] parr2 = getFloatItems(data, 2);
					if (parr2 != null)
						return new System.Drawing.PointF(parr2[0], parr2[1]);
					return System.Drawing.PointF.Empty;

				case "size":
					float[] sizearr = getFloatItems(data, 2);
					if (sizearr != null)
						return new System.Drawing.Size((int)sizearr[0], (int)sizearr[1]);
					return System.Drawing.Size.Empty;

				case "sizef":
					float[] sizearr2 = getFloatItems(data, 2);
					if (sizearr2 != null)
						return new System.Drawing.SizeF(sizearr2[0], sizearr2[1]);
					return System.Drawing.SizeF.Empty;

				case "rectangle":
					float[] rectarr = getFloatItems(data, 4);
					if (rectarr != null)
						return new System.Drawing.Rectangle((int)rectarr[0], (int)rectarr[1], (int)rectarr[2], (int)rectarr[3]);
					return System.Drawing.Rectangle.Empty;

				case "rectanglef":
					float[] rectarrf = getFloatItems(data, 4);
					if (rectarrf != null)
						return new System.Drawing.RectangleF(rectarrf[0], rectarrf[1], rectarrf[2], rectarrf[3]);
					return System.Drawing.RectangleF.Empty;

				case "color":
					return System.Drawing.Color.FromArgb(NLConvs.PInt(data, 0));


				// array data types
				case "string[]":
					// Reads "S" elements by increasing index until PrepareItemForRead reports
					// none, preserving the order written by saveData.
					NLSimpleXml sx = new NLSimpleXml(data.ToString());
					NLListString ls = new NLListString();

					int index = 0;
					while (true)
					{
						bool hasitem = sx.PrepareItemForRead("S", index);
						if (hasitem == false) break;

						ls.Add(sx.GetDataContent());

						index++;
					}

					return ls.ToArray();
					
				case "bool[]":
				case "boolean[]":
					// Each ';'-separated part is converted on its own, so "1;0;1" gives three
					// items.
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PBool(item));

				case "byte[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PByte(item, 0));

				case "sbyte[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => (sbyte)NLConvs.PInt(item, 0));

				case "short[]":
				case "int16[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => (short)NLConvs.PInt(item, 0));

				case "ushort[]":
				case "uint16[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => (ushort)NLConvs.PInt(item, 0));

				case "int[]":
				case "int32[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PInt(item, 0));

				case "uint[]":
				case "uint32[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => (uint)NLConvs.PLong(item, 0));

				case "long[]":
				case "int64[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PLong(item, 0));

				case "ulong[]":
				case "uint64[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => (ulong)NLConvs.PDecimal(item, 0));
					
				case "float[]":
				case "single[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PFloat(item, 0));

				case "double[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PDouble(item, 0));

				case "decimal[]":
					return Array.ConvertAll(data.ToString().Split(';'), item => NLConvs.PDecimal(item, 0));


				// 2D array data types
				case "bool[,]":
				case "boolean[,]":
				case "byte[,]":
				case "sbyte[,]":
				case "int16[,]":
				case "short[,]":
				case "uint16[,]":
				case "ushort[,]":
				case "int32[,]":
				case "int[,]":
				case "uint32[,]":
				case "uint[,]":
				case "int64[,]":
				case "long[,]":
				case "uint64[,]":
				case "ulong[,]":
				case "float[,]":
				case "single[,]":
				case "double[,]":
				case "decimal[,]":

					// Shares the format written by saveObjectArray2D.
					return this.loadArray2D(my_type, data);
			}
			
			return null;
		}

		private object loadArray2D(Type my_type, object data)
		{
			// Two text forms are accepted. One begins with an "ARRAY[...]ARRAY" header holding d0
			// and d1 as the dimensions. The other is plain rows separated by '*', where width is
			// the row count and height is the item count of the first row. For example,
			// "1;2;3*4;5;6" gives width 2 and height 3.
			if (data == null) return null;
			int width = 0;
			int height = 0;
			string[] valuelines = null;
			string value = data.ToString();
			if (value.Contains("ARRAY["))
			{
				// rank=2 ARRAY[d0=4 d1=1]ARRAY[..]ARRAY ...
				NLStringCfg cfg = new NLStringCfg(NLTexts.GetBetween(ref value, "ARRAY[", "]ARRAY"));
				int rank = cfg.GetCfgInt("rank");
				width = cfg.GetCfgInt("d0");
				height = cfg.GetCfgInt("d1");
			}
			else
			{
				// v1 .. 1;2;3*1;2;3
				valuelines = value.Split('*');
				width = valuelines.Length;
				if (width > 0)
				{
					string[] valuecols = valuelines[0].Split(';');
					height = valuecols.Length;
				}
			}
			
			// Cells are first kept as text in an object grid, then converted by the element-type
			// switch below.
			object[,] outarr = new object[width, height];
			string[] onevalues = null;
			// In the header form valuelines is still null here, so the remaining text is split
			// into rows now.
			if (valuelines == null) valuelines = value.Split('*');

			int iw, jh;

			for (iw = 0; iw < valuelines.Length; iw++)
			{
				onevalues = valuelines[iw].Split(';');
				for (jh = 0; jh < onevalues.Length; jh++)
				{
					outarr.SetValue(onevalues[jh], iw, jh);
				}
			}

			string tname = my_type.Name.ToLower();
			switch (tname)
			{
				case "bool[,]":
				case "boolean[,]":
					bool[,] boolout = new bool[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							boolout[iiw, jjh] = NLConvs.PBool(outarr[iiw, jjh]);
						}
					}
					return boolout;

				case "byte[,]":
				case "sbyte[,]":
					// byte and sbyte share one Array created from the element type, with the cell
					// conversion chosen by the type name.
					Array byteout = Array.CreateInstance(my_type.GetElementType(), width, height);
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							byteout.SetValue(tname == "sbyte[,]" ? (object)(sbyte)NLConvs.PInt(outarr[iiw, jjh], 0) : NLConvs.PByte(outarr[iiw, jjh], 0), iiw, jjh);
						}
					}
					return byteout;

				case "int16[,]":
				case "short[,]":
					// Each numeric case sizes the result from width and height, then converts
					// every text cell with the matching NLConvs parser and default 0.
					Int16[,] int16out = new Int16[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							int16out[iiw, jjh] = (Int16)NLConvs.PInt(outarr[iiw, jjh], 0);
						}
					}
					return int16out;

				case "uint16[,]":
				case "ushort[,]":
					UInt16[,] uint16out = new UInt16[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							uint16out[iiw, jjh] = (UInt16)NLConvs.PInt(outarr[iiw, jjh], 0);
						}
					}
					return uint16out;

				case "int32[,]":
				case "int[,]":
					int[,] int32out = new int[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							int32out[iiw, jjh] = NLConvs.PInt(outarr[iiw, jjh], 0);
						}
					}
					return int32out;

				case "uint32[,]":
				case "uint[,]":
					uint[,] uint32out = new uint[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							uint32out[iiw, jjh] = (uint)NLConvs.PInt(outarr[iiw, jjh], 0);
						}
					}
					return uint32out;

				case "int64[,]":
				case "long[,]":
					Int64[,] int64out = new Int64[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							int64out[iiw, jjh] = NLConvs.PLong(outarr[iiw, jjh], 0);
						}
					}
					return int64out;

				case "uint64[,]":
				case "ulong[,]":
					UInt64[,] uint64out = new UInt64[width,height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							uint64out[iiw, jjh] = (UInt64)NLConvs.PLong(outarr[iiw, jjh], 0);
						}
					}
					return uint64out;

				case "float[,]":
				case "single[,]":
					float[,] floatout = new float[width, height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							floatout[iiw, jjh] = NLConvs.PFloat(outarr[iiw, jjh], 0);
						}
					}
					return floatout;

				case "double[,]":
					double[,] doubleout = new double[width, height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							doubleout[iiw, jjh] = NLConvs.PDouble(outarr[iiw, jjh], 0);
						}
					}
					return doubleout;

				case "decimal[,]":
					decimal[,] decimalout = new decimal[width, height];
					for (int iiw = 0; iiw < outarr.GetLength(0); iiw++)
					{
						for (int jjh = 0; jjh < outarr.GetLength(1); jjh++)
						{
							decimalout[iiw, jjh] = NLConvs.PDecimal(outarr[iiw, jjh], 0);
						}
					}
					return decimalout;
			}

			return null;
		}

		private object loadData(VIOS_Field field, object data)
		{
			if (field == null) return null;
			Type my_type = field.DataType;
			if (field.IsEnum)
			{
				// Enums are parsed as their underlying integer type, pairing with saveData writing
				// the converted enum value.
				my_type = Enum.GetUnderlyingType(field.DataType);
			}

			return loadData(my_type, data);
		}

		private float[] getFloatItems(object data, int minItems)
		{
			// Splits on ':' and returns null when there are fewer parts than required. Extra parts
			// are still converted; for example, "3:4" with minItems 2 gives {3, 4}.
			string[] items = NLConvs.PString(data).Split(':');
			if (items.Length < 1) return null;
			if (items.Length < minItems) return null;
			return Array.ConvertAll(items, item => (float)NLConvs.PFloat(item, 0));
		}

		/// <summary> clear own me smart objects </summary>
		public void ClearObjectResolver()
		{
			// Clears every registered resolver, so later runs write and read those types through
			// the normal paths.
			if (this.ownXmlObjects == null) ownXmlObjects = new OwnXmlList();
			ownXmlObjects.Clear();
		}

		/// <summary> add my smart object </summary>
		public bool AddObjectResolver(Type typeObject, OwnXmlSaver xml_saver, OwnXmlLoader xml_loader)
		{
			OwnXmltem xi = new OwnXmltem();
			xi.ObjType = typeObject;
			xi.xmlSaver = xml_saver;
			xi.xmlLoader = xml_loader;

			// Returns false when the type is already registered; the first saver and loader are
			// kept.
			if (this.ownXmlObjects == null) ownXmlObjects = new OwnXmlList();
			bool found = this.ownXmlObjects.Exists(s => s.ObjType == typeObject);
			if (found) return false;

			this.ownXmlObjects.Add(xi);

			return true;
		}

		private VIOS_Object getScannedObject(object o)
		{
			if (o == null) return null;
			string className = DalsanoSerializer.getClassName(o);

			// The cache is checked first. On a miss the engine scans the object and the result is
			// cached; a failed scan is logged as an error and returns null.
			VIOS_Object vo = myObjects.GetThisType(className);
			if (vo == null)
			{
				vo = DalsanoSerializer.scanObject(o);
				if (vo == null)
				{
					this.addException("getScannedObject#1120", null, "object not recognized: className=[{0}]", className);
					return null;
				}

				myObjects.AddObj(vo);
			}
			return vo;
		}

		private bool getCheckObjectVIOS(object o)
		{
			if (o == null) return false;

			string className = DalsanoSerializer.getClassName(o);
			if (string.IsNullOrEmpty(className)) return false;

			return false;
		}

		private XmlElement addXmlDeep(string tagName)
		{
			if (string.IsNullOrEmpty(tagName)) return null;
			// The stack may hold at most MaxSavingDeep + 1 elements (257 with the default 256).
			// Beyond that null is returned and callers skip the value. Each non-null result must
			// be popped with removeXmlDeep.
			if (xml_deep.Count > this.MaxSavingDeep) return null;
			XmlElement lestdeep = getLastInDeeps();
			if (lestdeep == null) 
			{
				this.addWarning("addXmlDeep#1169", "Requested XML element not found!");
				return null;
			}

			// The new element is appended under the current top and then becomes the new top.
			XmlElement real_xml = xml_serial.CreateElement(tagName);
			lestdeep.AppendChild(real_xml);
			
			xml_deep.Add(real_xml);
			return real_xml;
		}

		private XmlElement addXmlDeep(VIOS_Field field)
		{
			if (field == null) return null;
			XmlElement el = this.addXmlDeep(field.VarName);
			if (el == null) return null;
			// The field element carries the declared type name in the "type" attribute.
			el.SetAttribute(XML_ATTR_Type, field.VarType);
			return el;
		}

		private bool removeXmlDeep()
		{
			if (xml_deep.Count == 0) return false;
			xml_deep.RemoveAt(xml_deep.Count - 1);
			return true;
		}

		private XmlElement getLastInDeeps()
		{
			if (xml_deep.Count == 0) return null;
			return xml_deep[xml_deep.Count - 1];
		}

		private string getLogValue(object data)
		{
			// Returns null when detail logging is off, so ToString is not called for values nobody
			// will log.
			if (!SET_LogDetail) return null;
			if (data == null) return "NULL";

			string valstr = data.ToString();
			if (valstr.Length > this.SET_LogDetailStringLength)
			{
				valstr = NLTexts.StringCut(valstr, this.SET_LogDetailStringLength);
			}
			return valstr;
		}

		private string getObjectHiearatchyInfo()
		{
			// Joins the open element names with "->", for example "Root->Items->ARI", to show
			// where an error occurred.
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < this.xml_deep.Count; i++)
			{
				if (xml_deep[i] == null) continue;
				if (i > 0) sb.Append("->");
				sb.Append(xml_deep[i].Name);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes every field of o as a child of the current stack top. It returns false only for a
		/// null object or one the engine cannot describe; field-level failures are logged and
		/// skipped.
		/// </summary>
		private bool serializeObject(object o)
		{
			if (o == null)
			{
				this.addDetailLog("NULL Object");
				return false;
			}

			VIOS_Object scanObject = getScannedObject(o);
			if (scanObject == null) 
			{
				this.addException("serializeObject#1245", null, "Object cannot be serialized!");
				return false;
			}

			if (scanObject.HasFields == false)
			{
				this.addException("serializeObject#1250", null, "Object '{0}' [{1}] is not supported for serialization!", scanObject, getObjectHiearatchyInfo());
				return false;
			}

			bool isnull = false;
			bool exitfa = false;

			XmlElement cr_item = null;
			string xmllog = string.Empty;
			this.addDetailLog(">> OBJECT {0}", scanObject.TypeName);
			foreach (VIOS_Field fld in scanObject.Fields)
            {
				object val = fld.GetValue(o);
				xmllog = null;
				isnull = false;
				// A null field is marked with data="null" by the shared element code at the bottom
				// of the loop.
				if (val == null)
				{
					isnull = true;
					this.addDetailLog("{0} = [NULL]", fld);
				}
				else
				{
					this.ItemsWorkeds++;
					if (this.OnItemWorked != null)
					{
						if (this.SET_EventSendDetail)
							this.OnItemWorked(fld.VarName, EventArgs.Empty);
						else
							this.OnItemWorked(null, EventArgs.Empty);
					}

					// saveData runs first for every non-null value; only a null result leads to
					// the complex paths below.
					xmllog = saveData(fld, val);
					exitfa = false;
					if (xmllog == null)
					{
						// A nested object the engine recognizes is pushed, filled recursively and
						// popped. If the depth limit is reached, the field is dropped entirely,
						// with no element written.
						if (DalsanoSerializer.checkObjectForVIOS(val) && (!fld.IsGenericList))
						{
							// other VIOS objects DEEP !!!
							XmlElement real_xml = this.addXmlDeep(fld);
							if (real_xml == null) continue; // too deep

							serializeObject(val);
							removeXmlDeep();
							continue;
						}
						else
						{
							// BUT check also OWN SMART objects
							if (!exitfa)
							{
								// A registered resolver takes precedence over array and list
								// handling. Its element is appended to the current top without
								// being pushed, since the saver writes the whole content.
								OwnXmltem own = this.ownXmlObjects.FindOwn(fld.DataType);
								if (own != null)
								{
									cr_item = xml_serial.CreateElement(fld.VarName);
									cr_item.SetAttribute(XML_ATTR_Type, fld.VarType);
									cr_item.InnerXml = own.xmlSaver(val);
									this.addDetailLog("{0} (own) = [{1}]", fld, this.getLogValue(cr_item.InnerXml));


									xml_now = getLastInDeeps();
									if (xml_now != null) xml_now.AppendChild(cr_item);
									exitfa = true;
									continue;
								}
							}

							// Arrays of simple types were already written as text by saveData, so
							// this path handles arrays of other element types. Each item is
							// serialized into its own pushed ARI element. A null item leaves an
							// empty ARI, which deserializeObject skips.
							if (!exitfa && fld.IsArray)
							{
								Array valarray = val as Array;
								if (valarray != null)
								{
									if (valarray.Rank > 1) 
									{
										this.addException("serializeObject#1318", null, "Array '{1}' [{2}]: {0}D array is not supported!", valarray.Rank, fld, getObjectHiearatchyInfo());
										continue;
									}

									int addelemcount = valarray.Length;
									this.addDetailLog("{0} = [{1}]", fld, "Array");

									cr_item = this.addXmlDeep(fld);

									// one item is not so important detail, so it is not a problem,
									// if it will be not saved for speed - there is only time-spent info
									if (cr_item != null)
									{
										// The count written here is what deserializeObject uses to
										// size the array on load.
										cr_item.SetAttribute(XML_ATTR_Array, addelemcount.ToString());
										foreach (object oarr in valarray)
										{
											cr_item = this.addXmlDeep(XML_ArrayItem);
											if (cr_item != null)
											{
												serializeObject(oarr);
												removeXmlDeep();
											}
										}
										// Pops the array element after all of its items.
										removeXmlDeep();
									}

									exitfa = true;
									continue;
								}
							}

							// deep for List / IList items
							if (!exitfa && fld.IsGenericList)
							{
								IEnumerable enu_obj = (val as IEnumerable);
								if (enu_obj != null)
								{
									cr_item = this.addXmlDeep(fld);
									this.addDetailLog("{0} = [{1}]", fld, "IList");

									// one item is not so important detail, so it is not a problem,
									// if it will be not saved for speed - there is only time-spent info
									if (cr_item != null)
									{
										foreach (object onein in enu_obj)
										{
											cr_item = this.addXmlDeep(XML_ArrayItem);
											if (cr_item != null)
											{
												if (onein == null)
												{
													cr_item.SetAttribute(XML_ATTR_Data, XML_DATA_IsNull);
												}
												else if (DalsanoXmlSerializer.IsSupportedType(onein.GetType()))
												{
													// fast
													xmllog = this.saveData(onein.GetType(), onein);
													if (xmllog != null)
													{
														cr_item.InnerText = NLConvs.PString(xmllog);
													}
												}
												else
												{
													// slow, if big object
													serializeObject(onein);
												}
												removeXmlDeep();
											}
										}
										removeXmlDeep();
									}
								}

								exitfa = true;
								continue;
							}


							// Any non-null value that matched none of the paths is reported as
							// unsupported.
							if (!exitfa)
							{
								this.addException("serializeObject#1385", null, "Unsupported type: {0} [{1}]", fld, getObjectHiearatchyInfo());
								continue;
							}
						}
					}
					else
					{
						this.addDetailLog("{0} = [{1}]", fld, this.getLogValue(xmllog));
					}
				}

				// Simple values and nulls reach this point; the text is set only when the saved
				// string is non-empty.
				cr_item = xml_serial.CreateElement(fld.VarName);
				if (!string.IsNullOrEmpty(xmllog))
				{
					cr_item.InnerText = xmllog;
				}

				if (isnull)
				{
					cr_item.SetAttribute(XML_ATTR_Data, XML_DATA_IsNull);
				}

				xml_now = getLastInDeeps();
				if (xml_now != null) xml_now.AppendChild(cr_item);
			}

			return true;
		}

		public string Serialize(object o)
		{
			// Counters and both error lists are reset, so each result and log reflect this run
			// only.
			this.ItemsWorkeds = 0;
			this.logErrors.Clear();
			this.logWarnings.Clear();
			DateTime start = DateTime.Now;

			// add the engine exceptions to me while I work (closeLog removes me), so they will be saved in log
			DalsanoSerializer.ON_EXCEPTION_THROWED -= DalsanoSerializer_ON_EXCEPTION_THROWED;
			// Removing before adding leaves exactly one subscription even if an earlier run's
			// closeLog was never reached.
			DalsanoSerializer.ON_EXCEPTION_THROWED += DalsanoSerializer_ON_EXCEPTION_THROWED;

			VIOS_Object vo = this.getScannedObject(o);
			string classname = DalsanoSerializer.getClassName(o);
			// ':' is replaced by '-' because a colon in an element name would be read as a
			// namespace prefix. Deserialize applies the same replacement before comparing root
			// names.
			string classname2 = vo.ClassName.Replace(":", "-");

			xml_serial = new XmlDocument();
			xml_now = xml_serial.CreateElement(classname2);
			this.flog_file_name = classname2;
			if (SET_AddXmlInformation)
			{
				xml_now.SetAttribute("about", XmlVersionTextSign);
				// "created" uses the current culture's date text, while "created_tick" gives the
				// same moment as a culture-free tick count.
				xml_now.SetAttribute("created", DateTime.Now.ToString());
				xml_now.SetAttribute("created_tick", DateTime.Now.Ticks.ToString());
			}
			if (!string.IsNullOrEmpty(this.SET_AddMyInformation))
			{
				xml_now.SetAttribute("info", this.SET_AddMyInformation);
			}
			xml_serial.AppendChild(xml_now);

			xml_deep = new List<XmlElement>();
			// The root is the first stack entry, so the top-level object's fields become its
			// children.
			xml_deep.Add(xml_now);

			serializeObject(o);

			// xmlResult is stored before any throw below, so GetXml still returns the partial XML
			// after the exception is caught.
			xmlResult = xml_serial.InnerXml;

			this.total_time = DateTime.Now - start;
			this.logSerialization(classname2);

			// check errors for exception throw
			if (SET_ThrowExceptionsAfter && this.logErrors.Count > 0)
			{
				// Errors are thrown only after the XML and log files have been written and the log
				// closed.
				var sb = new StringBuilder();
				sb.AppendLine("Zalvito::DalsanoXmlSerializer:");
				foreach (var nerr in this.logErrors)
				{
					sb.AppendLine(nerr);
				}

				closeLog();
				throw new Exception(sb.ToString());
			}

			closeLog();

			return xmlResult;
		}

		private XmlElement findInList(XmlNodeList list, string tagName)
		{
			// Returns the first child whose name equals the tag, so with duplicate names the
			// earliest one wins.
			if (list.Count == 0) return null;
			foreach (XmlElement ch in list)
			{
				if (ch.Name == tagName) return ch;
			}

			return null;
		}

		private bool isBase64(string text)
		{
			// A range test on character codes: every code must fall between 43 and 122, and '<',
			// '>', '.' and ',' must be absent. Plain XML fails because of '<'. An empty text
			// leaves minch at MaxValue and returns false. The range also admits some characters
			// outside Base64, such as ':' and '@'.
			int i;
			int minch = int.MaxValue;
			int maxch = int.MinValue;
			int iord = 0;
			for (i = 0; i < text.Length; i++)
			{
				iord = (int)text[i];
				if (iord < minch) minch = iord;
				if (iord > maxch) maxch = iord;
			}

			if ((minch >= 43) && (maxch <= 122))
			{
				if (text.Contains("<")
					|| text.Contains(">")
					|| text.Contains(".")
					|| text.Contains(","))
				{
					// wrong characters for Base64 string
					return false;
				}

				return true;
			}

			return false;
		}

		private bool checkNullObject(XmlElement xel)
		{
			// True only for an element whose "data" attribute equals "null", as written for null
			// fields and list items.
			if (xel == null) return false;
			string attr = xel.GetAttribute(XML_ATTR_Data);
			return (attr == XML_DATA_IsNull);
		}

		/// <summary>
		/// Fills o from the children of xmlLoad by matching field names. Fields whose tag is
		/// missing keep their current value and add a warning. Reassigning scanObject inside the
		/// loop does not change the running foreach, which took the Fields collection when it
		/// started.
		/// </summary>
		private bool deserializeObject(VIOS_Object scanObject, object o, XmlElement xmlLoad)
		{
			if (scanObject == null) return false;
			XmlElement xml_fnd = null;
			XmlNodeList lst_xml;
			bool exitfa = false;
			object rval = null;
			Type my_type = null;
			OwnXmltem own = null;
			foreach (VIOS_Field fld in scanObject.Fields)
			{
				lst_xml = xmlLoad.ChildNodes;
				// An element with no children at all skips every field without warnings.
				if (lst_xml.Count == 0) continue;
				this.ItemsWorkeds++;
				if (this.OnItemWorked != null)
				{
					if (this.SET_EventSendDetail)
						this.OnItemWorked(fld.VarName, EventArgs.Empty);
					else
						this.OnItemWorked(null, EventArgs.Empty);
				}
				exitfa = false;
				xml_fnd = findInList(lst_xml, fld.VarName);
				if (xml_fnd == null)
				{
					this.addWarning("deserializeObject#1558", "Tag not found: {0} in {1} items", fld.VarName, lst_xml.Count);
					continue;
				}

				// NULL object?
				if (checkNullObject(xml_fnd))
				{
					fld.SetValue(o, null);
					continue;
				}

				string atr_type = xml_fnd.GetAttribute(XML_ATTR_Type);
				string val_inner = xml_fnd.InnerText;
				// loadData is tried first for every field; a non-null result is a simple value and
				// is set directly.
				object loval = loadData(fld, val_inner);
				if (loval != null)
				{
					// basic system data types
					fld.SetValue(o, loval);
				}
				else
				{
					// BUT check also OWN SMART objects
					own = this.ownXmlObjects.FindOwn(fld.DataType);
					if (own != null)
					{
						// The loader receives the element's InnerXml, the same fragment the saver
						// produced.
						rval = own.xmlLoader(xml_fnd.InnerXml);
						fld.SetValue(o, rval);
						exitfa = true;
					}
					else if (fld.IsClass || fld.IsStruct)
					{
						// VIOS class & struct
						if (!checkNullObject(xml_fnd))
						{
							try
							{
								rval = null;
								my_type = fld.DataType;
								// An instance of the declared type is created, then filled
								// recursively. The field is set only when the engine recognizes
								// the created object.
								rval = createInstanceAndGetValue(xml_fnd, my_type);
							}
							catch (Exception ex)
							{
								addException("deserializeObject#1601", ex, "Cannot create instance: [{0}]", my_type);
								continue;
							}

							if (rval != null)
							{
								if (DalsanoSerializer.checkObjectForVIOS(rval))
								{
									// deeper deserializing
									scanObject = this.getScannedObject(rval);
									deserializeObject(scanObject, rval, xml_fnd);
									fld.SetValue(o, rval);
								}
								exitfa = true;
							}
						}
					}
					else if ((!exitfa) && fld.IsArray)
					{
						if (checkNullObject(xml_fnd)) continue;
						Type my_array_type = fld.DataType;
						// The count attribute sizes the new array, and a negative count leaves the
						// field untouched. If the child count differs, the difference is logged
						// and the loop runs over the actual children.
						int my_count = NLXml.GetAttrInt(xml_fnd, XML_ATTR_Array);
						if (my_count < 0)
						{
							exitfa = true;
							continue;
						}

						Array my_array_one = Array.CreateInstance(my_array_type.GetElementType(), my_count);
						rval = null;
						XmlNodeList my_array_xmls = xml_fnd.ChildNodes;
						if (my_array_xmls.Count != my_count)
						{
							this.addException("deserializeObject#1628", null, "Bad array size: {0} != {1}", my_array_xmls.Count, my_count);
							my_count = my_array_xmls.Count;
						}
						for (int i = 0; i < my_count; i++)
						{
							XmlElement nxml = (XmlElement)my_array_xmls[i];
							// An empty ARI, which is how a null item was written, is skipped and
							// leaves the slot at its default.
							if ((nxml == null) || (string.IsNullOrEmpty(nxml.InnerXml))) continue;
							try
							{
								my_type = null;
								my_type = fld.DataType.GetElementType();
								rval = createInstanceAndGetValue(nxml, my_type);
							}
							catch (Exception ex)
							{
								addException("deserializeObject#1644", ex, "Cannot create instance: [{0}]", my_type);
								continue;
							}
							// Each item is created from its element, then its own fields are
							// filled from that element.
							scanObject = this.getScannedObject(rval);
							deserializeObject(scanObject, rval, nxml);
							my_array_one.SetValue(rval, i);
						}

						fld.SetValue(o, my_array_one);
						exitfa = true;
						continue;
					}
					else
					{
						// deep for List / IList items
						if ((!exitfa) && fld.IsGenericList)
						{
							// The list instance is created before the null check, so a null-marked
							// list leaves the field unchanged.
							IList il = createIListInstance(fld);

							if (checkNullObject(xml_fnd)) continue;
							string val_item = null;
							XmlNodeList my_array_xmls = xml_fnd.ChildNodes;
							for (int i = 0; i < my_array_xmls.Count; i++)
							{
								XmlElement nxml = (XmlElement)my_array_xmls[i];
								if (nxml == null) continue;
								// InnerXml is non-empty for nested object items. For text items it
								// equals the text, and InnerText is used when it is empty.
								val_item = nxml.InnerXml;
								if (string.IsNullOrEmpty(val_item))
									val_item = nxml.InnerText;

								// An item with no content, including a null-marked ARI, is added
								// as null; an empty string item is also read back as null.
								if (string.IsNullOrEmpty(val_item))
								{
									il.Add(null);
								}
								else
								{
									try
									{
										my_type = null;
										Type[] gtypes = fld.DataType.GetGenericArguments();
										// Classes that derive from a generic list have no generic
										// arguments of their own, so the base type's are used. For
										// example, class Names : List<string> gives string.
										if (gtypes.Length == 0) gtypes = fld.DataType.BaseType.GetGenericArguments();
										my_type = gtypes[0];
									}
									catch (Exception ex)
									{
										addException("deserializeObject#1693", ex, "Cannot get Type: [{0}]", fld);
										continue;
									}
									rval = createInstanceAndGetValue(nxml, my_type);
									// Supported item types are already complete from loadData;
									// other items are filled recursively from their element.
									if (!DalsanoXmlSerializer.IsSupportedType(my_type))
									{
										scanObject = this.getScannedObject(rval);
										deserializeObject(scanObject, rval, nxml);
									}
									il.Add(rval);
								}
							}

							fld.SetValue(o, il);
							exitfa = true;
						}

						if (!exitfa)
						{
							this.addException("deserializeObject#1708", null, "Unsupported object type: [{0}]", fld);
						}
					}
					continue;
				}
			}

			return true;
		}

		private object createInstanceAndGetValue(XmlElement xml_source, Type create_type)
		{
			// Tries in order: parse the text as a simple value, use the raw text for string,
			// create an object without running any constructor when the type has no public
			// parameterless constructor, and otherwise call Activator.CreateInstance. Any
			// exception is logged and null is returned. With a null type, GetConstructor throws
			// and the result is null.
			object v = null;
			try
			{
				if (xml_source != null)
				{
					v = loadData(create_type, xml_source.InnerText);
					if (v != null) return v;

					if (create_type == typeof(string))
					{
						v = xml_source.InnerText;
					}
				}

				if ((v == null) && (create_type.GetConstructor(Type.EmptyTypes) == null))
				{
					v = FormatterServices.GetUninitializedObject(create_type);
				}
				if (v == null)
				{
					v = Activator.CreateInstance(create_type);
				}
			}
			catch (Exception ex)
			{
				addException("deserializeObject#1748", ex, "Cannot create instance: [{0}]", create_type);
				return null;
			}
			return v;
		}

		private IList createIListInstance(VIOS_Field vf)
		{
			if ((vf == null) || (vf.DataType == null))
			{
				addException("createIListInstance#1763", null, "Cannot create IList instance!");
				return null;
			}
			
			Type my_type = vf.DataType;
			IList il = null;
			// Types without a public parameterless constructor are created uninitialized, with no
			// constructor run. Other types go through Activator, and a failure there is logged and
			// returns null.
			if (my_type.GetConstructor(Type.EmptyTypes) == null)
			{
				il = (IList)FormatterServices.GetUninitializedObject(my_type);
			}

			if (il == null)
			{
				try
				{
					il = (IList)Activator.CreateInstance(my_type);
				}
				catch (Exception ex)
				{
					addException("createIListInstance#1777", ex, "Cannot create IList instance!");
				}
			}

			return il;
		}

		public bool Deserialize(byte[] data, object o)
		{
			// A null result from unpacking ends the call with false. Otherwise the bytes are read
			// as UTF-8 text and passed to the string overload.
			data = NLZip.UnPackingBytes(data);
			if (data == null) return false;
			string xml = Encoding.UTF8.GetString(data);
			return this.Deserialize(xml, o);
		}

		/// <summary>
		/// Load data into object and CREATE IT IF IS NEED
		/// </summary>
		public bool Deserialize(string xml, object o, Type oType=null)
		{
			// Returns true once the field walk finishes, even if errors were logged;
			// GetSerializedLog lists them. When o is null, an instance of oType is created and
			// left in ResultObject.
			ResultObject = null;
			this.ItemsWorkeds = 0;
			if (string.IsNullOrEmpty(xml)) return false;
			if (o == null)
			{
				// create object now
				o = createInstanceAndGetValue(null, oType);
			}
			if (o == null) 
			{
				addException("Deserialize#1816", null, "Main object is NULL!");
				return false;
			}

			// check binary input string
			if (isBase64(xml))
			{
				// Base64 input is decoded and unpacked to recover the UTF-8 XML written by
				// GetXml(false).
				byte[] bxml = Convert.FromBase64String(xml);
				bxml = NLZip.UnPackingBytes(bxml);
				xml = Encoding.UTF8.GetString(bxml);
				
				if (string.IsNullOrEmpty(xml)) return false;
			}

			// add the engine exceptions to me while I work (closeLog removes me), so they will be saved in log
			DalsanoSerializer.ON_EXCEPTION_THROWED -= DalsanoSerializer_ON_EXCEPTION_THROWED;
			DalsanoSerializer.ON_EXCEPTION_THROWED += DalsanoSerializer_ON_EXCEPTION_THROWED;

			// creates class name for scan pre-found objects
			VIOS_Object scanObject = this.getScannedObject(o);
			string classname2 = scanObject.ClassName.Replace(":", "-");

			xml_serial = new XmlDocument();
			// With no resolver, LoadXml does not fetch external resources referenced by the
			// document. Malformed XML makes LoadXml throw XmlException out of this method.
			xml_serial.XmlResolver = null;

			xml_serial.LoadXml(xml);
			XmlElement de = xml_serial.DocumentElement;
			if (de == null)
			{
				addException("Deserialize#1837", null, "DocumentElement not found!");
				return false;
			}
			// A root name different from the target's class name is only a warning; loading
			// continues by field names.
			if (de.Name != classname2)
			{
				this.addWarning("Deserialize#1842", "Bad class name: [{0}] != [{1}]", de.Name, classname2);
			}

			xml_now = de;
			deserializeObject(scanObject, o, xml_now);

			ResultObject = o;

			closeLog();

			return true;
		}

		private bool checkFileIsXml(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return false;

			byte[] firstbytes;
			try
			{
				// At most the first 256 bytes are read. An empty file makes the index below throw,
				// and the catch turns that into false.
				var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
				firstbytes = new byte[Math.Min(fs.Length, 256)];
				fs.Read(firstbytes, 0, firstbytes.Length);
				fs.Close();

				// After an optional UTF-8 byte order mark, the first byte must be '<'.
				int start = (firstbytes.Length > 3 && firstbytes[0] == 0xEF && firstbytes[1] == 0xBB && firstbytes[2] == 0xBF) ? 3 : 0; // after a UTF-8 BOM
				if (firstbytes[start] != 60) return false; // not '<'
				for (int i = 0; i < firstbytes.Length; i++)
				{
					// control characters other than tab, LF and CR cannot be part of XML strings
					if (firstbytes[i] < 32 && firstbytes[i] != 9 && firstbytes[i] != 10 && firstbytes[i] != 13) return false;
				}
			}
			catch (Exception ex)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Get file as XML or raw and call deserialize
		/// </summary>
		public bool DeserializeFile(string fileName, object o, bool? isXmlFile=null)
		{
			if (string.IsNullOrEmpty(fileName)) return false;
			if (File.Exists(fileName) == false) return false;
			
			// With no hint, the file's first bytes decide between the text and binary paths.
			if (isXmlFile == null) isXmlFile = this.checkFileIsXml(fileName);

			if (isXmlFile.Value == true)
			{
				// xml data as text
				string xmlStr = NLFiles.LoadTextFile(fileName, null, NLFiles.DEFAULT_WINDOWS_ENCODING);
				// The text is read with NLFiles.DEFAULT_WINDOWS_ENCODING. The string overload can
				// still detect Base64 content.
				return Deserialize(xmlStr, o);
			}
			else
			{
				// raw binary data
				byte[] bytes = NLFiles.LoadBytesFile(fileName);
				// Raw bytes go through the byte overload, which unpacks them before parsing.
				return Deserialize(bytes, o);
			}
		}

		public bool SaveXml(string fileName, Encoding enc=null)
		{
			if (string.IsNullOrEmpty(fileName)) return false;
			// Writes the plain XML text of the last Serialize, using the given encoding or
			// NLFiles' default when null.
			return NLFiles.SaveFile(fileName, GetXml(true), enc);
		}

		public bool SaveBinary(string fileName)
		{
			if (string.IsNullOrEmpty(fileName)) return false;
			// Writes the packed bytes of GetXmlZipped, which DeserializeFile reads back through
			// its binary path.
			return NLFiles.SaveBytesFile(fileName, GetXmlZipped());
		}
	}
}
