#region ===============================================-===
/* ------------------------------------------------------

name:  ZalviTo.NLListNamesCount (class)
desc:  DictionaryBase: list of (key=nameOfObject)=>count of items
       default count number is 1

*/
#endregion

using System;
using System.Collections;

namespace ZalviTo
{
  /// <summary>
  /// Counts occurrences per key. Object keys are stored by their ToString text, so two objects with
  /// the same text share one counter. Only Remove and ClearById use CountMinimum; Add stores n as
  /// given, even when it is negative.
  /// </summary>
  [Serializable]
  public class NLListNamesCount : DictionaryBase, ICloneable
  { 
    #region vars
    
    /// <summary>
    /// Floor for Remove and the value ClearById sets. Clone does not copy it, so a clone starts at
    /// 0.
    /// </summary>
    public int CountMinimum = 0; //minimum of counter integer, when using Remove()

    #endregion

    #region methods

    //just properties exposing the members of the interface.
    public virtual System.Collections.ICollection Keys
    {
      get{ return( this.Dictionary.Keys ); }
    }

    public virtual System.Collections.ICollection Values
    {
      get{ return( this.Dictionary.Values ); }
    }

    //add directly with Value

    /// <summary>
    /// Add item to list. If the list contains item already,
    /// it increments count value.
    /// For the first time of adding the count value is 1.
    /// </summary>
    /// <param name="objectId"></param>
    /// <param name="n"></param>
    /// <returns></returns>
    public virtual bool Add(object objectId, int n = 1)
    {
      if (objectId == null) return false;
      return this.Add(objectId.ToString(), n);
    }

    public virtual bool Add(string id, int n = 1)
    {
      if (String.IsNullOrEmpty(id)) return false;
      //count has Count + n

      object value = Dictionary[id];
      // The indexer returns null for a missing key, so null here means the key is new.
      if (value != null)
      {
        //exists item in list
        int cnt = (int)value;
        cnt += n;
        Dictionary[id] = cnt;
        return true;
      }
      //zalozeni
      Dictionary.Add(id, n);
      return true;
    }

    public virtual bool Remove(object objectId, int n = 1)
    {
      if (objectId == null) return false;
      return Remove(objectId.ToString(), n);
    }

    public virtual bool Remove(string id, int n = 1)
    {
      if (String.IsNullOrEmpty(id)) return false;
      //remove n or until CountMinimum
      object value = Dictionary[id];
      if (value == null) return false;
      //count has Count +-n
      int cnt = (int)value;
      cnt -= n;
      // Example: count 2, n 5, CountMinimum 0 stores 0. The key is kept; only RemoveKey deletes
      // it.
      if (cnt < CountMinimum) cnt = CountMinimum; 

      Dictionary[id] = cnt;
      return true;
    }

    /// <summary>
    /// Delete the item from list
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool RemoveKey(string key)
    {
      if (String.IsNullOrEmpty(key)) return false;
      //check string value
      if (Dictionary[key] == null) return false;
      //remove existing item from list
      Dictionary.Remove(key);
      return true;
    }

    public bool RemoveKey(object objectKey)
    {
      if (objectKey == null) return false;
      return RemoveKey(objectKey.ToString());
    }

    public virtual void ClearById(string id)
    {
      if (Dictionary[id] != null)
      {
        Dictionary[id] = CountMinimum;
        return;
      }
      Add(id, CountMinimum);
    }

    public virtual void ClearById(object objectKey)
    {
      if (objectKey == null) return;
      ClearById(objectKey.ToString());
    }


    /// <summary>
    /// Returns -1 only when the list is empty and 0 for a key missing from a non-empty list, so
    /// callers can tell the two apart.
    /// </summary>
    public int GetCounts(string id)
    {
      //get count of the item key id    
      if (Dictionary.Count == 0) return -1;
      //neni id? ->0
      if (Dictionary[id] == null) return 0;
      //exists id? ->Count
      return (int)Dictionary[id];
    }

    public int GetCounts(object objectId)
    {
      if (objectId == null) return -1;
      return GetCounts(objectId.ToString());
    }

    public int GetTotalCounts()
    {
      int cnt = 0;
      foreach (string key in Dictionary.Keys)
      {
        cnt += (int)Dictionary[key];
      }
      return cnt;
    }

    //get minimum counts from keys
    public int GetMinimumValue()
    {
      // An empty list returns int.MaxValue here and int.MinValue from GetMaximumValue.
      int minimum = int.MaxValue;
      int ncnt = 0;
      foreach (string key in Dictionary.Keys)
      {
        ncnt = (int)Dictionary[key];
        if (ncnt < minimum) minimum = ncnt;
      }
      return minimum;
    }
    public int GetMaximumValue()
    {
      int maximum = int.MinValue;
      int ncnt = 0;
      foreach (string key in Dictionary.Keys)
      {
        ncnt = (int)Dictionary[key];
        if (ncnt > maximum) maximum = ncnt;
      }
      return maximum;
    }

    //get Key with maximum value
    public string GetMaximumCounts()
    {
      // Ties go to the key met first in hashtable order, which is not insertion order. An empty
      // list returns string.Empty.
      int maximum = int.MinValue;
      int ncnt = 0;
      string retkey = string.Empty;
      foreach (string key in Dictionary.Keys)
      {
        ncnt = (int)Dictionary[key];
        if (ncnt > maximum)
        {
          maximum = ncnt;
          retkey = key;
        }
      }
      return retkey;
    }
    //get key with minimum value
    public string GetMinimumCounts()
    {
      int minimum = int.MaxValue;
      int ncnt = 0;
      string retkey = string.Empty;
      foreach (string key in Dictionary.Keys)
      {
        ncnt = (int)Dictionary[key];
        if (ncnt < minimum)
        {
          minimum = ncnt;
          retkey = key;
        }
      }
      return retkey;
    }

    //---- CONSTRUCTORS ------------------------------>

    public NLListNamesCount()
    {
    }

    #endregion
    
    #region metody

    public override string ToString()
    {
      System.Text.StringBuilder strB = new System.Text.StringBuilder();
      strB.AppendFormat("[{0}]", this.Keys.Count);

      if (this.Keys.Count > 0)
      {
        strB.Append(" >> ");
        //... iterate values
        foreach (string key in this.Keys)
        {
          strB.AppendFormat("{0}:{1}, ", key, GetCounts(key));
        }
      }
      NLTexts.RemoveIfEnd(ref strB, ", ");
      return strB.ToString();
    }

    /// <summary>
    /// Returns sorted key List by value
    /// </summary>
    /// <param name="sortDescending"></param>
    /// <param name="format"></param>
    /// <returns></returns>
    public string[] GetSortedList(bool sortDescending, string format)
    {
      //atomic clone will be used to compare counters
      //   and original one will remain without changing

      bool useNoFormat = true;
      // useNoFormat ends up true only when a format is given. Then {0} is the key and {1} its
      // count, e.g. "{0}={1}" gives "a=3".
      if (String.IsNullOrEmpty(format))
      {
        format = "{0}";
        useNoFormat = false;
      }

      NLListString retList = new NLListString();
      int val = 0;
      // Selection sort on a copy. Each pass takes the lowest (or highest) remaining count and
      // removes that key from the copy, so this list stays unchanged. Cost grows with the square
      // of the key count, and equal counts come out in hashtable order.
      NLListNamesCount clonedList = (NLListNamesCount)this.Clone();
      string maxkey = null;

      for (int n = 0; n < this.Count; n++)
      {
        maxkey = null;
        val = Int32.MaxValue;        
        if (sortDescending) val = Int32.MinValue;
        //easy version is to do double wrong loop, because
        //  you don't know, how big will the array for pass in parameter.
        //HINT: it's for loop realized for n<list.Count
        //(NOTE: if(Count==0) no loop'ing)
        foreach (string key in clonedList.Keys)
        {
          int vv = clonedList.GetCounts(key);
          if (!sortDescending)
          {
            if (vv < val)
            {
              val = vv;
              maxkey = key; //'set the winner - one step for all'
            }
          }
          else if (vv > val)
          {
            val = vv;
            maxkey = key;
          }

        } //while less than sourcelist.Count
        if (maxkey != null)
        {
          clonedList.RemoveKey(maxkey); //'take the winner out'
          if (useNoFormat)
          {
            // The count is read from this list because the key was just removed from the copy.
            maxkey = String.Format(format, maxkey, this.GetCounts(maxkey));
          }

          retList.Add(maxkey);
        }

      } //for n<this.Count

      return retList.ToArray();
    }

    /// <summary>
    /// return deep copy of list, but not objects
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      //returns deep copy of list
      NLListNamesCount cp = new NLListNamesCount();
      // Rebuilt through Add, so each copied count equals the original.
      foreach (string key in this.Keys)
      {
        cp.Add(key, this.GetCounts(key));
      }
      return cp;
    }

    #endregion


  }
}
