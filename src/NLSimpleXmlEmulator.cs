namespace ZalviTo
{
	using System.Text;


	/// <summary>
	/// Creates simple XML without XML document.
	/// </summary>
	public class NLSimpleXmlEmulator
	{
		// --- objects ---
		StringBuilder strb;

		private string root;

		// --- vars ---
		private string opened_el;

		private string value_el = string.Empty;


		/// <summary>
		/// Creates new instance.
		/// </summary>
		/// <param name="root">Name of root XML element</param>
		public NLSimpleXmlEmulator( string root )
		{
			// With no root name, no opening tag is written, and EndOfXml writes no closing tag
			// either.
			this.root = root;
			opened_el = null;
			strb = new StringBuilder();
			if( !string.IsNullOrEmpty( root ) )
				strb.AppendFormat( "<{0}>", root );
		}

		/// <summary>
		/// Adds element to xml. Use GetXml to returns xml string.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="val"></param>
		public bool AddElement( string element, object val )
		{
			if( val == null )
				val = string.Empty;

			// end of last element
			endOfElement();

			if( string.IsNullOrEmpty( element ) )
				return false;


			strb.AppendFormat( "<{0}", element );
			opened_el = element;
			// The value is kept until the element is closed, so attributes can still be added to
			// the open start tag.
			value_el = val.ToString();

			return true;
		}

		/// <summary>
		/// Adds simple element onlt with name. Element must be without value and attributes.
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public bool AddElement( string element )
		{
			return AddElement( element, null );
		}

		/// <summary>
		/// Adds attribute to current element.
		/// </summary>
		/// <param name="attr"></param>
		/// <param name="val"></param>
		public bool AddAttr( string attr, object val )
		{
			if( opened_el == null )
				return false;

			if( string.IsNullOrEmpty( attr ) )
				return false;

			if( val == null )
				val = string.Empty;

			strb.AppendFormat( " {0}=\"{1}\"", attr, System.Security.SecurityElement.Escape( val.ToString() ) );

			return true;
		}

		/// <summary>
		/// Appends trailer to current element. Call this when no more attributes
		/// should be appended.
		/// </summary>
		private void endOfElement()
		{
			if( opened_el == null )
				return;

			// value?
			if( !string.IsNullOrEmpty( value_el ) )
			{
				strb.AppendFormat( ">{0}</{1}>", System.Security.SecurityElement.Escape( value_el ), opened_el );
			}
			else
				strb.Append( " />" );

			opened_el = null;
			value_el = null;
		}

		/// <summary>
		/// Appends root end trailer. Must be called to make valid output.
		/// </summary>
		public void EndOfXml()
		{
			// end of element...
			endOfElement();
			// root end
			if( !string.IsNullOrEmpty( root ) )
			{
				strb.AppendFormat( "</{0}>", root );
				// Clearing root makes EndOfXml and GetXml safe to call more than once; the closing
				// tag is added only once.
				root = null;
			}
		}

		/// <summary>
		/// Append end of XML document and return text.
		/// </summary>
		/// <returns></returns>
		public string GetXml()
		{
			EndOfXml();
			return strb.ToString();
		}
	}
}
