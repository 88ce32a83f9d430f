/*
 * Keeps layout metadata for serialized objects: which members each type has and where each
 * object's member values were written. VIOS_Field binds one attribute-tagged property or field,
 * reads and writes it, and classifies its type. MemberTable registers one MemberItem per type
 * through AddObject, then AddItem records each written member's pointer in a PosItem row. Rows are
 * keyed by a GID point that comes from the LevelUp/LevelDown nesting stack, so callers must
 * bracket each nested object with that pair. AddrBuffer caches row indexes by GID, and the whole
 * table round-trips through WriteObjectBytes/ReadObjectBytes in a fixed order.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections.Generic;

using ZalviTo;
using ZalviTo.DalsanoSerializer;
using System.Drawing;

namespace ZalviTo.DalsanoSerializer
{
	//==============================================================================
	[Serializable]
	internal class VIOS_Field : VIOSAttribute
	{
		internal System.ComponentModel.PropertyDescriptor desc = null;
		internal System.Reflection.FieldInfo info = null;
		internal System.Reflection.MemberInfo member = null;
		internal bool IsEnum = false;
		internal bool IsClass = false;
		internal bool IsStruct = false;
		internal bool IsArray = false;
		internal bool IsGenericList = false;


		internal VIOS_Field(VIOSAttribute attr,
			System.ComponentModel.PropertyDescriptor desc,
			System.Reflection.FieldInfo field)
		{
			// With a null attribute the field stays unbound: desc and info remain null, so
			// GetValue, GetType and GetName return null or empty.
			if (attr == null) return;
			this.desc = desc;
			this.info = field;

			string var = attr.VarName;
			if (string.IsNullOrEmpty(var))
			{
				// Unless empty names are allowed, viosException is raised; either way the member's
				// own name becomes the fallback VarName.
				if (!DalsanoSerializer.ENGINE__ALLOW_EMPTY_FIELD_NAMES)
					DalsanoSerializer.viosException(
						"VIOS_Field#230", null,
						"Empty names of fields [{0}] is not allowed ! You can set: NLOS_Engine.ALLOW_EMPTY_FIELD_NAMES = true", GetName());
				var = GetName();
			}
			VarName = var;
			VarType = attr.VarType;
			Type type = DataType = GetType();
			// A type counts as an enum only when its direct base type is System.Enum.
			IsEnum = type.BaseType == typeof(System.Enum);
			IsArray = type.IsArray;
			// Covers generic classes such as List<int> and non-generic classes whose base type is
			// generic, such as a class deriving from List<string>.
			IsGenericList = (
				((type.IsGenericType) && (type.IsClass)) ||
				((type.BaseType != null) && (type.BaseType.IsGenericType)));
			// The class and struct flags are set only for types that IsSupportedType rejects, so
			// supported types keep both false.
			if (!DalsanoSerializer.IsSupportedType(type))
			{
				IsClass = ((!type.HasElementType) && (type.IsClass) && (!this.IsArray) && (!this.IsGenericList));
				IsStruct = (type.IsValueType && !type.IsEnum && !type.IsPrimitive);
			}

			// Without an explicit VarType, the full CLR name of the member type is recorded.
			if (string.IsNullOrEmpty(VarType))
				VarType = type.FullName;
			Size = attr.Size;
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}", VarName, VarType);
		}
		/// <summary>
		/// The property descriptor takes precedence over the field info.
		/// </summary>
		internal object GetValue(object obj)
		{
			if (desc != null) return desc.GetValue(obj);
			if (info != null) return info.GetValue(obj);
			return null;
		}
		internal string GetName()
		{
			if (desc != null) return desc.Name;
			if (info != null) return info.Name;
			return string.Empty;
		}
		internal void SetValue(object obj, object val)
		{
			// Unlike the getters, this writes through both bindings when both are set.
			if (desc != null) desc.SetValue(obj, val);
			if (info != null) info.SetValue(obj, val);
		}
		/// <summary>
		/// Returns the declared member type, not the runtime type of this VIOS_Field instance.
		/// </summary>
		internal Type GetType()
		{
			if (desc != null) return desc.PropertyType;
			if (info != null) return info.FieldType;
			return null;
		}
	}
	//==============================================================================
	internal class VIOS_Fields : List<VIOS_Field>
	{
		/// <summary>
		/// Rejects null and duplicate VarName entries, reporting each case through viosException
		/// and returning false; the duplicate check is a linear scan.
		/// </summary>
		internal bool AddSafely(VIOS_Field field)
		{
			if (field == null)
			{
				DalsanoSerializer.viosException("VIOS_Fields.AddSafely#323", null, "Field is NULL!");
				return false;
			}
			if (this.Find(s => (s.VarName == field.VarName)) != null)
			{
				DalsanoSerializer.viosException("VIOS_Fields.AddSafely#330", null, "Field [{0}] already exists!", field.VarName);
				return false;
			}
			this.Add(field);
			return true;
		}

	}
	//==============================================================================
	internal class AddrBuffer
	{
		/// <summary>
		/// Holds the row index plus one, so the default 0 means "no entry" and getIndex yields -1
		/// for unset slots.
		/// </summary>
		int[] addrs;

		internal AddrBuffer()
		{
			addrs = new int[2048];
		}
		public override string ToString()
		{
			return string.Format("Items={0}", addrs.Length);
		}
		internal int getIndex(Point p_gid)
		{
			// An out-of-range Y returns int.MinValue, which callers treat as a miss just like -1.
			if (p_gid.Y >= addrs.Length) return int.MinValue;
			return addrs[p_gid.Y] - 1;
		}
		internal bool saveIndex(Point p_gid, int my_index)
		{
			// Doubles the capacity up to 14 times and needs Y < size - 1: for Y = 5000, 4096 fails
			// and 8192 succeeds, and Y = 4095 also needs 8192. Past 2048·2^14 the save fails and
			// returns false.
			if (p_gid.Y >= addrs.Length)
			{
				// resize
				int rsize = addrs.Length, max_resizes = 14; bool ok = false;
				for (int a = 0; a < max_resizes; a++)
				{
					rsize *= 2;
					if (p_gid.Y < rsize - 1) { ok = true; break; }
				}
				if (!ok) return false;
				Array.Resize<int>(ref addrs, rsize);
			}
			addrs[p_gid.Y] = my_index + 1;
			return true;
		}
	}

	//==============================================================================
	internal class MemberTable : IObjectSaving
	{
		List<MemberItem> members;
		List<PosItem> items;
		List<MemLevel> memLevels;
		List<AddrBuffer> addrs;
		/// <summary>
		/// Distinct nesting-path strings; a path's position in this list becomes the X of a GID.
		/// </summary>
		NLListString subs;
		bool allow_random_access;
		int memLevel;
		/// <summary>
		/// Per-depth counters of objects entered; the counter at the current depth supplies a GID's
		/// Y.
		/// </summary>
		int[] memIds = new int[1024];
		bool use_optimize = true;

		internal int buff_loaded, buff_saved;
		internal bool buff_use;
		/// <summary>
		/// Caches for the last AddItem lookups, so repeated calls for the same object skip the
		/// linear searches.
		/// </summary>
		int last_index = -1;
		Point last_gid = Point.Empty;
		PosItem last_pos = null;
		MemberItem last_memberitem = null;
		IObjectSaving last_iobj = null;

		internal MemberTable(bool allow_random_access)
		{
			this.allow_random_access = allow_random_access;
			members = new List<MemberItem>();
			items = new List<PosItem>();
			memLevels = new List<MemLevel>();
			subs = new NLListString();
			use_optimize = DalsanoSerializer.ENGINE__USE_ADDITEM_OPTIMIZED;
			addrs = new List<AddrBuffer>();
		}
		internal int GetMembers { get { return members.Count; } }

		/// <summary>
		/// The level is pushed before the duplicate-type check, so a repeated type still enters a
		/// level while returning false.
		/// </summary>
		internal bool AddObject(IObjectSaving iObj, VIOS_Object scanObj, bool addLevel)
		{
			if (!allow_random_access) return false;
			if (scanObj == null)
				scanObj = DalsanoSerializer.scanObject(iObj, null);
			if (scanObj == null) return false;

			if (addLevel) LevelUp(iObj, scanObj.Access);
			if (GetObject(scanObj.TypeName) != null) return false;
			MemberItem mi = new MemberItem(scanObj.TypeName, scanObj.ClassName, "");
			mi.Access = scanObj.Access;
			// The member's position in the list doubles as the TypeId stored in PosItem rows.
			mi.Index = members.Count;
			foreach (VIOS_Field f in scanObj.Fields)
			{
				mi.Members.Add(f.VarName); // vars
				mi.MembersTypes.Add(f.VarType);
			}
			members.Add(mi);
			return true;
		}
		internal MemberItem GetObject(string typeName)
		{
			if (string.IsNullOrEmpty(typeName)) return null;
			foreach (MemberItem mi in members)
				if (mi.TypeName == typeName) return mi;
			return null;
		}
		void updateAddrBuffers(Point p_gid)
		{
			// Grows the buffer list so that index X exists.
			if (addrs.Count > p_gid.X) return;
			int toAdd = p_gid.X + 1 - addrs.Count;
			for (int a = 0; a < toAdd; a++)
			{
				addrs.Add(new AddrBuffer());
			}

		}
		int getBufferredIndex(Point p_gid)
		{
			if (p_gid.X < 0) return int.MinValue;
			updateAddrBuffers(p_gid);
			return addrs[p_gid.X].getIndex(p_gid);
		}
		bool saveBufferedIndex(Point p_gid, int my_index)
		{
			updateAddrBuffers(p_gid);
			return addrs[p_gid.X].saveIndex(p_gid, my_index);
		}
		/// <summary>
		/// Tries the address buffer first, then a linear scan; a scan hit is written back to the
		/// buffer when buffering is on.
		/// </summary>
		internal PosItem GetPosItem(int typeId, Point objGID)
		{
			if (buff_use)
			{
				int ix = getBufferredIndex(objGID);
				if ((ix >= 0) && (ix < items.Count))
				{
					buff_loaded++;
					return items[ix];
				}
			}
			PosItem pos = null;
			if (items.Count > 0)
			{
				pos = items[items.Count - 1];
				// If the newest row has the same X and the previous Y, a new object is assumed and
				// no row is returned: last (3,7) with a query for (3,8) gives null.
				if ((pos != null) && (pos.ObjGID.X == objGID.X) && (pos.ObjGID.Y == objGID.Y - 1))
					return null;
			}
			for (int a = 0; a < items.Count; a++)
			{
				pos = items[a];
				if ((pos.TypeId == typeId) && (pos.ObjGID == objGID))
				{
					if (buff_use)
					{
						saveBufferedIndex(objGID, a);
						buff_saved++;
					}
					return pos;
				}
			}
			return null;
		}
		/// <summary>
		/// Needs the object's type registered by AddObject and the name in its member list;
		/// otherwise it returns false.
		/// </summary>
		internal bool AddItem(IObjectSaving myObj, string name, string type, int ptr, Point gid)
		{
			if (!allow_random_access) return false;
			// Point.Empty means "use the current nesting position".
			if (gid == Point.Empty) gid = GetGID();
			ObjectAccess posAccess = GetAccess();
			// Random-access rows are located by member name, so an empty name is refused.
			if ((posAccess == ObjectAccess.Random) && (string.IsNullOrEmpty(name))) return false;
			MemberItem mitem = null;
			if ((use_optimize) && (last_iobj == myObj))
				mitem = last_memberitem;
			else
			{
				mitem = GetObject(myObj.GetType().FullName);
				last_iobj = myObj;
				last_memberitem = mitem;
			}
			if (mitem == null) return false;
			int ix2 = mitem.GetIndexOfVar(name);
			if (ix2 < 0) return false;
			PosItem pitem = null;
			if (posAccess == ObjectAccess.Random)
			{
				if ((use_optimize) && (last_index == mitem.Index) && (last_gid == gid))
					pitem = last_pos;
				else
				{
					pitem = GetPosItem(mitem.Index, gid);
					last_index = mitem.Index;
					last_gid = gid;
					last_pos = pitem;
				}
			}
			// Direct-access objects always start a new row; random-access objects do so only when
			// no row was found.
			if (pitem == null)
			{
				pitem = new PosItem(mitem.Index, gid, mitem.ClassName, mitem.Members.Count);
				items.Add(pitem);
				last_index = mitem.Index;
				last_gid = gid;
				last_pos = pitem;
			}
			int ix = ix2;
			// Ptrs is indexed by the member's position in the type's member list.
			pitem.Ptrs[ix] = ptr;
			return true;
		}
		internal void ClearLevels()
		{
			memLevels.Clear();
			memLevel = 0;
			for (int a = 0; a < memIds.Length; a++) memIds[a] = 0;
		}
		/// <summary>
		/// Each call increments the counter at the new depth, so sibling objects at one depth get
		/// successive Y values; the first LevelUp sets memIds[1] to 1.
		/// </summary>
		internal bool LevelUp(IObjectSaving iObj, ObjectAccess access)
		{
			if (!allow_random_access) return false;
			if (iObj == null) return false;
			MemLevel mle = new MemLevel();
			mle.Access = access;
			mle.Type = iObj.GetType().FullName;
			memLevels.Add(mle);
			memLevel++;
			memIds[memLevel]++;
			return true;
		}
		/// <summary>
		/// Decrements the depth unconditionally, so calls must pair with LevelUp.
		/// </summary>
		internal bool LevelDown()
		{
			if (!allow_random_access) return false;
			memLevel--;
			if (memLevels.Count > 0)
				memLevels.RemoveAt(memLevels.Count - 1);
			return true;
		}
		internal ObjectAccess GetAccess()
		{
			// At the top level, with no pushed level, access defaults to Direct.
			if ((memLevel < 1) || (memLevels[memLevel - 1] == null))
				return ObjectAccess.Direct;
			return memLevels[memLevel - 1].Access;
		}
		internal Point GetGID()
		{
			if (!allow_random_access) return Point.Empty;
			// Skips the first level; levels [Root, A, B] give the path "A::B". X is that path's
			// index in subs (added if new), and Y is the counter at the current depth.
			StringBuilder sb = new StringBuilder();
			for (int a = 1; a < memLevels.Count; a++)
				sb.AppendFormat("{0}::", memLevels[a].Type);
			NLTexts.RemoveIfEnd(ref sb, "::");
			string fullName = sb.ToString();
			int obj_num = subs.IndexOf(fullName);
			if (obj_num == -1)
			{
				subs.Add(fullName);
				obj_num = subs.Count - 1;
			}
			int index = memIds[memLevel];
			return new Point(obj_num, index);
		}
		internal string GetPaddingText(string text, int spaceMultiplier = 2)
		{
			// Indents by (levels - 1) × multiplier: with 3 levels and a multiplier of 2, "x" gets
			// 4 leading spaces.
			return text.PadLeft(text.Length + (memLevels.Count - 1) * spaceMultiplier);
		}

		public byte[] WriteObjectBytes(VIOSSaver os)
		{
			// Ignores the passed saver and writes into a new one: member rows with a count header,
			// then position rows, then the path strings.
			os = new VIOSSaver(null, null);
			os.SaveArrayHeader(members.Count);
			foreach (MemberItem m in members)
				os.SaveRawBytes(m.WriteObjectBytes(null));

			os.SaveArrayHeader(items.Count);
			foreach (PosItem p in items)
				os.SaveRawBytes(p.WriteObjectBytes(null));
			os.Save(subs.ToArray());
			return os.Finish(true);
		}
		/// <summary>
		/// Reads in the same order WriteObjectBytes writes, replacing members, items and subs.
		/// </summary>
		public object ReadObjectBytes(VIOSLoader ol)
		{
			members = new List<MemberItem>();
			int count = ol.LoadArrayHeader();
			for (int a = 0; a < count; a++)
			{
				MemberItem mi = new MemberItem(null, null, null);
				mi.ReadObjectBytes(ol);
				members.Add(mi);
			}
			items = new List<PosItem>();
			count = ol.LoadArrayHeader();
			for (int a = 0; a < count; a++)
			{
				PosItem pi = new PosItem(0, Point.Empty, null, 0);
				pi.ReadObjectBytes(ol);
				items.Add(pi);
			}
			string[] txs = ol.Load_STRINGS();
			subs = new NLListString(txs);
			return this;
		}

		internal class MemLevel
		{
			internal string Type;
			internal ObjectAccess Access;
		}
	}

	//==============================================================================
	internal class MemberItem : IObjectSaving
	{
		/// <summary>
		/// Position in MemberTable.members, referenced by PosItem.TypeId.
		/// </summary>
		internal int Index;
		internal string TypeName, ClassName, Name;
		internal NLListString Members;
		internal NLListString MembersTypes;
		internal ObjectAccess Access;

		private MemberItem()
		{
			Members = new NLListString();
			MembersTypes = new NLListString();
		}
		internal MemberItem(string type, string className, string name) : this()
		{
			TypeName = type;
			ClassName = className;
			Name = name;
		}
		internal MemberItem(VIOS_Object from_object) : this()
		{
			if (from_object == null) return;
			TypeName = from_object.TypeName;
			ClassName = from_object.ClassName;
			Access = from_object.Access;
			foreach (VIOS_Field f in from_object.Fields)
			{
				Members.Add(f.VarName);
				MembersTypes.Add(f.VarType);
			}
		}
		/// <summary>
		/// Linear search; returns -1 when the name is absent.
		/// </summary>
		internal int GetIndexOfVar(string varName)
		{
			for (int a = 0; a < Members.Count; a++) if (Members[a] == varName) return a;
			return -1;
		}
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			for (int a = 0; a < Members.Count; a++)
				sb.AppendFormat("{0}<{1}>, ", Members[a], MembersTypes[a]);
			return string.Format("#{0} {1}<{2}> [{3}]   Members({4}): {5}",
				Index, ClassName, TypeName, Access, Members.Count, sb.ToString());
		}

		/// <summary>
		/// Field order here must match ReadObjectBytes; Access is stored as a single byte.
		/// </summary>
		public byte[] WriteObjectBytes(VIOSSaver os)
		{
			VIOSSaver.AutoCreate(ref os);
			os.Save(Index);
			os.Save(TypeName);
			os.Save(ClassName);
			os.Save(Name);
			os.Save(Members.ToArray());
			os.Save(MembersTypes.ToArray());
			os.Save((byte)Access);
			return os.Finish(true);
		}
		public object ReadObjectBytes(VIOSLoader ol)
		{
			ol.Load(ref Index);
			ol.Load(ref TypeName);
			ol.Load(ref ClassName);
			ol.Load(ref Name);
			Members = new NLListString(ol.Load_STRINGS());
			MembersTypes = new NLListString(ol.Load_STRINGS());
			Access = (ObjectAccess)ol.Load_BYTE();
			return this;
		}

	}
	//==============================================================================
	internal class PosItem : IObjectSaving
	{
		/// <summary>
		/// Index of the owning MemberItem.
		/// </summary>
		internal int TypeId;
		internal Point ObjGID;
		/// <summary>
		/// One pointer per member, in the same order as MemberItem.Members.
		/// </summary>
		internal int[] Ptrs;
		private string className;

		internal PosItem(int typeId, Point objGID, string className, int members)
		{
			TypeId = typeId;
			ObjGID = objGID;
			this.className = className;
			Ptrs = new int[members];
		}
		public override string ToString()
		{
			return string.Format("ID={0} [{3}] [{1}] Ptrs={2}", TypeId, className, Ptrs.Length, DalsanoSerializer.GetGidString(ObjGID));
		}
		public byte[] WriteObjectBytes(VIOSSaver os)
		{
			VIOSSaver.AutoCreate(ref os);
			os.Save(TypeId);
			// The GID is stored as text and parsed back with GetGidPoint on load.
			os.Save(DalsanoSerializer.GetGidString(ObjGID));
			os.Save(Ptrs);
			return os.Finish(true);
		}
		public object ReadObjectBytes(VIOSLoader ol)
		{
			ol.Load(ref TypeId);
			string p = null;
			ol.Load(ref p);
			ObjGID = DalsanoSerializer.GetGidPoint(p);
			ol.Load(ref Ptrs);
			return this;
		}
	}
}
