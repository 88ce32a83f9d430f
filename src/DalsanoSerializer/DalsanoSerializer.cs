using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using ZalviTo;
using System.ComponentModel;
using System.Reflection;

namespace ZalviTo.DalsanoSerializer
{
  /// <summary>
  /// Flexible engine for serializing and deserializing Objects (as binary data).
  /// </summary>
  public class DalsanoSerializer
  {
    /// <summary>
    /// Version info string.
    /// </summary>
    public const string MY_VERSION = "DalsanoSerializer 1.1";

    #region PUBLIC static variables

    /// <summary>
    /// Ignores the type names given in the VIOSAttribute constructor.
    /// </summary>
    public static bool ENGINE__IGNORE_OWN_TYPE_DEFINITIONS = false;

    /// <summary>
    /// Ignores Load Type Exceptions if smaller(shorter) engine handles the type than it should.
    /// (Ignores all not OK conversions while saving or loading a SINGLE object.)
    /// Set all-object filters!
    /// </summary>
    public static bool ENGINE__IGNORE_LOAD_TYPE_EXCEPTIONS = false;

    /// <summary>
    /// Ignores Save Type Exceptions if smaller(shorter) engine handles the type than it should.
    /// (Ignores all not OK conversions while saving or loading a SINGLE object.)
    /// Set all-object filters!
    /// </summary>
    public static bool ENGINE__IGNORE_SAVE_TYPE_EXCEPTIONS = false;

    /// <summary>
    /// In a field you don't have to write out the type.
    /// 1.0版対応.
    /// </summary>
    public static bool ENGINE__IGNORE_INCORRECT_NAMES_EXCEPTIONS = false;

    /// <summary>
    /// No need for a var_name if only a field is need to be saved.
    /// 1.0版対応.
    /// </summary>
    public static bool ENGINE__ALLOW_EMPTY_FIELD_NAMES = false;

    /// <summary>
    /// Enables getting log information from the debugging events.
    /// </summary>
    public static bool ENGINE__ENABLE_DEBUGGING = false;

    /// <summary>
    /// Use the faster version of adding items to a dictionary or arraylist.
    /// 1.1版対応.
    /// </summary>
    public static bool ENGINE__USE_ADDITEM_OPTIMIZED = true;

    /// <summary>
    /// Use different versions of objects if an object has more available versions.
    /// This is like: GPS, but not using access levels.
    /// </summary>
    public static bool ENGINE__USE_SUBSTITUTES = true;

    /// <summary>
    /// Zip member table if saved with serializer.
    /// </summary>
    public static bool ENGINE__ZIP_MEMBERTABLE = true;

    #endregion PUBLIC static variables

    #region EVENT
    /// <summary>
    /// Event Handler by exception.
    /// </summary>
    public static event EventHandler ON_EXCEPTION_THROWED;
    /// <summary>
    /// Exception created by IGNORE_EXCEPTIONS.
    /// </summary>
    public static Exception ENGINE_EXCEPTION = null;

    /// <summary>
    /// Ignore exceptions.
    /// If true, serializing exceptions will not be thrown.
    /// ON_EXCEPTION_THROWED handler is independent from this value.
    /// </summary>
    public static bool ENGINE__IGNORE_EXCEPTIONS = false;

    /// <summary>
    /// Event for load / save operations.
    /// </summary>
    public event EventHandler OnBytesLoaderOrSaved;

    /// <summary>
    /// Bytes read or written when the event was fired last.
    /// </summary>
    internal int bytes_counter = 0;
    /// <summary>
    /// Events will be called if these bytes are read or written.
    /// </summary>
    internal int bytes_publish_limit = 0;
    #endregion EVENT

    #region VARIABLES VIOS
    /// <summary>
    /// All SavedObjectTypes will be here.
    /// </summary>
    internal VIOS_Objects objects;

    /// <summary>
    /// Can be use a resolver (implements the IOwnObject)
    /// to save/load own types.
    /// VIOSAttribute DataType is required.
    /// </summary>
    internal OwnObjectList ownObjects;

    /// <summary>
    /// The position table of the saved / loaded objects.
    /// </summary>
    internal MemberTable memTable;

    /// <summary>
    /// Returns the own class saving/loading errors.
    /// </summary>
    internal static NLListString resolveErrors;
    /// <summary>
    /// Serializing log for debugging purposes.
    /// </summary>
    internal static NLListString debugLog;
    #endregion VARIABLES VIOS

    #region local private var
    /// <summary>
    /// Saver session.
    /// </summary>
    VIOSSaver rootSaver = null;

    /// <summary>
    /// Loader session.
    /// </summary>
    VIOSLoader rootLoader = null;

    /// <summary>
    /// Used byte array while deserializing or serializing.
    /// </summary>
    byte[] data;

    /// <summary>
    /// Allow random access while loading.
    /// </summary>
    bool allowRandomAccess;

    /// <summary>
    /// Attribute filter used when reading the properties of a type.
    /// </summary>
    static Attribute[] readAttrs_NLOS = null;
    #endregion local private var

    #region CONST
    private const int LAST_INT_LENGTH = 4;
    public const byte FLAG_IS_NULL = 0;
    public const byte FLAG_IS_NOT_NULL = 1;
    /// <summary>
    /// Configuration items.
    /// </summary>
    const string cfg_item_name = "$empty";
    #endregion CONST

    #region CONSTRUCTOR 
    /// <summary>
    /// Flexible engine for serializing and deserializing Objects (as binary data).
    /// </summary>
    /// <param name="allowRandomAccess">
    /// Allow random access while loading.
    /// For this mechanism access levels had to be added at the VIOSAttribute constructor.
    /// </param>
    public DalsanoSerializer(bool allowRandomAccess)
    {
      this.allowRandomAccess = allowRandomAccess;
      //
      objects = new VIOS_Objects();
      ownObjects = new OwnObjectList();
      memTable = new MemberTable(allowRandomAccess);
      resolveErrors = new NLListString();
      debugLog = new NLListString();
    }

    /// <summary>
    /// Sets the byte amount after which the load / save event fires.
    /// </summary>
    /// <param name="limit_bytes">
    /// The event for load or save operations will fire for these byte amounts.
    /// If limit_bytes == 0 then the event fires on every update.
    /// </param>
    public void SetEventLimitBytes(int limit_bytes)
    {
      // A negative limit is treated as zero, so the event fires on every counter update instead of
      // never.
      if (limit_bytes < 0)
      {
        limit_bytes = 0;
      }
      //
      bytes_publish_limit = limit_bytes;
    }
    #endregion CONSTRUCTOR 

    #region static
    internal static string GetGidString(Point p_gid)
    {
      // Formats a GID point as "@X#Y", for example (3, 7) becomes "@3#7"; GetGidPoint reads this
      // form back.
      return string.Format("@{0}#{1}", p_gid.X, p_gid.Y);
    }

    internal static Point GetGidPoint(string s_gid)
    {
      // Anything without a '#' cannot be a GID string and maps to Point.Empty rather than
      // throwing.
      if (string.IsNullOrEmpty(s_gid) || !s_gid.Contains("#"))
      {
        return Point.Empty;
      }
      //
      NLTexts.RemoveIfStart(ref s_gid, "@",true);
      string[] arr = s_gid.Split('#');
      if(arr.Length<2)
      {
        return Point.Empty;
      }
      //
      return new Point(NLConvs.PInt(arr[0], 0), NLConvs.PInt(arr[1], 0));
    }
    #endregion static

    #region local bytecounter

    /// <summary>
    /// Fire OnBytesLoaded event if necessary.
    /// </summary>
    internal void UpdateByteCounter_Save()
    {
      if (rootSaver == null)
      {
        return;
      }
      //
      int ptr = rootSaver.SavePtr;
      // Fires once the pointer has moved at least bytes_publish_limit bytes from the last
      // published position in either direction. With a limit of 0 every call fires.
      if (Math.Abs(bytes_counter - ptr) >= bytes_publish_limit)
      {
        if (OnBytesLoaderOrSaved != null)
        {
          // The sender argument is the current byte position as a boxed int, not this engine.
          OnBytesLoaderOrSaved(ptr, EventArgs.Empty);
        }

        // The counter is reset only when the event is due, so small steps add up until they reach
        // the limit.
        bytes_counter = ptr;
      }
    }

    /// <summary>
    /// Fire OnBytesLoaded event if necessary.
    /// </summary>
    internal void UpdateByteCounter_Load()
    {
      if(rootLoader == null)
      {
        return;
      }
      //
      int ptr = rootLoader.LoadPtr;
      // Same rule as on save, applied to the load pointer.
      if (Math.Abs(bytes_counter - ptr) >= bytes_publish_limit)
      {
        if (OnBytesLoaderOrSaved != null)
        {
          OnBytesLoaderOrSaved(ptr, EventArgs.Empty);
        }

        bytes_counter = ptr;
      }
    }

    public int GetLoadedOrSavedBytes()
    {
      return bytes_counter;
    }
    #endregion local bytecounter
    
    #region SERIALIZE
    /// <summary>
    /// You can add own types if they support IObjectSaving.
    /// </summary>
    public bool Serialize(IObjectSaving iObj)
    {
      // A null root object gives an empty data array and still counts as success, so Save then
      // writes zero bytes.
      if(iObj==null)
      {
        data = new byte[] { };
        return true;
      }
      //
      memTable.ClearLevels();
      rootSaver = new VIOSSaver(iObj, this);
      rootSaver.SetSessionMode();
      iObj.WriteObjectBytes(rootSaver);
      //
      data = rootSaver.__Finish(true);
      //
      if (allowRandomAccess)
      {
        // Random-access output is laid out as [object bytes][member table][4-byte table length].
        saveMemberTable();
      }
      // What can not be.
      return true;
    }

    public object Deserialize(byte[] data, IObjectSaving iObj)
    {
      if (data == null || data.Length==0)
      {
        return null;
      }
      //
      if (allowRandomAccess)
      {
        // if table not found,
        // then IObjectSaving.ReadObjectBytes() will return default constructor.
        restoreMemberTable(data);
      }
      //
      memTable.ClearLevels();
      rootLoader = new VIOSLoader(data, this,null);
      // It is possible that random access is not OK.
      try
      {
        iObj.ReadObjectBytes(rootLoader);
      }
      catch (Exception e)
      {
        if (ENGINE__ENABLE_DEBUGGING)
        {
          addDebug("EXCEPTION: {0}, DETAILS: {1}",
                   e.Message,
                   NLExcepts.GetExceptionString(e));
        }
        // Rethrowing with "throw e" resets the stack trace to this method.
        throw e;
      }
      // 
      return iObj;
    }

    public object Deserialize(string fileName, IObjectSaving iObj)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        return null;
      }
      //
      byte[] arr = NLFiles.LoadBinaryFile(fileName) as byte[];
      return Deserialize(arr, iObj);
    }

    /// <summary>
    /// Saves serialized data to a file.
    /// </summary>
    public bool Save(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        return false;
      }
      //
      NLFiles.SaveBinaryFile(fileName, data,
        System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple,
        System.Runtime.Serialization.Formatters.TypeFilterLevel.Low);
      // Success is judged only by the library's last recorded exception, since SaveBinaryFile
      // reports errors there instead of throwing.
      return ZalvitoExceptions.LastException == null;
    }

    /// <summary>
    /// Saves data to a stream.
    /// </summary>
    public bool Save(System.IO.Stream ms)
    {
      // Save(Stream) needs Serialize to have run first; otherwise data is null and nothing is
      // written.
      if (ms == null || data == null)
      {
        return false;
      }
      //
      ms.Write(data, 0, data.Length);
      //
      return true;
    }

    /// <summary>
    /// Returns serialized data.
    /// </summary>
    public byte[] GetData()
    {
      return data;
    }

    /// <summary>
    /// Saves serializing log. 
    /// ETC: called after Save and Load processes for debugging.
    /// </summary>
    /// <returns>
    /// Returns an empty string on success, else the error message.
    /// </returns>
    public string SaveSerializingLog(string fileName)
    {
      try
      {
        StringBuilder sb = new StringBuilder();
        NLListString ls = null;
        try
        {
          // GetDebuggingLog raises an engine exception when debugging is off; swallowing it leaves
          // ls null and writes the notice below instead.
          ls = GetDebuggingLog;
        }
        catch
        {
        }
        if (ls == null)
        {
          // not enabled
          sb.Append("Log is not enabled!");
        }
        else
        {
          foreach (string o in ls)
          {
            sb.Append(o);
            sb.AppendLine();
          }
        }
        //
        NLFiles.SaveFile(fileName, sb.ToString(), null);
        // Turns a recorded save failure into an exception, so the outer catch returns its message.
        ZalvitoExceptions.AutoThrowLastException("SaveSerializingLog#216");
        //
        return string.Empty;
      }
      catch (Exception e)
      {
        return e.Message;
      }
    }

    #endregion SERIALIZE

    #region private Member Table
    bool saveMemberTable()
    {
      // The table is written without a session loader or saver, standing alone from the object
      // stream.
      byte[] arr = memTable.WriteObjectBytes(null);
      if (memTable == null)
      {
        return false;
      }
      //
      if (ENGINE__ZIP_MEMBERTABLE)
      {
        arr = NLZip.PackingBytes(arr);
      }
      //
      byte[] arr_len = BitConverter.GetBytes(arr.Length);
      // Example: 100 data bytes and a 20-byte table give 124 bytes, with the table at 100..119 and
      // its length at 120..123.
      int total = data.Length + arr.Length + LAST_INT_LENGTH;
      // paste tot string
      int cnt = data.Length - 1;
      Array.Resize<byte>(ref data, total);
      // 01
      for (int i = 0; i < arr.Length; i++)
      {
        cnt++;
        data[cnt] = arr[i];
      }
      // 02
      for (int i = 0; i < arr_len.Length; i++)
      {
        cnt++;
        data[cnt] = arr_len[i];
      }

      return true;
    }

    bool restoreMemberTable(byte[] data)
    {
      if (data == null)
      {
        return false;
      }
      // 1
      if (data.Length < LAST_INT_LENGTH)
      {
        return false;
      }
      //
      byte[] arr_len = new byte[LAST_INT_LENGTH];
      for (int i = 0; i < arr_len.Length; i++)
      {
        // Reads the trailing 4-byte length of the packed table appended by saveMemberTable.
        arr_len[i] = data[data.Length - LAST_INT_LENGTH + i];
      }
      //
      int len = BitConverter.ToInt32(arr_len, 0);
      // A length that does not fit before the trailer means the data has no table, for example
      // when it was saved without random access.
      if (len <= 0 || len > data.Length - LAST_INT_LENGTH)
      {
        return false;
      }
      //
      byte[] arr = new byte[len];
      // Example: 124 bytes with len 20 gives base 100, the first byte of the table.
      int base_cnt = data.Length - len - LAST_INT_LENGTH;
      for (int i = 0; i < len; i++)
      {
        arr[i] = data[base_cnt + i];
      }

      if (ENGINE__ZIP_MEMBERTABLE)
      {
        // Zipping must be set the same way on save and load, or unpacking gets the wrong bytes.
        arr = NLZip.UnPackingBytes(arr);
      }
      // 2
      try
      {
        VIOSLoader table_loader = new VIOSLoader(arr, null, null);
        //
        MemberTable mt_loader = new MemberTable(allowRandomAccess);
        mt_loader.ReadObjectBytes(table_loader);
        //
        if (mt_loader.GetMembers > 0)
        {
          memTable = mt_loader;
        }
      }
      catch(Exception)
      {
        // no member table available...
        return false;
      }

      return memTable != null;
    }
    #endregion private Member Table

    #region load save events
    public void ClearObjectResolver()
    {
      if (ownObjects == null)
      {
        ownObjects = new OwnObjectList();
      }
      //
      ownObjects.Clear();
    }

    public bool AddObjectResolver(Type typeObject, OwnObjectSaver obj_saver, OwnObjectLoader obj_loader)
    {
      OwnObjectItem oO = new OwnObjectItem();
      oO.ObjType = typeObject;
      oO.ObjSaver = obj_saver;
      oO.ObjLoader = obj_loader;
      //
      if (ownObjects == null)
      {
        ownObjects = new OwnObjectList();
      }
      //
      if (ownObjects.Exists((s) => { return s.ObjType == typeObject; }))
      {
        // this id of own object is already registered.
        return false;
      }
      //
      ownObjects.Add(oO);
      return true;
    }

    public NLListString GetLoadSaveErrors
    {
      get
      {
        if (resolveErrors == null)
        {
          resolveErrors = new NLListString();
        }
        return resolveErrors;
      }
    }

    public NLListString GetDebuggingLog
    {
      get
      {
        if (!ENGINE__ENABLE_DEBUGGING)
        {
          // With ENGINE__IGNORE_EXCEPTIONS set this does not throw and the log is returned anyway.
          viosException("GetDebuggingLog#645",
            null,
            "Operation canceled! ENGINE__ENABLE_DEBUGGING is FALSE");
        }
        //
        if (debugLog == null)
        {
          debugLog = new NLListString();
        }
        return debugLog;
      }
    }

    #region vios only
    /// <param name="is_load">
    /// true == load
    /// false == save
    /// </param>
    /// <param name="type"></param>
    internal void addResolveError(bool is_load, string type)
    {
      if (resolveErrors == null)
      {
        resolveErrors = new NLListString();
      }
      //
      string ls = "LOAD FAILED";
      if (!is_load)
      {
        ls = "SAVE FAILED";
      }
      ls = string.Format("{0}: {1}", ls, type);
      //
      if (resolveErrors.Contains(ls))
      {
        // Second or more assumption is not collected further.
        return;
      }
      //
      resolveErrors.Add(ls);
    }

    internal void addDebug(string info, params object[] args)
    {
      if (!ENGINE__ENABLE_DEBUGGING)
      {
        return;
      }
      //
      if (args.Length != 0)
      {
        info = string.Format(info, args);
      }
      //
      if (debugLog == null)
      {
        debugLog = new NLListString();
      }
      //
      if (info.StartsWith("<<"))
      {
        info = info.Remove(0, 2);
        int cnt = debugLog.Count - 1;
        if (cnt >= 0)
        {
          string l = debugLog[cnt];
          l += info;
          debugLog[cnt] = l;
          return;
        }
      }
      //
      debugLog.Add(info);
    }
    #endregion vios only
    #endregion load save events

    #region "SUPPORTED FUNCTIONS"
    /// <summary>
    /// Saves configuration parameters.
    /// </summary>
    public bool SaveCfg(NLListString user_cfg)
    {
      // Not used item.
      NLStringCfg cfg = new NLStringCfg();
      return true;
    }

    /// <summary>
    /// Reserved; has no effect.
    /// </summary>
    public bool SetPassword(string password)
    {
      return true;
    }

    /// <summary>
    /// Returns the status of the object type supporting.
    /// </summary>
    public static bool IsSupportedType(string typeName)
    {
      if (string.IsNullOrEmpty(typeName))
      {
        return false;
      }
      // Matching ignores case and outer spaces, so " Int32 " is supported.
      typeName = typeName.ToLower().Trim();
      //
      switch (typeName)
      {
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
        case "point":
        case "pointf":
        case "size":
        case "sizef":
        case "rectangle":
        case "rectanglef":
        case "color":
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
        case "arraylist":
          return true;
      }
      return false;
    }

    public static bool IsSupportedType(Type type)
    {
      // Compares the short type name only, so types from any namespace that share these names also
      // match; generic lists do not, but ArrayList does.
      return IsSupportedType(type.Name.ToLower());
    }

    internal static object getEnumValue(object o, ref Type my_enum_type)
    {
      if (o == null)
      {
        return null;
      }
      //
      Type enumType = Enum.GetUnderlyingType(o.GetType());
      try
      {
        // Converts the enum to its underlying integer type, which is also returned through
        // my_enum_type.
        o = Convert.ChangeType(o, enumType);
      }
      catch (Exception e)
      {
        viosException("getEnumValue#726", e, "ENUM_CONVERT_BYTES_SIZE is too small for Enum [{0}] !", my_enum_type);
      }
      //
      my_enum_type = enumType;
      return o;
    }

    internal static object getEnumValue(object o, ref string my_enum_type)
    {
      if (o == null)
      {
        return null;
      }
      //
      Type enumType = Enum.GetUnderlyingType(o.GetType());
      try
      {
        o = Convert.ChangeType(o, enumType);
      }
      catch (Exception e)
      {
        viosException("getEnumValue#920", e, "ENUM_CONVERT_BYTES_SIZE is too small for Enum [{0}] !", my_enum_type);
      }
      //
      my_enum_type = enumType.Name.ToLower();
      return o;
    }
    #endregion eof SUPPORTED evcerything

    #region private
    internal bool AddObject(IObjectSaving iObjs)
    {
      if (rootSaver == null)
      {
        // error.
        viosException("AddObject#809", null, "TODO:exc!809");
      }
      if (iObjs == null)
      {
        return false;
      }
      //
      VIOS_Object vo = getViOSObject(iObjs);
      if (vo == null)
      {
        return false;
      }
      //
      /* if our table detected the iObjs will return false,
       * else returns true.
       * We dont care that either position will be found or not,
       * */
      if (allowRandomAccess)
      {
        // The table records the object only in random-access mode; GIDs and level handling below
        // still run in both modes.
        memTable.AddObject(iObjs, vo, true);
      }

      //
      Point p_gid = memTable.GetGID();
      int start_ptr = rootSaver.SavePtr;
      if (ENGINE__ENABLE_DEBUGGING)
      {
        addDebug("SAVE_OBJECT [{0:0000000}] [{1}] ID={2}",
         start_ptr,
         vo.TypeName,
         GetGidString(p_gid));
      }
      //
      foreach (VIOS_Field vif in vo.Fields)
      {
        // Fields are written in vo.Fields order; without a member table the loader depends on the
        // same order.
        rootSaver.saveValue(vif, iObjs, p_gid);
      }
      //
      memTable.LevelDown();
      //
      if (ENGINE__ENABLE_DEBUGGING)
      {
        addDebug("END_SAVE_OBJECT [{0:0000000}-{1:0000000}] [{2}, Fields={3}]",
          start_ptr,
          rootSaver.SavePtr,
          vo.TypeName,
          vo.Fields.Length);
      }
      //
      return true;
    }

    internal bool RestoreObject(IObjectSaving iObjs)
    {
      if (rootLoader == null)
      {
        // error
        viosException("RestoreObject#842", null, "TODO:exc!809");
      }
      if (iObjs == null)
      {
        return false;
      }
      //
      VIOS_Object vo = getViOSObject(iObjs);
      if (vo == null)
      {
        return false;
      }



      //
      memTable.LevelUp(iObjs, vo.Access);


      //
      Point p_gid = memTable.GetGID();
      int start_ptr = rootLoader.LoadPtr;
      if (ENGINE__ENABLE_DEBUGGING)
      {
        addDebug("RESTORE_OBJECT [{0:0000000}] [{1}] ID={2}",
         start_ptr,
         vo.TypeName,
         GetGidString(p_gid));
      }

      MemberItem mi = null;
      // MemberTable: part 1
      if (memTable != null && allowRandomAccess)
      {
        // A stored member list gives the saved field order and types, so renamed or reordered
        // fields can still be found.
        mi = memTable.GetObject(vo.TypeName);
      }
      if (mi == null)
      {
        // Without a table the current class field order is used, which must match the order used
        // on save.
        mi = new MemberItem(vo); // the class fields shoiuld be order!
      }

      // Save for the standard loader session
      rootLoader.access = mi.Access;

      //
      NLListString fields = mi.Members;
      // Only Random-access classes are read from saved offsets; Direct ones are read in sequence.
      PosItem pi = (mi.Access == ObjectAccess.Random) ? memTable.GetPosItem(mi.Index, p_gid) : null;
      int my_ptr = 0;

      for (int i = 0; i < fields.Count; i++)
      {
        if (pi != null)
        {
          // With a position entry, each member is read from its saved offset instead of in
          // sequence, which allows skipping.
          my_ptr = pi.Ptrs[i];
          rootLoader.SetLoadPtr(my_ptr);
        }
        VIOS_Field vif = vo.GetByVarName(fields[i]);
        // Members missing from the current class are skipped; without a position table, their
        // bytes are not consumed.
        if (vif != null)
        {
          // can be null !
          rootLoader.loadValue(vif, iObjs, mi.MembersTypes[i]);
        }
      }
      //
      if (ENGINE__ENABLE_DEBUGGING)
      {
        addDebug("END_RESTORE_OBJECT [{0:0000000}-{1:0000000}] [{2}]",
          start_ptr,
          rootLoader.LoadPtr,
          vo.TypeName);
      }
      memTable.LevelDown();
      //
      return true;
    }

    internal static void viosException(string code, Exception ex, string msg, params object[] args)
    {
      string info = msg;
      if (args.Length!=0)
      {
        // additional information
        info = string.Format(msg, args);
      }
      // additional coding information
      string my_msg = string.Format("{2}: {0}: {1}",
        code,
        info,
        MY_VERSION);
      //
      if (ON_EXCEPTION_THROWED != null)
      {
        // Exception has been added by host
        Exception ex2 = new Exception(my_msg, ex);
        // The host handler runs before any throw and receives the wrapped exception as sender.
        ON_EXCEPTION_THROWED(ex2, EventArgs.Empty);
      }

      // When exceptions are ignored the caller carries on after this returns, so callers must
      // handle their own fallback values.
      if (!ENGINE__IGNORE_EXCEPTIONS)
      {
        NLExcepts.CreateAndThrow(ex, my_msg);
      }
    }

    internal ObjectAccess GetLoadAccess(IObjectSaving iObjs)
    {
      VIOS_Object vo = getViOSObject(iObjs);
      if (vo == null)
      {
        return ObjectAccess.Direct;
      }
      //
      return vo.Access;
    }

    VIOS_Object getViOSObject(IObjectSaving iObjs)
    {
      if (iObjs == null)
      {
        return null;
      }
      //
      string className = getClassName(iObjs);
      //
      VIOS_Object vObj = objects.GetThisType(className);
      if (vObj == null)
      {
        // If there is no object type in our table.
        vObj = scanObject(iObjs);
        // Type descriptors are cached by class name, so two types sharing a VIOS class name share
        // the first type's field list.
        objects.AddObj(vObj);
      }
      return vObj;
    }
    #endregion private

    #region static
    /// <summary>
    /// Returns object information.
    /// </summary>
    public string GetObjects(string separator)
    {
      StringBuilder sb = new StringBuilder();
      if (objects == null)
      {
        return "No objects!";
      }
      //
      foreach (VIOS_Object vs in objects)
      {
        sb.Append(vs.ToString());
        sb.Append(separator);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Returns the class name field (from VIOSAttribute).
    /// </summary>
    /// <param name="obj">
    /// Object to check.
    /// </param>
    /// <param name="throwException">
    /// Error in case tha className is empty.
    /// </param>
    /// <param name="class_attrs">
    /// to speed up the process
    /// </param>
    /// <returns>
    /// Returns the class name if the class has VIOSAttribute, else returns Empty.
    /// </returns>
    internal static string getClassName(object obj, bool throwException = false, VIOSAttribute[] class_attrs = null)
    {
      if (obj == null)
      {
        return string.Empty;
      }
      if (class_attrs == null)
      {
        // Inherited attributes are included here, while checkObjectForVIOS looks only at
        // attributes declared on the type itself.
        class_attrs = obj.GetType().GetCustomAttributes(typeof(VIOSAttribute), true) as VIOSAttribute[];
      }
      //
      string str = string.Empty;
      if (class_attrs.Length >= 1)
      {
        str = class_attrs[0].VarName;
      }
      //
      if (string.IsNullOrEmpty(str))
      {
        // When exceptions are ignored the empty name is returned, and objects then collide in the
        // cache under an empty class name.
        viosException("GetClassName#1085", null, "Class [{0}] doesn't have attribute [VIOS( \"class_name\" )]",
          obj.GetType().FullName);
        return string.Empty;
      }
      return str;
    }

    internal static ObjectAccess getAccess(object obj, VIOSAttribute[] class_attrs)
    {
      if(obj==null)
      {
        return ObjectAccess.Direct;
      }
      if (class_attrs.Length == 0)
      {
        return ObjectAccess.Direct;
      }
      return class_attrs[0].Access;
    }

    internal static bool checkObjectForVIOS(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      //
      VIOSAttribute[] declType = obj.GetType().GetCustomAttributes(typeof(VIOSAttribute), false) as VIOSAttribute[];
      if (declType == null || declType.Length == 0)
      {
        return false;
      }
      return true;
    }

    /// <param name="obj"></param>
    /// <param name="checkType">
    /// Check a different type.
    /// </param>
    internal static VIOS_Object scanObject(object obj, Type checkType = null)
    {
      if (obj == null)
      {
        return null;
      }
      Type t1 = obj.GetType();
      if (checkType != null)
      {
        t1 = checkType;
      }
      //
      VIOS_Fields list = new VIOS_Fields();
      VIOS_Object oa = new VIOS_Object();

      //
      VIOSAttribute[] att1 = t1.GetCustomAttributes(typeof(VIOSAttribute), true) as VIOSAttribute[];

      //
      oa.ClassName = getClassName(obj, false, att1); // classname logically can't be empty. Throws an error if empty.
      oa.Access = getAccess(obj, att1);
      oa.TypeName = t1.FullName;

      //
      if(readAttrs_NLOS == null)
      {
        readAttrs_NLOS = new Attribute[] { new VIOSAttribute() };
      }
      // Only properties carrying a VIOSAttribute are returned here.
      PropertyDescriptorCollection pc = TypeDescriptor.GetProperties(t1,readAttrs_NLOS);

      // Also read non-public fields.
      FieldInfo[] fis = t1.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

      foreach (PropertyDescriptor prop in pc)
      {
        VIOSAttribute att_ = prop.Attributes[typeof(VIOSAttribute)] as VIOSAttribute;
        if (att_ != null)
        {
          // Attribs have to be real.
          list.AddSafely(new VIOS_Field(att_, prop, null));
        }
      }

      foreach (FieldInfo fi in fis)
      {
        VIOSAttribute[] atts = fi.GetCustomAttributes(typeof(VIOSAttribute), true) as VIOSAttribute[];
        if (atts.Length == 0) continue;
        // Only one VIOS Attribute allowed, they are VIOS fields.
        list.AddSafely(new VIOS_Field(atts[0], null, fi));
      }

      oa.Fields = list.ToArray();
      return oa;
    }
    #endregion static
  }
}
