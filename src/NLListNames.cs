#region ===============================================-===
/* ------------------------------------------------------

name:  ZalviTo.NLListNames (class)
desc:  DictionaryBase: list of string=key and item different typed

*/
#endregion

using System;
using System.Collections;

namespace ZalviTo
{
  /// <summary>
  /// Keeps objects under string ids. The object overloads use the id's ToString() text, so key 5
  /// and "5" address the same entry. A null object id is ignored on write and reads as null or
  /// false.
  /// </summary>
  [Serializable]
  public class NLListNames : DictionaryBase, ICloneable
  { 
    #region methods

    //just properties exposing the members of the interface.
    public virtual ICollection Keys
    {
      get{ return( this.Dictionary.Keys ); }
    }

    public virtual ICollection Values
    {
      get{ return( this.Dictionary.Values ); }
    }

    //indexer method
    public object this[string id]
    {
      get{ return( Dictionary[ id ] ); }
      set{  Dictionary[ id ] = value; }
    }
    //indexer method
    public object this[object objectId]
    {
      get
      {
        // A string passed as a static object lands here too, and its ToString() returns itself, so
        // it still reaches the same entry.
        if (objectId == null) return null;
        return Dictionary[objectId.ToString()];
      }
      set
      {
        if (objectId == null) return;
        Dictionary[objectId.ToString()] = value; 
      }
    }

    public virtual void Add(object objectId, object item)
    {
      // A null id stores nothing here, while a null string passed to the string overload reaches
      // the Hashtable, which throws ArgumentNullException.
      if (objectId == null) return;
      this.Add(objectId.ToString(), item);
    }

    public virtual void Add(string id, object item)
    {
      // An existing key is overwritten instead of throwing.
      if (Dictionary.Contains(id))
      {
        SetItem(id, item);
        return;
      }
      Dictionary.Add(id, item);
    }

    public virtual void AddOrSet(string id, object item)
    {
      // Behaves the same as Add, because Add already overwrites an existing key.
      Add(id, item);
    }


    //get first not null object from list
    public virtual object GetFirst()
    {
      // Hashtable enumeration order, not insertion order, decides which non-null value is returned
      // first.
      foreach (object obj in Dictionary.Values)
      {
        if (obj != null) return obj;
      }
      return null;
    }



    public virtual object GetItem(string id)
    {
      // An empty list and an unknown id both give null.
      if ( this.Dictionary.Count == 0 ) return null;
      return ( Dictionary[id] );
    }

    public virtual object GetItem(object objectId)
    {
      if (objectId == null) return null;
      return GetItem(objectId.ToString());
    }

    public virtual string GetString(string id, string defaultText = "")
    {
      // defaultText is returned for an empty id, an empty list and a missing or null item.
      if (String.IsNullOrEmpty(id) || Dictionary.Count==0) return defaultText;
      return NLConvs.PString(Dictionary[id], defaultText);
    }

    public virtual void SetItem(string id, object obj)
    {
      Dictionary[id] = obj;
    }

    public virtual void SetItem(object objectId, object obj)
    {
      if (objectId == null) return;
      this.SetItem(objectId.ToString(), obj);
    }


    public bool Contains(object obj)
    {
      // Matches keys as given, so Contains(5) is false even when "5" is stored, while
      // ContainsId(5) converts the id and finds it.
      return (Dictionary.Contains( obj ));
    }

    public bool ContainsId(string id)
    {
      // An id stored with a null item counts as absent here, although Contains reports it.
      return (Count==0) ? false : (GetItem(id) != null);
    }

    public bool ContainsId(object objectId)
    {
      if (objectId == null) return false;
      return ContainsId(objectId.ToString());
    }



    public void RemoveById(string id)
    {
      // A null or empty id is ignored; removing an unknown id does nothing.
      if (String.IsNullOrEmpty(id)) return;
      Dictionary.Remove(id);
    }

    public void RemoveById(object objectId)
    {
      if (objectId == null) return;
      RemoveById(objectId.ToString());
    }

    //---- CONSTRUCTORS ------------------------------>

    public NLListNames()
    {
    }

    #endregion


    #region methods

    public override string ToString()
    {
      System.Text.StringBuilder strB = new System.Text.StringBuilder();
      strB.AppendFormat("[{0}]", this.Count);

      if (this.Keys.Count > 0)
      {
        strB.Append(" >> ");
        //... iterate values
        object item = null;
        string val = null;
        foreach (string key in this.Keys)
        {
          item = GetItem(key);
          if(item==null) val = "NULL"; 
          else val = NLTexts.StringCut(NLConvs.PString(item), 20, " ...", false);
          // Uses the same layout as the int-keyed list, but without the '#' before each key.
          strB.AppendFormat("{0}:{1}, ", key, val);
        }
      }
      NLTexts.RemoveIfEnd(ref strB, ", ");
      return strB.ToString();
    }

    /// <summary>
    /// return deep copy of list, but not objects
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      //vraci hlubokou kopii listu, nikoliv jeho polozek (objekty)
      NLListNames cp = new NLListNames();
      foreach (string key in this.Keys)
      {
        // The copy shares item references with this list. GetItem returns the stored value here
        // because the loop never runs on an empty list.
        cp.Add(key, this.GetItem(key));
      }
      return cp;
    }

    #endregion


  }
}
