/*
 * Holds one logged change to a text as public fields. It is filled either through the
 * parameterless constructor or from a positional list of at least ten raw values, each converted
 * through NLConvs into its field.
 */
namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
	using System;
	using System.Collections;

	[Serializable]
	public class RemoteArxTextLogItem
	{
		public int     DbId;
		public DateTime Datum;
		public string UserLogin;
		public int UserId;
		public string Event;
		public int TextIndex;
		public string TextId;
		public string Lang;
		public string OldText;
		public byte OldTextStatus;
		public int TextVersion;
	
		public override string ToString() => $"DbID={DbId} ID={TextId} INDEX={TextIndex} (Login={UserLogin} #{UserId}) LANG={Lang}";

		public RemoteArxTextLogItem() { }

		internal RemoteArxTextLogItem(ArrayList items)
		{
			// A null list or one with fewer than ten values leaves every field at its default
			// instead of throwing.
			if (items == null || items.Count < 10)  return;
			DbId = NLConvs.PInt(items[0], 0);
			Datum = NLConvs.PDateTime(items[1]);
			UserLogin = NLConvs.PString(items[2]);
			UserId = NLConvs.PInt(items[3], 0);
			Event = NLConvs.PString(items[4]);
			TextIndex = NLConvs.PInt(items[5], 0);
			TextId = NLConvs.PString(items[6]);
			Lang = NLConvs.PString(items[7]);
			OldText = NLConvs.PString(items[8]);
			OldTextStatus = NLConvs.PByte(items[9], 0);
			// The eleventh value is optional, so without it TextVersion stays 0.
			if (items.Count > 10) TextVersion = NLConvs.PInt(items[10], 0);
		}
	}
}
