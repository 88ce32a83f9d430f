/*
 * Builds a binary image of values in an in-memory stream by appending each one in a fixed layout:
 * fixed-width numbers in the machine's byte order, one flag byte before nullable values, and a
 * length header before strings and arrays. The scalar, drawing and array overloads of Save write
 * directly. saveValue reads one described field from an owner object, picks an overload from the
 * lowercased type name, and otherwise falls back to saveObject for registered custom savers or
 * IObjectSaving objects. When a parent serializer is attached, the saver uses its byte counter,
 * member table, custom-saver list and debug log, and records where each field begins. Finish or
 * __Finish returns the accumulated bytes and by default disposes the stream, so all writes must
 * come before it.
 */
namespace ZalviTo.DalsanoSerializer
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Text;
    /// <summary>
    /// One instance owns one buffer. A saver without a parent writes the same byte layout, but it
    /// skips byte counting, member-table recording, custom savers and debug output.
    /// </summary>
    public class VIOSSaver
    {
        /// <summary>
        /// Every write appends here, and SavePtr and the debug offsets read its length as the
        /// current position.
        /// </summary>
        private MemoryStream ms;
        /// <summary>
        /// Set by SetSessionMode and never cleared in this class; while it is true, the public
        /// Finish returns null and only __Finish yields the bytes.
        /// </summary>
        private bool in_session_mode;
        /// <summary>
        /// Object given at construction; SaveThisContent falls back to it when called with null.
        /// </summary>
        private IObjectSaving iObjSave;
        /// <summary>
        /// Filled only when both an object and a parent are passed to the constructor; otherwise it
        /// keeps the default value Direct.
        /// </summary>
        internal ObjectAccess access;
        /// <summary>
        /// When this is null, byte counting, member-table recording, custom savers and debug output
        /// are all skipped.
        /// </summary>
        internal DalsanoSerializer Parent;
        /// <summary>
        /// Shared by every instance and publicly assignable; header counts for strings are byte
        /// counts in this encoding, so changing it changes the output of all savers.
        /// </summary>
        public static Encoding ENCODING = Encoding.UTF8;

        /// <summary>
        /// Writes the size in the fewest of 1, 2 or 4 bytes (machine byte order), behind one byte
        /// that gives that width. For example, 5 gives [1, 5]; 300 gives [2, 0x2C, 0x01] on a
        /// little-endian machine; 70000 gives width byte 4 followed by four bytes. Every int falls
        /// into one of the branches, so buffer2 is always set before it is copied.
        /// </summary>
        public static byte[] CreateArrayHeader(int sizeOfArray)
        {
            byte[] buffer2 = null;
            if (sizeOfArray <= 0xff)
            {
                buffer2 = new byte[1];
                buffer2[0] = (byte)sizeOfArray;
            }
            else if (sizeOfArray <= 0xffff)
            {
                buffer2 = BitConverter.GetBytes((ushort)sizeOfArray);
            }
            else if (sizeOfArray <= 0x7fffffff)
            {
                buffer2 = BitConverter.GetBytes(sizeOfArray);
            }
            byte[] buffer = new byte[buffer2.Length + 1];
            buffer[0] = (byte)buffer2.Length;
            for (int i = 0; i < buffer2.Length; i++)
            {
                buffer[i + 1] = buffer2[i];
            }
            return buffer;
        }

        /// <summary>
        /// Returns null in session mode and leaves the stream open; otherwise it hands off to
        /// __Finish.
        /// </summary>
        public byte[] Finish(bool close = true)
        {
            if (this.in_session_mode)
            {
                return null;
            }
            return this.__Finish(close);
        }

        /// <summary>
        /// ToArray copies the whole buffer regardless of the current position. With close true the
        /// stream is disposed, and any later Save on this instance throws ObjectDisposedException.
        /// </summary>
        internal byte[] __Finish(bool close = true)
        {
            byte[] buffer = this.ms.ToArray();
            if (close)
            {
                this.ms.Dispose();
            }
            return buffer;
        }

        /// <summary>
        /// Returns the live buffer, not a copy, so writes made through it land in the same output.
        /// </summary>
        public MemoryStream GetStream()
        {
            return this.ms;
        }

        /// <summary>
        /// Null is treated as an empty array, so nothing is written and no header is added.
        /// </summary>
        private void msWrite(byte[] data)
        {
            if (data == null)
            {
                data = new byte[0];
            }
            this.ms.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Null and empty data both produce only the zero-size header [1, 0]; otherwise the header
        /// is followed by the data bytes.
        /// </summary>
        private void msWriteWithHeader(byte[] data)
        {
            byte[] buffer = null;
            if ((data == null) || (data.Length == 0))
            {
                buffer = CreateArrayHeader(0);
                this.ms.Write(buffer, 0, buffer.Length);
            }
            else
            {
                buffer = CreateArrayHeader(data.Length);
                this.ms.Write(buffer, 0, buffer.Length);
                this.ms.Write(data, 0, data.Length);
            }
        }

        public override string ToString()
        {
            return string.Format("SIZE={0}, SessionMode={1}", this.ms.Length, this.in_session_mode);
        }

        /// <summary>
        /// Offset at which the next value will start, given as an int.
        /// </summary>
        internal int SavePtr
        {
            get
            {
                return ((int)this.ms.Length);
            }
        }

        /// <summary>
        /// Switches to session mode; see Finish for its effect.
        /// </summary>
        internal void SetSessionMode()
        {
            this.in_session_mode = true;
        }

        /// <summary>
        /// Starts with an empty buffer. The parent is asked for the access mode only when both
        /// arguments are non-null.
        /// </summary>
        public VIOSSaver(IObjectSaving obj = null, DalsanoSerializer parent = null)
        {
            this.iObjSave = obj;
            this.Parent = parent;
            this.ms = new MemoryStream();
            if ((obj != null) && (parent != null))
            {
                this.access = parent.GetLoadAccess(obj);
            }
        }

        /// <summary>
        /// Returns an empty string on success and an exception message on failure, because any
        /// exception inside the try is caught. The object produces its bytes through
        /// WriteObjectBytes(null), and the returned array is written in one call. FileMode.Create
        /// truncates an existing file when overwrite is true.
        /// </summary>
        public static string SaveFile(string fileName, IObjectSaving obj, bool overwrite = true)
        {
            if (obj == null)
            {
                return "Object is null!";
            }
            FileStream stream = null;
            try
            {
                // Cleared before each attempt.
                DalsanoSerializer.ENGINE_EXCEPTION = null;
                if (!overwrite && File.Exists(fileName))
                {
                    return "File already exists!";
                }
                stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
                byte[] buffer = obj.WriteObjectBytes(null);
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
                stream.Dispose();
            }
            catch (Exception exception)
            {
                // stream is still null when the failure happens before the file is opened; the
                // empty catch swallows that second error so the first message is returned.
                try
                {
                    stream.Close();
                    stream.Dispose();
                }
                catch
                {
                }
                return exception.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Needs a parent serializer, and viosException is called without one. A null argument
        /// falls back to the object given at construction, and the parent's AddObject result is
        /// returned.
        /// </summary>
        public bool SaveThisContent(IObjectSaving iObj)
        {
            if (this.Parent == null)
            {
                DalsanoSerializer.viosException("SaveThisContent#224", null, "This feature can be used in Begin/End serialization mode only!", new object[0]);
            }
            if (iObj == null)
            {
                iObj = this.iObjSave;
            }
            return this.Parent.AddObject(iObj);
        }

        /// <summary>
        /// Writes exactly one flag byte either way and returns true when obj is null, so callers
        /// stop writing after a true result.
        /// </summary>
        public bool SaveNULL(object obj)
        {
            if (obj != null)
            {
                this.ms.WriteByte(DalsanoSerializer.FLAG_IS_NOT_NULL);
                return false;
            }
            this.ms.WriteByte(DalsanoSerializer.FLAG_IS_NULL);
            return true;
        }

        /// <summary>
        /// Most Save overloads call this first, and composite values call it again through their
        /// parts, so saving one Point triggers three updates.
        /// </summary>
        private void countBytes()
        {
            if (this.Parent != null)
            {
                this.Parent.UpdateByteCounter_Save();
            }
        }

        /// <summary>
        /// The layout is not-null flag, length header, then the encoded bytes, so the header counts
        /// bytes, not characters: "é" in UTF-8 gives the flag, [1, 2] and two bytes. An empty
        /// string writes the flag plus [1, 0] and is told apart from null by the flag. Returns
        /// false only for null, after writing the null flag and without counting bytes.
        /// </summary>
        public bool Save(string text)
        {
            if (this.SaveNULL(text))
            {
                return false;
            }
            this.countBytes();
            byte[] data = ENCODING.GetBytes(text);
            this.msWriteWithHeader(data);
            return true;
        }

        /// <summary>
        /// Stored as one byte, 1 for true and 0 for false, with no null flag.
        /// </summary>
        public bool Save(bool num)
        {
            this.countBytes();
            this.ms.WriteByte(num ? ((byte)1) : ((byte)0));
            return true;
        }

        public bool Save(byte num)
        {
            this.countBytes();
            this.ms.WriteByte(num);
            return true;
        }

        /// <summary>
        /// Fixed-width numbers get no flag or header. They take 2 bytes here and for short, 4 for
        /// int and uint, and 8 for long and ulong, each in the machine's byte order from
        /// BitConverter.
        /// </summary>
        public bool Save(ushort num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(short num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(int num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(uint num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(long num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(ulong num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Narrowed to double, so it takes 8 bytes and keeps only double precision; a value with
        /// more significant digits is rounded.
        /// </summary>
        public bool Save(decimal num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes((double)num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Takes 4 bytes; the double overload below takes 8.
        /// </summary>
        public bool Save(float num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        public bool Save(double num)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(num);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Only Ticks is kept, as 8 bytes, so the DateTimeKind is not stored.
        /// </summary>
        public bool Save(DateTime dateTime)
        {
            this.countBytes();
            byte[] bytes = BitConverter.GetBytes(dateTime.Ticks);
            this.ms.Write(bytes, 0, bytes.Length);
            return true;
        }

        /// <summary>
        /// Two ints, X then Y, 8 bytes in all. The PointF, Size and SizeF overloads follow the same
        /// two-field pattern with floats or ints.
        /// </summary>
        public bool Save(Point point)
        {
            this.countBytes();
            this.Save(point.X);
            this.Save(point.Y);
            return true;
        }

        public bool Save(PointF point)
        {
            this.countBytes();
            this.Save(point.X);
            this.Save(point.Y);
            return true;
        }

        public bool Save(Size size)
        {
            this.countBytes();
            this.Save(size.Width);
            this.Save(size.Height);
            return true;
        }

        public bool Save(SizeF size)
        {
            this.countBytes();
            this.Save(size.Width);
            this.Save(size.Height);
            return true;
        }

        /// <summary>
        /// Written in X, Y, Width, Height order, which is 16 bytes for both Rectangle and
        /// RectangleF.
        /// </summary>
        public bool Save(Rectangle rect)
        {
            this.countBytes();
            this.Save(rect.X);
            this.Save(rect.Y);
            this.Save(rect.Width);
            this.Save(rect.Height);
            return true;
        }

        public bool Save(RectangleF rect)
        {
            this.countBytes();
            this.Save(rect.X);
            this.Save(rect.Y);
            this.Save(rect.Width);
            this.Save(rect.Height);
            return true;
        }

        /// <summary>
        /// Stored as the 4-byte ARGB int, so a named color keeps only its channel values.
        /// </summary>
        public bool Save(Color color)
        {
            this.countBytes();
            this.Save(color.ToArgb());
            return true;
        }

        /// <summary>
        /// The flag comes first, and then the object writes itself into this same stream; the array
        /// returned by WriteObjectBytes is ignored. Returns true for null too.
        /// </summary>
        public bool Save(IObjectSaving obj)
        {
            this.countBytes();
            this.SaveNULL(obj);
            if (obj != null)
            {
                obj.WriteObjectBytes(this);
            }
            return true;
        }

        /// <summary>
        /// Writes a header plus countOfSpace zero bytes; for example, 3 gives [1, 3, 0, 0, 0]. Zero
        /// or a negative count writes nothing and returns false.
        /// </summary>
        public bool SaveSpace(int countOfSpace)
        {
            this.countBytes();
            if (countOfSpace > 0)
            {
                byte[] data = new byte[countOfSpace];
                this.msWriteWithHeader(data);
            }
            return (countOfSpace > 0);
        }

        /// <summary>
        /// Appends the bytes as they are, with no flag, header or byte counting, so the length has
        /// to be known from elsewhere when they are read.
        /// </summary>
        public bool SaveRawBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                bytes = new byte[0];
            }
            this.msWrite(bytes);
            return true;
        }

        /// <summary>
        /// The arrays share one layout: not-null flag, length header, then each element through its
        /// scalar overload. For example, new int[] {7, 8} gives the flag, [1, 2] and 8 bytes. Null
        /// writes only the null flag, and true is returned in both cases.
        /// </summary>
        public bool Save(bool[] bools)
        {
            this.countBytes();
            if (this.SaveNULL(bools))
            {
                return true;
            }
            this.SaveArrayHeader(bools.Length);
            foreach (bool flag in bools)
            {
                this.Save(flag);
            }
            return true;
        }

        public bool Save(int[] ints)
        {
            this.countBytes();
            if (this.SaveNULL(ints))
            {
                return true;
            }
            this.SaveArrayHeader(ints.Length);
            foreach (int num in ints)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(uint[] uints)
        {
            this.countBytes();
            if (this.SaveNULL(uints))
            {
                return true;
            }
            this.SaveArrayHeader(uints.Length);
            foreach (uint num in uints)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(long[] longs)
        {
            this.countBytes();
            if (this.SaveNULL(longs))
            {
                return true;
            }
            this.SaveArrayHeader(longs.Length);
            foreach (long num in longs)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(ulong[] ulongs)
        {
            this.countBytes();
            if (this.SaveNULL(ulongs))
            {
                return true;
            }
            this.SaveArrayHeader(ulongs.Length);
            foreach (ulong num in ulongs)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(short[] shorts)
        {
            this.countBytes();
            if (this.SaveNULL(shorts))
            {
                return true;
            }
            this.SaveArrayHeader(shorts.Length);
            foreach (short num in shorts)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(ushort[] ushorts)
        {
            this.countBytes();
            if (this.SaveNULL(ushorts))
            {
                return true;
            }
            this.SaveArrayHeader(ushorts.Length);
            foreach (ushort num in ushorts)
            {
                this.Save(num);
            }
            return true;
        }

        /// <summary>
        /// The bytes go through msWriteWithHeader in one block rather than one element at a time,
        /// but the layout is still flag, header, data.
        /// </summary>
        public bool Save(byte[] bytes)
        {
            this.countBytes();
            if (this.SaveNULL(bytes))
            {
                return true;
            }
            this.msWriteWithHeader(bytes);
            return true;
        }

        /// <summary>
        /// Each sbyte is written as one byte, as saveValue writes a single sbyte field.
        /// </summary>
        public bool Save(sbyte[] sbytes)
        {
            this.countBytes();
            if (this.SaveNULL(sbytes))
            {
                return true;
            }
            this.SaveArrayHeader(sbytes.Length);
            foreach (sbyte num in sbytes)
            {
                // The cast keeps the bit pattern, so -1 is written as 0xFF.
                this.Save((byte)num);
            }
            return true;
        }

        public bool Save(float[] floats)
        {
            this.countBytes();
            if (this.SaveNULL(floats))
            {
                return true;
            }
            this.SaveArrayHeader(floats.Length);
            foreach (float num in floats)
            {
                this.Save(num);
            }
            return true;
        }

        public bool Save(double[] doubles)
        {
            this.countBytes();
            if (this.SaveNULL(doubles))
            {
                return true;
            }
            this.SaveArrayHeader(doubles.Length);
            foreach (double num in doubles)
            {
                this.Save(num);
            }
            return true;
        }

        /// <summary>
        /// Each element goes through the decimal overload and so is stored as an 8-byte double.
        /// </summary>
        public bool Save(decimal[] decimals)
        {
            this.countBytes();
            if (this.SaveNULL(decimals))
            {
                return true;
            }
            this.SaveArrayHeader(decimals.Length);
            foreach (decimal num in decimals)
            {
                this.Save(num);
            }
            return true;
        }

        /// <summary>
        /// Each element gets its own flag from the string overload, so null entries inside the
        /// array stay null.
        /// </summary>
        public bool Save(string[] strs)
        {
            this.countBytes();
            if (this.SaveNULL(strs))
            {
                return true;
            }
            this.SaveArrayHeader(strs.Length);
            foreach (string str in strs)
            {
                this.Save(str);
            }
            return true;
        }

        /// <summary>
        /// Elements are turned into strings by NLConvs.PString and written through the string[]
        /// overload, which writes a second not-null flag. A non-null list therefore starts with two
        /// flag bytes, and the element types are not recorded.
        /// </summary>
        public bool Save(ArrayList list)
        {
            this.countBytes();
            if (this.SaveNULL(list))
            {
                return true;
            }
            string[] strs = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                strs[i] = NLConvs.PString(list[i]);
            }
            return this.Save(strs);
        }

        /// <summary>
        /// Writes only the size header, for callers that write the elements themselves.
        /// </summary>
        public bool SaveArrayHeader(int sizeOfArray)
        {
            this.msWrite(CreateArrayHeader(sizeOfArray));
            return true;
        }

        /// <summary>
        /// Tries three ways in order. A null value gets only the null flag. A value whose exact
        /// runtime type matches an item in the parent's own-object list is written by that item's
        /// ObjSaver after a flag. Otherwise an IObjectSaving value writes itself after a flag.
        /// Registered savers take precedence over IObjectSaving, and subclasses of a registered
        /// type do not match. Matched objects are added to the member table, when one exists,
        /// before their bytes are written.
        /// </summary>
        private bool saveObject(object o, VIOS_Field field)
        {
            MemberTable memTable = null;
            if ((this.Parent != null) && (this.Parent.memTable != null))
            {
                memTable = this.Parent.memTable;
            }
            bool flag = false;
            if (o == null)
            {
                this.SaveNULL(o);
                flag = true;
            }
            if (!flag && (this.Parent != null))
            {
                OwnObjectList ownObjects = this.Parent.ownObjects;
                if ((ownObjects != null) && (o != null))
                {
                    OwnObjectItem item = ownObjects.Find(s => s.ObjType == o.GetType());
                    if (item != null)
                    {
                        if (memTable != null)
                        {
                            IObjectSaving obj = o as IObjectSaving;
                            memTable.AddObject(obj, null, false);
                        }
                        if (!this.SaveNULL(o))
                        {
                            item.ObjSaver(this, o);
                        }
                        flag = true;
                    }
                }
            }
            if (!flag)
            {
                IObjectSaving obj = o as IObjectSaving;
                if (obj != null)
                {
                    if (memTable != null)
                    {
                        memTable.AddObject(obj, null, false);
                    }
                    this.SaveNULL(obj);
                    obj.WriteObjectBytes(this);
                    flag = true;
                }
            }
            // If no way matched, nothing is written to the stream. The parent logs a resolve error
            // and a debug line, viosException is called unless ENGINE__IGNORE_SAVE_TYPE_EXCEPTIONS
            // is set, and false is returned if control gets past that call.
            if (!flag)
            {
                string name = "<NULL>" + field.DataType.Name;
                if (o != null)
                {
                    name = o.GetType().FullName;
                }
                name = string.Format("OBJ=[{0}], type={1}", field.VarName, name);
                if (this.Parent != null)
                {
                    this.Parent.addResolveError(false, name);
                    this.Parent.addDebug("ERR: BAD RESOLVED: {0}", new object[] { name });
                }
                if (!DalsanoSerializer.ENGINE__IGNORE_SAVE_TYPE_EXCEPTIONS)
                {
                    DalsanoSerializer.viosException("saveValue#1241", null, "UNKNOWN OBJECT TYPE: " + name, new object[0]);
                }
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Creates a parentless saver only when the reference is null, and returns true in that
        /// case; an existing saver is left untouched and false is returned.
        /// </summary>
        public static bool AutoCreate(ref VIOSSaver os)
        {
            if (os != null)
            {
                return false;
            }
            os = new VIOSSaver(null, null);
            return true;
        }

        /// <summary>
        /// Debug lines go only to a parent; savers without one drop them.
        /// </summary>
        private void addDebugWrite(string text, params object[] args)
        {
            if (this.Parent != null)
            {
                this.Parent.addDebug(text, args);
            }
        }

        /// <summary>
        /// Reads one field of obj and writes it with the overload chosen from the lowercased type
        /// name; for example, a field of type Int32 gives the key "int32" and a 4-byte write. Enum
        /// fields are first converted by getEnumValue, which can also replace the key. Returns
        /// false, without writing, only when obj is null; otherwise it returns true.
        /// </summary>
        internal bool saveValue(VIOS_Field field, object obj, Point p_gid)
        {
            if (obj == null)
            {
                return false;
            }
            object valueObject = field.GetValue(obj);
            string key = field.DataType.Name.ToLower();
            string varType = field.VarType;
            VIOSSaver ser = this;
            if (field.IsEnum)
            {
                valueObject = DalsanoSerializer.getEnumValue(valueObject, ref key);
            }
            MemberTable memTable = null;
            if ((this.Parent != null) && (this.Parent.memTable != null))
            {
                memTable = this.Parent.memTable;
            }
            // Start offset of this field, later reported in the debug line and to the member
            // table.
            int position = (int)this.ms.Length;
            switch (key)
            {
                // Fields typed plainly as object cannot be written, so viosException is called for
                // them.
                case "object":
                    {
                        DalsanoSerializer.viosException("saveValue#1196", null, "[{0}]: [OBJECT] TYPE IS NOT SUPPORTED!", new object[] { field.VarName });
                        break;
                    }
                case "bool":
                case "boolean":
                    {
                        ser.Save((bool)valueObject);
                        break;
                    }
                case "byte":
                    {
                        ser.Save((byte)valueObject);
                        break;
                    }
                case "sbyte":
                    {
                        // The sbyte is reinterpreted as a byte, so -1 is stored as 0xFF in one
                        // byte.
                        byte num = (byte)((sbyte)valueObject);
                        ser.Save(num);
                        break;
                    }
                case "char":
                    {
                        // A char is stored as its 2-byte UTF-16 code unit.
                        ser.Save((ushort)(char)valueObject);
                        break;
                    }
                case "int":
                case "int32":
                    {
                        ser.Save((int)valueObject);
                        break;
                    }
                case "uint":
                case "uint32":
                    {
                        ser.Save((uint)valueObject);
                        break;
                    }
                case "int64":
                case "long":
                    {
                        ser.Save((long)valueObject);
                        break;
                    }
                case "uint64":
                case "ulong":
                    {
                        ser.Save((ulong)valueObject);
                        break;
                    }
                case "int16":
                    {
                        ser.Save((short)valueObject);
                        break;
                    }
                case "uint16":
                    {
                        ser.Save((ushort)valueObject);
                        break;
                    }
                case "float":
                case "single":
                    {
                        ser.Save((float)valueObject);
                        break;
                    }
                case "double":
                    {
                        ser.Save((double)valueObject);
                        break;
                    }
                case "datetime":
                    {
                        ser.Save((DateTime)valueObject);
                        break;
                    }
                case "point":
                    {
                        ser.Save((Point)valueObject);
                        break;
                    }
                case "pointf":
                    {
                        ser.Save((PointF)valueObject);
                        break;
                    }
                case "size":
                    {
                        ser.Save((Size)valueObject);
                        break;
                    }
                case "sizef":
                    {
                        ser.Save((SizeF)valueObject);
                        break;
                    }
                case "rectangle":
                    {
                        ser.Save((Rectangle)valueObject);
                        break;
                    }
                case "rectanglef":
                    {
                        ser.Save((RectangleF)valueObject);
                        break;
                    }
                case "color":
                    {
                        ser.Save((Color)valueObject);
                        break;
                    }
                case "string":
                    {
                        ser.Save((string)valueObject);
                        break;
                    }
                case "string[]":
                    {
                        ser.Save((string[])valueObject);
                        break;
                    }
                case "arraylist":
                    {
                        ser.Save((ArrayList)valueObject);
                        break;
                    }
                case "bool[]":
                case "boolean[]":
                    {
                        ser.Save((bool[])valueObject);
                        break;
                    }
                case "byte[]":
                    {
                        ser.Save((byte[])valueObject);
                        break;
                    }
                case "sbyte[]":
                    {
                        ser.Save((sbyte[])valueObject);
                        break;
                    }
                case "short[]":
                case "int16[]":
                    {
                        ser.Save((short[])valueObject);
                        break;
                    }
                case "ushort[]":
                case "uint16[]":
                    {
                        ser.Save((ushort[])valueObject);
                        break;
                    }
                case "int[]":
                case "int32[]":
                    {
                        ser.Save((int[])valueObject);
                        break;
                    }
                case "uint[]":
                case "uint32[]":
                    {
                        ser.Save((uint[])valueObject);
                        break;
                    }
                case "long[]":
                case "int64[]":
                    {
                        ser.Save((long[])valueObject);
                        break;
                    }
                case "ulong[]":
                case "uint64[]":
                    {
                        ser.Save((ulong[])valueObject);
                        break;
                    }
                case "float[]":
                case "single[]":
                    {
                        ser.Save((float[])valueObject);
                        break;
                    }
                case "double[]":
                    {
                        ser.Save((double[])valueObject);
                        break;
                    }
                case "decimal":
                    {
                        ser.Save((decimal)valueObject);
                        break;
                    }
                case "decimal[]":
                    {
                        ser.Save((decimal[])valueObject);
                        break;
                    }
                // Every other type, including structs and classes not listed above, goes to
                // saveObject, which needs a registered saver or IObjectSaving.
                default:
                    {
                        this.saveObject(valueObject, field);
                        break;
                    }
            }
            // The log line shows the start and end offsets padded to seven digits, such as
            // [0000012-0000016] for an int written at offset 12, followed by the field name, its
            // type and a shortened text of the value.
            if (DalsanoSerializer.ENGINE__ENABLE_DEBUGGING)
            {
                string text1 = (valueObject == null) ? "<NULL>" : NLTexts.StringCut(valueObject.ToString(), 80, " ...", false);
                string text2 = string.Format("WRITE [{0:0000000}-{1:0000000}] [{2}] {3}: [{4}]", new object[] { position, this.ms.Length, field.VarName, field.VarType, text1 });
                this.addDebugWrite(memTable.GetPaddingText(text2, 2), new object[0]);
            }
            // Recorded after the write, with the owner object, the start offset and field.VarType
            // rather than the key, so a converted enum key does not change what is listed.
            if (memTable != null)
            {
                memTable.AddItem(obj as IObjectSaving, field.VarName, varType, position, p_gid);
            }
            return true;
        }
    }
}
