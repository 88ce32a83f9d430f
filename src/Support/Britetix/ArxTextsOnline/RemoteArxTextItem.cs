namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;

  [Serializable]
  public class RemoteArxTextList : List<RemoteArxTextItem>
  { }

  [Serializable]
  public class RemoteArxTextItem
  {
    public string Id;
    public int Index;
    public string Lang;
    public string Text;
    public bool IsMultiline;
    public byte Status;

    public string Cfg;
    public int TextVersion;
    public byte UsedStatus;
    public string User;
    public DateTime LastChanged;
    public int DbId;

    public RemoteArxTextItem() { }

    /// <summary>
    /// Reads a positional row of at least 12 columns; a null or shorter row leaves every field at
    /// its default.
    /// </summary>
    internal RemoteArxTextItem(ArrayList items)
    {
      if (items == null) return;
      if (items.Count < 12) return;
      // Columns 4 and 8 are skipped, and IsMultiline and UsedStatus are not set from the row.
      this.Index = NLConvs.PInt(items[0], 0);
      this.Id = NLConvs.PString(items[1]);
      this.Lang = NLConvs.PString(items[2]);
      this.Text = NLConvs.PString(items[3]);
      this.Cfg = NLConvs.PString(items[5]);
      this.TextVersion = NLConvs.PInt(items[6], 0);
      this.Status = NLConvs.PByte(items[7], (byte)0);
      this.User = NLConvs.PString(items[9]);
      this.LastChanged = NLConvs.PDateTime(items[10]);
      this.DbId = NLConvs.PInt(items[11], 0);
    }

    public override string ToString()
    {
      return string.Format("ID={0} INDEX={1} (Status={2}), Used={3}, Lang={4})", this.Id, this.Index, this.Status, this.UsedStatus, this.Lang);
    }
  }
}
