using System;
using System.Collections.Generic;

namespace ZalviTo.DalsanoSerializer
{
  /// <summary>
  /// DalsanoAttribute declares information about VIOS fields.
  /// </summary>
  [Serializable,
  AttributeUsage(AttributeTargets.Class |
  AttributeTargets.Struct |
  AttributeTargets.Enum |
  AttributeTargets.Property |
  AttributeTargets.Field,
  AllowMultiple = false)]
  public class VIOSAttribute : Attribute
  {
    // variables
    protected internal string VarName, VarType;
    /// <summary>
    /// Set by the engine, not by the public constructor; ToString needs it to be non-null.
    /// </summary>
    protected internal Type DataType;
    protected internal int Size;
    protected internal ObjectAccess Access;

    /// <summary>
    /// Special for ZalviTo.
    /// </summary>
    internal VIOSAttribute() { }

    /// <summary>
    /// All VIOS serializable objects must have access from the parent class.
    /// </summary>
    /// <param name="varName">
    /// Variable name for the saving file.
    /// Maximum VIOSDefinitons.MAX_STRING_LENGTH characters.
    /// </param>
    /// <param name="varType">
    /// Type of the saved variable. A type is better, because of safe loading.
    /// </param>
    /// <param name="access">
    /// Parent class - CODE+RESOURCE access.
    /// </param>
    public VIOSAttribute(string varName = "", string varType = "", ObjectAccess access = ObjectAccess.Direct)
    {
      VarName = varName;
      // The global flag is read when the attribute is built, so changing it later does not affect
      // attributes already created.
      if (DalsanoSerializer.ENGINE__IGNORE_OWN_TYPE_DEFINITIONS)
      {
        varType = string.Empty;
      }
      VarType = varType;
      Access = access;
    }

    /// <summary>
    /// ToString.
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0} [{1}] type={2}, access={3}", VarName, VarType, DataType.FullName, Access);
    }
  }

  /// <summary>
  /// On own class resolving events.
  /// </summary>
  internal class OwnObjectItem
  {
    internal Type ObjType;
    internal OwnObjectSaver ObjSaver;
    internal OwnObjectLoader ObjLoader;

    /// <summary>Info</summary>
    public override string ToString()
    {
      // Needs ObjType to be set, which AddObjectResolver always does.
      return string.Format("[{0}] saver=[{1}] loader=[{2}]", ObjType.FullName, ObjSaver, ObjLoader);
    }
  }
  /// <summary>
  /// List of own object.
  /// </summary>
  internal class OwnObjectList : List<OwnObjectItem>
  {
  }

  /// <summary>
  /// VIOS object descriptor.
  /// </summary>
  [Serializable]
  class VIOS_Object
  {
    /// <summary>
    /// Type name of the object.
    /// </summary>
    internal string TypeName;

    /// <summary>
    /// Class name, if defined in the class VIOSAttributes parameter.
    /// Can be also used as version id.
    /// </summary>
    internal string ClassName;

    /// <summary>
    /// Fields of the class.
    /// Also search them in properties.
    /// </summary>
    internal VIOS_Field[] Fields;

    /// <summary>
    /// Access level of a class.
    /// </summary>
    internal ObjectAccess Access;

    #region NOT-SERIALIZED
    /// <summary>
    /// Returns true if the object has fields.
    /// </summary>
    internal bool HasFields
    {
      get
      {
        return (Fields != null && Fields.Length != 0);
      }
    }
    #endregion NOT-SERIALIZED

    #region PUBLIC
    /// <summary>
    /// Returns the VIOS variable with the selected var-name.
    /// </summary>
    internal VIOS_Field GetByVarName(string name)
    {
      if (Fields == null)
      {
        // No field.
        return null;
      }
      //
      foreach (VIOS_Field f in Fields)
      {
        // Matching is exact and case-sensitive.
        if (f.VarName == name)
        {
          return f;
        }
      }
      return null;
    }
    #endregion PUBLIC

    #region OVERRIDE
    /// <summary>
    /// Returns details.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // Each field is cast to VIOSAttribute during enumeration, so this holds only if VIOS_Field
      // derives from it.
      foreach (VIOSAttribute va in Fields)
      {
        sb.AppendFormat("{0}[{1}],  ", va.VarName, va.VarType);
      }
      //
      return string.Format("CLASS {0}[{2}]:: {1}", ClassName, TypeName, sb.ToString());
    }
    #endregion OVERRIDE
  }

  /// <summary>
  /// This table contains all registered VIOS type.
  /// </summary>
  [Serializable]
  class VIOS_Objects : List<VIOS_Object>
  {
    /// <summary>
    /// Adds a new VIOS objekt to our table.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>
    /// Returns true if object successfully added, else returns false.
    /// </returns>
    internal bool AddObj(VIOS_Object obj)
    {
      if (obj == null)
      {
        return false;
      }
      //
      if (GetThisType(obj.ClassName) != null)
      {
        // already in our table.
        return false;
      }
      //
      Add(obj);
      // added.
      return true;
    }

    /// <summary>
    /// Checks if the table contains the type, 
    /// </summary>
    internal VIOS_Object GetThisType(string className)
    {
      return Find((s) =>
      {
        return s.ClassName == className;
      });
    }
  }
}
