#region ===============================================-=
/* ------------------------------------------------------

name:  NLListID (class)
desc:  DictionaryBase: list of int<key> and item different typed

*/
#endregion

using System;
using System.Collections;

namespace ZalviTo
{
  /// <summary>
  /// Keeps objects under int ids in the Hashtable-backed storage of DictionaryBase. An id missing
  /// from that storage reads as null, so an id stored with a null item looks absent to GetItem and
  /// ContainsId.
  /// </summary>
  [Serializable]
  public class NLListID : DictionaryBase, ICloneable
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
    public object this[int id]
    {
      // Returns null for an unknown id instead of throwing; the setter adds a new id or overwrites
      // an existing one.
      get{ return( Dictionary[ id ] ); }
      set{  Dictionary[ id ] = value; }
    }

    public virtual void Add(int id, object item)
    {
      // Checking first turns a duplicate id into an overwrite, where a plain Dictionary.Add would
      // throw.
      if (Dictionary.Contains(id))
      {
        SetItem(id, item);
        return;
      }
      Dictionary.Add(id, item);
    }

    public virtual void AddOrSet(int id, object item)
    {
      AddUpdate(id, item);
    }

    public virtual void AddUpdate(int id, object item)
    {
      // Either branch leaves id mapped to item. The Add path is taken only on an empty list, where
      // every read is null.
      if ((this.Dictionary.Count == 0) && (Dictionary[id] == null))
      {
        Add(id, item);
      }
      else
      {
        SetItem(id, item);
      }
    }
    


    //get first object from list
    public virtual object GetFirst()
    {
      // Hashtable enumeration order decides which non-null value comes first, so it is not
      // necessarily the earliest one added.
      foreach (object obj in Dictionary.Values)
      {
        if (obj != null) return obj;
      }
      return null;
    }



    public virtual object GetItem(int id)
    {
      if ( this.Dictionary.Count == 0 ) return null;
      return ( Dictionary[id] );
    }

    public virtual void SetItem(int id, object obj)
    {
      Dictionary[id] = obj;
    }

    public bool Contains(object obj)
    {
      // Matches keys only, so pass the id as an int: a string "5" does not find key 5.
      return (Dictionary.Contains( obj ));
    }

    public bool ContainsId(int id)
    {
      // After Add(5, null), Contains(5) is true but ContainsId(5) is false.
      return (Count == 0) ? false : (GetItem(id) != null);
    }

    public void RemoveById(int id)
    {
      Dictionary.Remove(id);
    }

    //---- CONSTRUCTORS ------------------------------>

    public NLListID()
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
        foreach (int key in this.Keys)
        {
          item = GetItem(key);
          if(item==null) val = "NULL"; 
          else val = NLTexts.StringCut(NLConvs.PString(item), 20, " ...", false);
          strB.AppendFormat("#{0}:{1}, ", key, val);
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
      NLListID cp = new NLListID();
      foreach (int key in this.Dictionary.Keys)
      {
        object item = this.Dictionary[key];
        // The copy gets its own key set but shares every item reference with this list.
        cp.Add(key, item);
      }
      return cp;
    }
  
    #endregion


  }
}
