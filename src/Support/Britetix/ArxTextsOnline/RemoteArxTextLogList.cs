/*
 * A serializable list that groups text-change log entries into one collection.
 */
namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class RemoteArxTextLogList : List<RemoteArxTextLogItem>
	{
		public RemoteArxTextLogList() { }	
	}
}
