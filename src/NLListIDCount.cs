#region ===============================================-===
/* ------------------------------------------------------

name:  ZalviTo.NLListIDCount (class)
desc:  DictionaryBase: list of (key=ID)=>count of items
       ~ NLListNamesCount
       default count number is 1

*/
#endregion

using System;
using System.Collections;

namespace ZalviTo
{
  /// <summary>
  /// Same counting rules as NLListNamesCount, but with int keys. Add and Remove return nothing, and
  /// a Remove on a missing id does nothing.
  /// </summary>
  [Serializable]
  public class NLListIDCount : DictionaryBase, ICloneable
  { 
    #region vars
    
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
    public virtual void Add(int id, int n = 1)
    {
      // Keys are boxed ints, which the hashtable compares by value, so the same id finds the same
      // entry.
      object value = Dictionary[id];
      if ( value != null )//existuji hodnoty
      {
        //existuje item v Listu
        int cnt = (int)value;
        cnt += n;
        Dictionary[id] = cnt;
        return;
      }
      //zalozeni
      Dictionary.Add(id, n);
    }

    /// <summary>
    /// Delete the item from list
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool RemoveKey(int key)
    {
      //check string value
      if (Dictionary[key] == null) return false;
      //remove existing item
      Dictionary.Remove(key);
      return true;
    }

    public virtual void Remove(int id, int n = 1)
    {
      //remove n or until CountMinimum
      object value = Dictionary[id];
      if (value != null)//existuji hodnoty
      {
        //existuje item v Listu
        int cnt = (int)value;
        cnt -= n;
        // Example: count 1, n 3, CountMinimum 0 stores 0. The id stays in the list.
        if (cnt < CountMinimum) cnt = CountMinimum;
        Dictionary[id] = cnt;
        return;
      }
      return;
    }



    /// <summary>
    /// A missing id is created with CountMinimum as its count.
    /// </summary>
    public virtual void ClearById(int id)
    {
      if (Dictionary[id] != null)
      {
        Dictionary[id] = CountMinimum;
        return;
      }
      Add(id, CountMinimum);
    }

    /// <summary>
    /// -1 means the list is empty; 0 means this id is absent from a non-empty list.
    /// </summary>
    public int GetCounts(int id)
    {
      //vrati pocet daneho itemu s danym ID

      if (this.Dictionary.Count == 0) return -1;
      //neni id? ->0
      if (Dictionary[id] == null) return 0;
      //je cislo ->Count
      return (int)this.Dictionary[id];
    }
    public int GetTotalCounts()
    {
      int cnt = 0;
      foreach (int key in Dictionary.Keys)
      {
        cnt += (int)this.Dictionary[key];
      }
      return cnt;
    }
    public int GetMinimumValue()
    {
      int minimum = int.MaxValue;
      int ncnt = 0;
      foreach (int key in Dictionary.Keys)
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
      foreach (int key in this.Dictionary.Keys)
      {
        ncnt = (int)Dictionary[key];
        if (ncnt > maximum) maximum = ncnt;
      }
      return maximum;
    }

    /// <summary>
    /// Returns the id with the highest count, and ties go to the first id in hashtable order. An
    /// empty list returns int.MinValue, as it does for GetMinimumCounts.
    /// </summary>
    public int GetMaximumCounts()
    {
      //vrati ID, ktery ma maximalni hodnotu = Value

      int maximum = int.MinValue;
      int ncnt = 0;
      int retkey = int.MinValue;
      foreach (int key in this.Dictionary.Keys)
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
    public int GetMinimumCounts()
    {
      int minimum = int.MaxValue;
      int ncnt = 0;
      int retkey = int.MinValue;
      foreach (int key in this.Dictionary.Keys)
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

    public NLListIDCount()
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
        foreach (int key in this.Keys)
        {
          strB.AppendFormat("#{0}:{1}, ", key, GetCounts(key));
        }
      }
      NLTexts.RemoveIfEnd(ref strB, ", ");
      return strB.ToString();
    }

    public string[] GetSortedList(bool sortDescending, string format)
    {
      //atomic clone will be used to compare counters
      //  and original one will remain without changing

      bool useNoFormat = true;
      if (String.IsNullOrEmpty(format))
      {
        format = "{0}";
        useNoFormat = false;
      }

      NLListString retList = new NLListString();
      // Each pass picks the lowest (or highest) remaining count from the copy and removes that id,
      // leaving this list unchanged.
      NLListIDCount clonedList = (NLListIDCount)this.Clone();
      int val = 0;
      int maxkey = int.MinValue;
      string sMaxKey = null;

      for (int n = 0; n < this.Count; n++)
      {
        maxkey = 0;
        val = Int32.MaxValue;
        if (sortDescending) val = Int32.MinValue;
        //easy version is to do double wrong loop, because
        //  you don't know, how big will the array for pass in parameter.
        //HINT: it's for loop realized for n<list.Count
        //(NOTE: if(Count==0) no loop'ing)
        foreach (int key in clonedList.Keys)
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
          else
          {
            if (vv > val)
            {
              val = vv;
              maxkey = key;
            }
          }
        } //while less than sourcelist.Count
        if (maxkey != Int32.MinValue)
        {
          clonedList.RemoveKey(maxkey); //'take the winner out'
          // Without a format the id is returned as plain text. With one, {0} is the id and {1} its
          // count, e.g. "#{0}: {1}" gives "#7: 3".
          sMaxKey = maxkey.ToString();
          if (useNoFormat)
          {
            // The count comes from this list because the id is already gone from the copy.
            sMaxKey = String.Format(format, maxkey, this.GetCounts(maxkey));
          }
          retList.Add(sMaxKey);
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
      //vraci hlubokou kopii listu, nikoliv jeho polozek (objekty)
      NLListIDCount cp = new NLListIDCount();
      // Copies ids and counts only; the copy's CountMinimum starts at 0.
      foreach (int key in this.Keys)
      {
        cp.Add(key, GetCounts(key));
      }
      return cp;
    }

    #endregion


  }
}
