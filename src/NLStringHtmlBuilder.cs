namespace ZalviTo
{
	using System;

	/// <summary>
	/// Je obsoleted, použij StringHtmlBuilder
	/// </summary>
	[Obsolete("Use rather class StringHtmlBuilder")]
	public class NLStringHtmlBuilder : StringHtmlBuilder
	{
		/// <summary>
		/// Both constructors hand their arguments straight to StringHtmlBuilder; this type adds
		/// nothing of its own.
		/// </summary>
		public NLStringHtmlBuilder(string startText = null) : base(startText) { }
		public NLStringHtmlBuilder(string startText, params object[] args) : base(startText, args) { }
	}
}
