/*
 * Reads values back out of a byte buffer by moving one cursor, loadPos, forward through it: one
 * primitive, array, string, drawing struct or nested object at a time. Each fixed-size reader
 * checks that a byte remains, decodes with BitConverter in the machine's byte order and advances
 * by the type's width. Nullable values start with a flag byte that LoadNULL consumes, and
 * variable-length ones then carry a length header read by LoadArrayHeader. loadValue ties these
 * together for reflection-driven loading: it picks a reader from the field's type name and stores
 * the result through the field. Values must be read in exactly the order they were written, since
 * the stream marks no boundaries.
 */
using System;
using System.Collections;

using System.Drawing;
using System.IO;
using System.Text;

namespace ZalviTo.DalsanoSerializer
{
    /// <summary>
    ///   Read object data from serialized bytes
    /// </summary>
    public class VIOSLoader
    {
		#region PARAMS

		/// <summary>
		///		Static Encoding used be ALL savers
		///		This is NOT included in the saved data
		/// </summary>
		public static Encoding ENCODING = System.Text.Encoding.UTF8;
		
		
		/// <summary>
		/// The whole serialized input; the loader never copies or resizes it and only moves loadPos
		/// across it.
		/// </summary>
		private byte[] data;
		/// <summary>
		/// Index of the next unread byte. Readers advance it by the bytes they consume; it can end
		/// up past the end, and then checkData makes the fixed-size readers return defaults.
		/// </summary>
		private int loadPos;

		/// <summary>
		/// Target used by LoadThisContent when no other object is passed; it may stay null.
		/// </summary>
		private IObjectSaving iObjSave;
		
		/// <summary>
		/// 	This object retains info about object-fields and contents
		/// </summary>
		internal ObjectAccess	access;
		
		/// <summary>
		/// 	Serializer object
		/// 	Required, because ownObjects-delegates are retrieved from this reference
		/// </summary>
		internal DalsanoSerializer	Parent;
		
		
		#endregion


		#region Constructors



		/// <summary>
		///		Construct with input data, 
		///		and the object of type IObjectSaving to be loaded
		/// </summary>
		/// <param name="data">The Data to be loaded</param>
		/// <param name="parent">Reference to serializer instance</param>
		/// <param name="iObjSave">The object to be loaded</param>
		public VIOSLoader(byte[] data,
			DalsanoSerializer	parent 	= null,
			IObjectSaving 	iObjSave	= null)
		{
			this.loadPos = 0;
			
			this.data		= data;
			this.iObjSave	= iObjSave;
			this.Parent		= parent;

			// access is fetched from the parent only when both a parent and a target are given;
			// otherwise it stays null.
			if (Parent != null && iObjSave != null) {
				access = Parent.GetLoadAccess(iObjSave);
			}
		}
		
		/// <summary>
		/// 	Load serialized data from a file
		/// </summary>
		/// <param name="fileName">The full path to the file</param>
		/// <param name="iObjSave">The object to be loaded</param>
		public VIOSLoader(string fileName, IObjectSaving iObjSave = null)
        {
        	// This constructor leaves Parent and access null, so byte counting and debug output
        	// are skipped, and LoadThisContent, which needs Parent, cannot be used on this
        	// instance.
        	loadPos = 0;
			this.iObjSave	= iObjSave;
        	
        	// The whole file is read into memory at once, with the array sized from the stream
        	// length.
        	FileStream fa = new FileStream(fileName,FileMode.Open,FileAccess.Read);

        	data = new byte[fa.Length];
   			fa.Position = 0;
   			fa.Read(data,0,data.Length);
   			fa.Close();
   			fa.Dispose();
        }
		
		#endregion

		#region Properties
		
		public override string ToString()
		{
			// Reports -1 as the length when no data is held.
			return string.Format("Data={0}, LoadPtr={1}", data != null ? data.Length : -1, this.loadPos);
		}
		
		/// <summary>
		/// Together with SetLoadPtr, this lets a caller record the cursor and later rewind to it,
		/// for example to read a value again.
		/// </summary>
		internal int LoadPtr { get { return loadPos; } }
		internal void SetLoadPtr(int ptr) { this.loadPos = ptr; }
		
		/// <summary>
		/// Notifies the parent after reads so it can track progress; with no parent this does
		/// nothing. Nested readers each call it, so one composite read reports several times.
		/// </summary>
		private void countBytes()
		{
			if (Parent == null)
				return;
			
			Parent.UpdateByteCounter_Load();
		}
		
		#endregion
		
		
		#region Public Area
		
		/// <summary>
		///		Load array-header
		///		There reason for using this, ist to include multiple arrays in the same data
		///		and/or to be able to process incomplete/corrupt data
		///		The array-header-length should detail the remaining/continous array length
		///		It will define if the saved array contained any data
		///		return type 0 indicates error
		/// </summary>
		/// <returns></returns>
		public int LoadArrayHeader()
		{
			// Layout: one type byte giving the width of the length field (1, 2 or 4), then the
			// length in that many bytes. Example: bytes 02 10 00 give width 2 and, on a
			// little-endian machine, length 16, and move the cursor 3 bytes. Any other type byte
			// leaves the result at -1, which callers treat as no array.
			int header = -1;

            // A missing buffer yields 0, which differs from the -1 returned for an unknown type
            // byte.
            if (data == null)
				return 0;
			
			byte headerType	= data[loadPos];
			loadPos++;
			
			switch (headerType)
			{
				case 1:
					header = data[loadPos];
					break;
				case 2:
					header = BitConverter.ToUInt16(data, loadPos);
					break;
				case 4:
					header = BitConverter.ToInt32(data, loadPos);
					break;
			}
			// The cursor skips the width even for an unknown type byte, so type 0 consumes only
			// the type byte itself.
			loadPos += headerType;

            return header;
		}
		

        /// <summary>
        /// reads an array-header at the given position without moving the loader
        /// </summary>
        /// <param name="data"></param>
        /// <param name="pos"></param>
        /// <returns></returns>
        public static int ReadArrayHeader(byte[] data, int pos)
        {
            // Same decoding as LoadArrayHeader, but pos is a local copy, so no loader's cursor
            // moves.
            int header = -1;

            if (data == null)
                return 0;

            byte headerType = data[pos];
            pos++;

            switch (headerType)
            {
                case 1:
                    header = data[pos];
                    break;
                case 2:
                    header = BitConverter.ToUInt16(data, pos);
                    break;
                case 4:
                    header = BitConverter.ToInt32(data, pos);
                    break;
            }
            // This advance stays local to the call and is not returned; a caller that needs the
            // end of the header must add 1 plus the width itself.
            pos += headerType;

            return header;
        }
		
		/// <summary>
		/// Internal Method for the Access-Klasse,
		/// to jump a relative range forman any point in the loading-data
		/// For instance, if you have a list of ints, you load the array-header, which tells the amount of items,
		/// each items is an int, and shoult be read in direct succession of call
		/// If each item is resolved via an access instance, only the first int will be read,
		/// because that instance has nu accesss to the loader
		/// The access object is registered with the current loader (the instance to be loaded atm)
		/// the loader can read headers and determin how many ints are in the array
		/// When it reads a single int, the read() starts where the knownaddress (after the array-header)
		/// is defined, EVEN IF THE ACCESS iNSTANCE REQUESTED  THE CORRESPONDING BYTES BEFORE THE CURRENT POINT IN THE STREAM
		/// This method instructs the loader to jump from any point in the stream.
		/// </summary>
		/// <param name="relative">The relative position</param>
		internal void __CHANGE_LOADER_POS(int relative)
		{
			// There is no bounds check. A negative value rewinds, and a jump past the end makes
			// later fixed-size reads return defaults.
			this.loadPos += relative;
		}
		
		#endregion
		
		#region Protected Area
		
		private bool checkData()
		{
			// This only proves that one byte remains. Multi-byte readers rely on BitConverter
			// throwing ArgumentException when fewer than their width remain.
			if (this.loadPos >= this.data.Length)
				return false;
			return true;
		}
		
		private bool fitsRemaining(int count)
		{
			// Max keeps the remainder at zero once the cursor has run past the end, so any
			// positive count fails. The comparison is against the element count, which bounds how
			// large an array a header can cause to be allocated.
			return count <= Math.Max(0, this.data.Length - this.loadPos);
		}
		
		#endregion
		

		
		#region THIS-SECTION
		public IObjectSaving LoadThisContent(IObjectSaving iObjSave = null)
		{
			// A passed object replaces the stored target and remains the target for later calls.
			if (iObjSave != null)
				this.iObjSave = iObjSave;
				
			// Requires Parent, because the restoring itself is done by the serializer.
			Parent.RestoreObject(this.iObjSave);
			return this.iObjSave;
		}
		
		#endregion
		
		//------------------------
		#region LoadObject Section
		//------------------------
		
		/// <summary>
		/// Load an object to a pre initialized parameter
		/// If the object IS initialized at all
		/// </summary>
		/// <param name="obj"></param>
		public IObjectSaving Load(IObjectSaving obj)
		{
			// Every nested object is preceded by a flag byte. If that byte marks null, nothing
			// more is read and null is returned instead of the passed instance.
			if (LoadNULL()) {
				obj = null;
				return obj;
			}
			
			// The object reads its own fields from this loader, so it must read them in the same
			// order it wrote them.
			obj.ReadObjectBytes(this);
			this.countBytes();
			return obj;
		}

        public bool LoadNULL()
        {
            // This always consumes one byte, whatever its value, so a caller that gets false is
            // already positioned after the flag.
            countBytes();
            if (Load_BYTE() == DalsanoSerializer.FLAG_IS_NULL)
                return true;

            return false;
        }

        public bool LoadSpace()
        {
            // Skips a length-prefixed block without decoding it: the header gives a byte count and
            // the cursor jumps past it. Example: header 01 05 moves the cursor 2 + 5 = 7 bytes. A
            // zero or unknown header returns false after consuming only the header.
            int size = LoadArrayHeader();
            if (size <= 0)
                return false;

            loadPos += size;
            countBytes();
            return true;
        }

		#region LoadArray Section

		public bool[] Load_BOOLS()
		{
			// This array layout is shared by the array readers below: null flag byte, length
			// header, then the elements back to back, each read by the matching single-value
			// reader.
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			// A -1 from an unknown header type gives null, whereas a header of 0 gives an empty
			// array.
			if (header < 0)
				return null;
			
			// Rejects a header that claims more elements than there are bytes left, before the
			// array is allocated.
			if (!fitsRemaining(header))
				return null;
			bool[] myValue = new bool[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_BOOL();
			
			this.countBytes();
			return myValue;
		}
		
		public byte[] Load_BYTES()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			// Bytes are copied straight from the buffer and the cursor is advanced once, instead
			// of calling Load_BYTE per element.
			byte[] myValue = new byte[header];
			for (int i = 0; i < header; i++)
				myValue[i] = data[loadPos + i];
			
			loadPos += header;
			this.countBytes();
			return myValue;
		}
		
		public sbyte[] Load_SBYTES()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			sbyte[] myValue = new sbyte[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_SBYTE();
			
			this.countBytes();
			return myValue;
		}
		
		public short[] Load_SHORTS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			short[] myValue = new short[header];
			// Each element takes 2 bytes, so a header of 3 is followed by 6 bytes of data.
			for (int i = 0; i < header; i++)
				myValue[i] = Load_SHORT();
			
			this.countBytes();
			return myValue;
		}

		public ushort[] Load_USHORTS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			ushort[] myValue = new ushort[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_USHORT();
			
			this.countBytes();
			return myValue;
		}

		public int[] Load_INTS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			int[] myValue = new int[header];
			for (int i = 0; i < header; i++)
				myValue[i]= Load_INT();
			
			this.countBytes();
			return myValue;
		}

		public uint[] Load_UINTS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			uint[] myValue= new uint[header];
			for (int i = 0; i < header; i++)
				myValue[i]= Load_UINT();
			
			this.countBytes();
			return myValue;
		}

		public long[] Load_LONGS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			long[] myValue = new long[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_LONG();
			
			this.countBytes();
			return myValue;
		}

		public ulong[] Load_ULONGS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			ulong[] myValue = new ulong[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_ULONG();
			
			this.countBytes();
			return myValue;
		}

		public float[] Load_FLOATS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			float[] myValue = new float[header];
			for (int i = 0; i < header; i++)
				myValue[i] = this.Load_FLOAT();
			
			this.countBytes();
			return myValue;
		}

		public double[] Load_DOUBLES()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			double[] myValue = new double[header];
			for (int i = 0; i < header; i++)
				myValue[i] = this.Load_DOUBLE();
			
			this.countBytes();
			return myValue;
		}

		public decimal[] Load_DECIMALS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			decimal[] myValue = new decimal[header];
			// Each element goes through Load_DECIMAL, so it takes 8 bytes, not 16.
			for (int i = 0; i < header; i++)
				myValue[i] = Load_DECIMAL();
			
			this.countBytes();
			return myValue;
		}

		public string Load_STRING()
		{
			// String layout: null flag, header holding the encoded byte count (not the character
			// count), then the bytes. Example: under UTF-8, "hé" is stored with header 01 03
			// because é takes two bytes.
			if (LoadNULL())
				return null;
			
			int header	= LoadArrayHeader();
			// A zero or unknown header yields an empty string rather than null, so null comes back
			// only when the null flag is set.
			if (header <= 0)
				return string.Empty;
			
			// Too few remaining bytes also yields an empty string, and the cursor is then left
			// just after the header.
			if (!fitsRemaining(header))
				return string.Empty;
			string myValue = ENCODING.GetString(data, loadPos, header);
			loadPos += header;
			
			this.countBytes();
			return myValue;
		}
		
		public string[] Load_STRINGS()
		{
			if (LoadNULL())
				return null;
			
			int header = LoadArrayHeader();
			if (header < 0)
				return null;
			
			if (!fitsRemaining(header))
				return null;
			// Each element carries its own null flag and header, so single entries can come back
			// null or empty.
			string[] myValue = new string[header];
			for (int i = 0; i < header; i++)
				myValue[i] = Load_STRING();
			
			this.countBytes();
			return myValue;
		}
		#endregion

		#region LOAD_ARRAYLIST SECTION
		public ArrayList Load_ARRAYLIST()
		{
			if (LoadNULL())
				return null;
			
			// Load_STRINGS reads its own null flag, so an ArrayList is stored with two flag bytes
			// before the string-array header, and its items come back as strings.
			string[] sarr = Load_STRINGS();
			
			ArrayList arr = new ArrayList(sarr);
			this.countBytes();
			return arr;
		}

		/// <summary>
		/// These ref overloads allow load code that mirrors the save code. Each returns true
		/// regardless of what was read, so a failed read shows only as a null or default value.
		/// </summary>
		public bool Load(ref bool[] myValue)
		{
			myValue = Load_BOOLS();
			return true;
		}
		public bool Load(ref byte[] myValue)
		{
			myValue = Load_BYTES();
			return true;
		}
		public bool Load(ref sbyte[] myValue)
		{
			myValue = Load_SBYTES();
			return true;
		}
		public bool Load(ref short[] myValue)
		{
			myValue = Load_SHORTS();
			return true;
		}
		public bool Load(ref ushort[] myValue)
		{
			myValue = Load_USHORTS();
			return true;
		}
		public bool Load(ref int[] myValue)
		{
			myValue = Load_INTS();
			return true;
		}
		public bool Load(ref uint[] myValue)
		{
			myValue = Load_UINTS();
			return true;
		}
		public bool Load(ref long[] myValue)
		{
			myValue = Load_LONGS();
			return true;
		}
		public bool Load(ref ulong[] myValue)
		{
			myValue = Load_ULONGS();
			return true;
		}
		public bool Load(ref float[] myValue)
		{
			myValue = Load_FLOATS();
			return true;
		}
		public bool Load(ref double[] myValue)
		{
			myValue = Load_DOUBLES();
			return true;
		}
		public bool Load(ref decimal[] myValue)
		{
			myValue = Load_DECIMALS();
			return true;
		}
		public bool Load(ref string[] myValue)
		{
			myValue = Load_STRINGS();
			return true;
		}
		
		public bool Load(ref ArrayList myValue)
		{
			myValue = Load_ARRAYLIST();
			return true;
		}
		#endregion
		
		#region LOAD_FIELD SECTION
		public bool Load_BOOL()
		{
			// Any nonzero byte is true. Past the end, false is returned and the cursor does not
			// move.
			if (!checkData())
				return false;

			bool myValue= false;
			if (this.data[loadPos] > 0)
				myValue = true;
			
			loadPos += 1;
			this.countBytes();
			return myValue;
		}
		
		public ushort Load_USHORT()
		{
			if (!checkData())
				return 0;
			
			// Reads two bytes; if only one byte is left, BitConverter throws instead of returning.
			ushort myValue = BitConverter.ToUInt16(data, loadPos);
			loadPos	+= 2;
			
			this.countBytes();
			return myValue;
		}

		public short Load_SHORT()
		{
			if (!checkData())
				return 0;
			
			short myValue = BitConverter.ToInt16(data, loadPos);
			loadPos += 2;
			
			this.countBytes();
			return myValue;
		}

		public byte Load_BYTE()
		{
			if (!checkData())
				return 0;
			
			byte myValue = this.data[loadPos];
			loadPos += 1;
			
			this.countBytes();
			return myValue;
		}

		public sbyte Load_SBYTE()
		{
			if (!checkData())
				return 0;

			// The cast reinterprets the bit pattern, so 0xFF becomes -1.
			sbyte myValue = (sbyte) this.data[loadPos];
			loadPos += 1;
			
			this.countBytes();
			return myValue;
		}
		
		public int Load_INT()
		{
			if (!checkData())
				return 0;
			
			// Example: bytes 2C 01 00 00 give 300 on a little-endian machine.
			int myValue = BitConverter.ToInt32(data, loadPos);
			this.loadPos += 4;

			this.countBytes();
			return myValue;
		}
		
		public uint Load_UINT()
		{
			if (!checkData())
				return 0;
			
			uint myValue = BitConverter.ToUInt32(data, loadPos);
			loadPos	+= 4;
			
			this.countBytes();
			return myValue;
		}

		public long Load_LONG()
		{
			if (!checkData())
				return 0;
			
			long myValue = BitConverter.ToInt64(data, loadPos);
			loadPos	+= 8;
			
			this.countBytes();
			return myValue;
		}

		public ulong Load_ULONG()
		{
			if (!checkData())
				return 0;
			
			ulong myValue = BitConverter.ToUInt64(data, loadPos);
			loadPos	+= 8;
			
			this.countBytes();
			return myValue;
		}

		public float Load_FLOAT()
		{
			if (!checkData())
				return 0;
			
			float myValue = BitConverter.ToSingle(data, loadPos);
			loadPos	+= 4;
			
			this.countBytes();
			return myValue;
		}

		public double Load_DOUBLE()
		{
			if (!checkData())
				return 0;
			
			double myValue = BitConverter.ToDouble(data, loadPos);
			loadPos	+= 8;
			
			this.countBytes();
			return myValue;
		}
		
		public decimal Load_DECIMAL()
        {
            if (!checkData())
                return 0;

            // Decimals are read as 8-byte doubles and converted, so the data holds no precision
            // beyond a double. The conversion throws OverflowException for NaN, infinity or
            // magnitudes beyond decimal's range.
            double myValue = BitConverter.ToDouble(data, loadPos);
            loadPos += 8;

            this.countBytes();
            return (decimal)myValue;
        }
		
		public DateTime Load_DATETIME()
		{
			if (!checkData())
				return DateTime.MinValue;
			
			// The value is a tick count of 100-nanosecond units, and the DateTime has unspecified
			// kind. A count outside DateTime's range makes the constructor throw. Load_LONG also
			// reports to countBytes, so this read is counted twice.
			long rawTicks = Load_LONG();
			
			DateTime dt = new DateTime(rawTicks);

			this.countBytes();
			return dt;
		}
		
		public bool Load(ref string myValue)
		{
			myValue = Load_STRING();
			return true;
		}
		public bool Load(ref bool myValue)
		{
			myValue = Load_BOOL();
			return true;
		}
		public bool Load(ref ushort myValue)
		{
			myValue = Load_USHORT();
			return true;
		}
		public bool Load(ref short myValue)
		{
			myValue = Load_SHORT();
			return true;
		}
		public bool Load(ref byte myValue)
		{
			myValue = Load_BYTE();
			return true;
		}
		public bool Load(ref sbyte myValue)
		{
			myValue = Load_SBYTE();
			return true;
		}
		public bool Load(ref int myValue)
		{
			myValue = Load_INT();
			return true;
		}
		public bool Load(ref uint myValue)
		{
			myValue = Load_UINT();
			return true;
		}
		public bool Load(ref long myValue)
		{
			myValue = Load_LONG();
			return true;
		}
		public bool Load(ref ulong myValue)
		{
			myValue = Load_ULONG();
			return true;
		}
		public bool Load(ref float myValue)
		{
			myValue = Load_FLOAT();
			return true;
		}
		public bool Load(ref double myValue)
		{
			myValue = Load_DOUBLE();
			return true;
		}
		public bool Load(ref decimal myValue)
		{
			myValue = Load_DECIMAL();
			return true;
		}
		public bool Load(ref DateTime myValue)
		{
			myValue = Load_DATETIME();
			return true;
		}

		#endregion

		#region LOAD_GDI SECTION
		public Point Load_POINT()
		{
			if (!checkData())
				return Point.Empty;
			
			Point p;

			// Drawing structs are stored as their components in declaration order with no null
			// flag, so a Point takes two 4-byte ints, 8 bytes.
			p = new Point();
			p.X = Load_INT();
			p.Y = Load_INT();
			
			this.countBytes();
			return p;
		}

		public PointF Load_POINTF()
		{
			if (!checkData())
				return PointF.Empty;
			
			PointF p;

			p = new PointF();
			p.X = Load_FLOAT();
			p.Y = Load_FLOAT();
			
			this.countBytes();
			return p;
		}

		public Size Load_SIZE()
		{
			if (!checkData())
				return Size.Empty;
			
			Size s;

			s = new Size();
			s.Width	= Load_INT();
			s.Height = Load_INT();
			
			this.countBytes();
			return s;
		}

		public SizeF Load_SIZEF()
		{
			if (!checkData())
				return SizeF.Empty;
			
			SizeF s;

			s = new SizeF();
			s.Width	= Load_FLOAT();
			s.Height = Load_FLOAT();
			
			this.countBytes();
			return s;
		}

		public Rectangle Load_RECTANGLE()
		{
			if (!checkData())
				return Rectangle.Empty;
			
			Rectangle r;

			r = new Rectangle();
			// The order is X, Y, Width, Height: 16 bytes in all.
			r.X	= Load_INT();
			r.Y = Load_INT();
			r.Width	= Load_INT();
			r.Height = Load_INT();
			
			this.countBytes();
			return r;
		}

		public RectangleF Load_RECTANGLEF()
		{
			if (!checkData())
				return (RectangleF) Rectangle.Empty;
			
			RectangleF r;

			r = new RectangleF();
			r.X	= Load_FLOAT();
			r.Y = Load_FLOAT();
			r.Width	= Load_FLOAT();
			r.Height = Load_FLOAT();
			
			this.countBytes();
			return r;
		}
		
		public Color Load_COLOR()
		{
			// Returns black when no byte remains.
			if (!checkData())
				return Color.Black;
			
			// The 4-byte int is taken as packed ARGB with alpha in the top byte, so 0xFFFF0000
			// gives opaque red.
			return Color.FromArgb(Load_INT());
		}

		public bool Load(ref Point myValue)
		{
			myValue = Load_POINT();
			return true;
		}
		public bool Load(ref PointF myValue)
		{
			myValue = Load_POINTF();
			return true;
		}
		public bool Load(ref Size myValue)
		{
			myValue = Load_SIZE();
			return true;
		}
		public bool Load(ref SizeF myValue)
		{
			myValue = Load_SIZEF();
			return true;
		}
		public bool Load(ref Rectangle myValue)
		{
			myValue = Load_RECTANGLE();
			return true;
		}
		public bool Load(ref RectangleF myValue)
		{
			myValue = Load_RECTANGLEF();
			return true;
		}
		public bool Load(ref Color myValue)
		{
			myValue = Load_COLOR();
			return true;
		}

		#endregion

		#endregion
		
		private void addDebugLoad(string text, params object[] args)
		{
			// Debug output goes only to the parent; without one it is dropped.
			if (Parent == null)
				return;
			Parent.addDebug(text, args);			
		}
		
		
		/// <summary>
		/// Reads one field's value based on the field's declared type and assigns it to obj through
		/// the field. Returns false for null input or an unresolved type, leaving the field
		/// untouched. savedMapType, the type name recorded in the data, is used for the mismatch
		/// check.
		/// </summary>
		internal bool loadValue(VIOS_Field field, object obj, string savedMapType)
		{	
			if (obj == null || field == null)
				return false;
			
			var myType = savedMapType;
			Type realType = null;
			var sLoader = this;
			
			if (field != null)
			{
				// The field's type wins over the saved name for choosing the reader.
				myType 				= field.DataType.FullName;
				realType 			= field.DataType;
			}
			
			if (realType == null)
				realType = Type.GetType(myType);

			object myObj = null;
			
			// Names match when they are equal or when the field's full name ends with the saved
			// one, for example saved "Int32" against "System.Int32". A mismatch is reported unless
			// ENGINE__IGNORE_LOAD_TYPE_EXCEPTIONS is set, in which case loading continues with the
			// field's type.
			if (!string.Equals(savedMapType, myType) && !myType.EndsWith(savedMapType))
			{
				if (!DalsanoSerializer.ENGINE__IGNORE_LOAD_TYPE_EXCEPTIONS)
					DalsanoSerializer.viosException("loadValue#974", null, "Bad item type (saved:[{0}]#{3} load:[{1}]#{4} field:[{2}])", 
						savedMapType, myType, field != null ? field.ToString() : "NULL",
						savedMapType.ToLower().GetHashCode(),
						myType.ToLower().GetHashCode());
			}


			// The switch key is the lower-cased short type name: System.Int32 gives "int32", int[]
			// gives "int32[]", System.Drawing.Point gives "point".
			string type = realType.Name.ToLower();
			// A field of type object reaches the object case below, which reads nothing and leaves
			// the value null; realType is changed here but that path does not use it.
			if (type == "object") {
				try
				{
					realType = typeof(IObjectSaving);
				}
				catch (System.Exception e)
				{
					if (Parent != null)
						Parent.addDebug("ERR: BAD SAVEDMAPTYPE: my_type=[{0}], saved=[{1}] EX={2}", type, savedMapType, e.Message);
				}
			}
			
			// Enums are read as their underlying integer type. For example, an enum based on byte
			// takes the "byte" case and consumes one byte.
			if (field.IsEnum) {
				type = Enum.GetUnderlyingType(field.DataType).Name.ToLower();
			}

			// The start of this value, kept only for the debug range.
			int prePos = loadPos;


			switch (type)
			{
				#region object
				case "object":
					break;
				#endregion

				#region bool
				case "bool":
				case "boolean":
					myObj = sLoader.Load_BOOL();
					break;
				#endregion
			
				#region byte
				case "byte":
					myObj = sLoader.Load_BYTE();
					break;
				// The Name of SByte lower-cases to "sbyte"; the byte is reinterpreted, so 200
				// becomes -56.
				case "sbyte":
					myObj = (sbyte) sLoader.Load_BYTE();
					break;
				#endregion
			
				#region char
				// A char is stored as one 2-byte UTF-16 code unit.
				case "char":
					myObj = (char)sLoader.Load_USHORT();
					break;
				#endregion
			
				#region int
				case "int":
				case "int32":
					myObj = sLoader.Load_INT();
					break;
				case "uint":
				case "uint32":
					myObj = sLoader.Load_UINT();
					break;
				case "int64":
				case "long":
					myObj = sLoader.Load_LONG();
					break;
				case "uint64":
				case "ulong":
					myObj = sLoader.Load_ULONG();
					break;
				case "int16":
					myObj = sLoader.Load_SHORT();
					break;
				case "uint16":
					myObj = sLoader.Load_USHORT();
					break;
				#endregion
				
				#region float
				case "float":
				case "single":
					myObj = sLoader.Load_FLOAT();
					break;
				case "double":
					myObj = sLoader.Load_DOUBLE();
					break;
				case "decimal":
					myObj = sLoader.Load_DECIMAL();
					break;
				#endregion

				#region DateTime
				case "datetime":
					myObj = sLoader.Load_DATETIME();
					break;
				#endregion
			
				#region string
				case "string":
					myObj = sLoader.Load_STRING();
					break;

				case "string[]":
					myObj = sLoader.Load_STRINGS();
					break;
				#endregion
				
				#region GDI
				case "point":
					myObj = sLoader.Load_POINT();
					break;
				case "pointf":
					myObj = sLoader.Load_POINTF();
					break;
				case "size":
					myObj = sLoader.Load_SIZE();
					break;
				case "sizef":
					myObj = sLoader.Load_SIZEF();
					break;
				case "rectangle":
					myObj = sLoader.Load_RECTANGLE();
					break;
				case "rectanglef":
					myObj = sLoader.Load_RECTANGLEF();
					break;
					
				case "color":
					myObj = sLoader.Load_COLOR();
					break;
				#endregion
			
				#region ArrayList
				case "arraylist":
					myObj = sLoader.Load_ARRAYLIST();
					break;
				#endregion
				
				#region Arrays
				case "bool[]":
				case "boolean[]":
					myObj = sLoader.Load_BOOLS();
					break;
				case "byte[]":
					myObj = sLoader.Load_BYTES();
					break;
				case "sbyte[]":
					myObj = sLoader.Load_SBYTES();
					break;
				case "short[]":
				case "int16[]":
					myObj = sLoader.Load_SHORTS();
					break;
				case "ushort[]":
				case "uint16[]":
					myObj = sLoader.Load_USHORTS();
					break;
				case "int[]":
				case "int32[]":
					myObj = sLoader.Load_INTS();
					break;
				case "uint[]":
				case "uint32[]":
					myObj = sLoader.Load_UINTS();
					break;
				case "long[]":
				case "int64[]":
					myObj = sLoader.Load_LONGS();
					break;
				case "ulong[]":
				case "uint64[]":
					myObj = sLoader.Load_ULONGS();
					break;
				case "float[]":
				case "single[]":
					myObj = sLoader.Load_FLOATS();
					break;
				case "double[]":
					myObj = sLoader.Load_DOUBLES();
					break;
				case "decimal[]":
					myObj = sLoader.Load_DECIMALS();
					break;
				#endregion

				// Any other type is a nested object. A null flag byte comes first, then either a
				// registered custom loader or the object's own ReadObjectBytes reads the rest.
				default:
					bool done = false;
					if (LoadNULL())
					{
						myObj = null;
						done = true;
					}

					//##################################  OWN OBJECT LIST #################################
					if (!done && Parent != null)
					{
						var ol = Parent.ownObjects;
						
						if (ol != null)
						{
							// Registered loaders are matched by exact type, so a subclass of a
							// registered type does not match. The delegate gets the loader
							// positioned just after the null flag.
							var oi = ol.Find(delegate(OwnObjectItem s) { return s.ObjType == realType; });
							
							if (oi != null)
							{
								myObj = oi.ObjLoader( this );
								done = true;
							}
						}
					}
					//----------------------------------------------------------------------------------

					
					object cObj;
					if (!done)
					{
						cObj = null;
						try
						{
							// The type needs a public parameterless constructor. If creation
							// fails, the failure is logged with the field name and rethrown
							// wrapped, so it reaches the caller.
							cObj = Activator.CreateInstance( realType );
						}
						catch (Exception e)
						{
							if (Parent != null)
								Parent.addDebug("LOAD_EXCEPTION: [{0}], type={1}, ex={2}", field.VarName, realType.FullName, e.Message); 
							
							throw new Exception(string.Format("NO PARAMETERLESS C_TOR DEFINED FOR [{0}]", realType.FullName), e);
						}
						
						// An instance that does not implement IObjectSaving cannot read itself, so
						// it falls through to the unresolved case below.
						IObjectSaving writer = cObj as IObjectSaving;
						if (writer != null)
						{
							writer.ReadObjectBytes(sLoader);
							myObj = writer;
							done = true;
						}
					}
					
					
					// The type is reported to the parent as unresolved and false is returned. The
					// null flag has already been consumed, so the cursor is not back at the
					// value's start.
					if (!done) {
						if (Parent != null)
							Parent.addResolveError(true, realType.FullName);
						return false;
					}
					break;
			}
			
			// Only the first 80 characters of the value's text are logged.
			var dstr = myObj == null ? "<NULL>" : NLTexts.StringCut(myObj.ToString(), 80, " ...", false);
			
			if (DalsanoSerializer.ENGINE__ENABLE_DEBUGGING)
				this.addDebugLoad("READ  [{0:0000000}-{1:0000000}] [{2}] {3}: [{4}]", prePos, loadPos, field.VarName, field.VarType, dstr);

			// SetValue runs even when myObj is null, so a set null flag or an object-typed field
			// clears the field.
			if (field != null) {
				field.SetValue(obj, myObj);
			}
			
			return true;
		}
		
	}
}
