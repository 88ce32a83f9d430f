namespace ZalviTo
{
	using ZalviTo;
	using System;
	using System.Xml;
	using System.Collections;



	/// <summary>
	/// Simple XML read and write ZalviTo based class for creating, reading
	/// simple XML documents without any schema definition.
	/// </summary>
	public class NLSimpleXml
	{
		// --- constants ---

		/// <summary>
		/// Default encoding for XML files/documents.
		/// </summary>
		public static string DEFAULT_XML_ENCODING = "utf-8";

		/// <summary>
		/// Default element name, used when no name of element
		/// is given or detected.
		/// </summary>
		public static string DEFAULT_ELEMENT_NAME = "data";

		// --- vars ---

		// XML document object.
		private XmlDocument xmld;

		// Selected element.
		private XmlElement selElem;

		// Root element.
		private XmlElement rootElem;

		// Element ready to read contents (not null when loaded from string).
		private XmlElement ready_to_read;

		// true if XML is sucessfully loaded from string or created
		// as new object (unserialized).
		private bool xml_sucessfully_loaded;

		/// <summary>
		/// Exception object if there's some exception clached during
		/// document load. Check if it's not null before use it.
		/// </summary>
		public Exception LOAD_EXCEPTION;

		// --- constructors ---

		/// <summary>
		/// Creates new empty XML element as root.
		/// </summary>
		/// <param name="rootName">Name of root element.</param>
		/// <param name="encoding">Encoding of XML document.</param>
		/// <param name="useXmlDeclaration">If true, XML declaration will be added.</param>
		public NLSimpleXml( string rootName, string encoding, bool useXmlDeclaration = true )
		{
			// xml file
			create_root( rootName, encoding, useXmlDeclaration );
		}

		/// <summary>
		/// Creates empty XML document (@see DEFAULT_ELEMENT_NAME)
		/// </summary>
		public NLSimpleXml()
			: this( DEFAULT_ELEMENT_NAME, DEFAULT_XML_ENCODING )
		{
		}

		/// <summary>
		/// Creates new object and fills its xml contents from
		/// 2D array string list.
		/// </summary>
		/// <param name="xml2D">2D string array list.</param>
		public NLSimpleXml( ArrayList xml2D ) : this( NLXml.ArrayList2DToXml( xml2D ) ) { }

		/// <summary>
		/// Creates new instance and fills its content by
		/// XML loaded from the string.
		/// If that string isn't XML, it creates new empty XML document
		/// where the string is a name of root element.
		/// Call IsLoaded() to check that the document has been successfully loaded.
		/// </summary>
		public NLSimpleXml( string fromString )
		{
			// A null string falls back to the default element name, so the fallback below always
			// has a usable root name.
			if( fromString == null )
				fromString = DEFAULT_ELEMENT_NAME;

			xml_sucessfully_loaded = true;
			LOAD_EXCEPTION = null;
			// Strings of 25 characters or fewer are never parsed as XML; they go straight to the
			// fallback and become the root element name.
			if( fromString.Length > 25 )
			{
				// A parse failure is kept in LOAD_EXCEPTION and IsLoaded reports false, but the
				// instance still gets a fresh root named by the whole input string.
				try
				{
					// xml file
					xmld = new XmlDocument();
					xmld.LoadXml( fromString );
					// root
					rootElem = xmld.DocumentElement;
					// Loaded documents can be read at once without PrepareItemForRead, because the
					// root starts as the element to read.
					ready_to_read = rootElem;
				}
				catch( Exception e )
				{
					LOAD_EXCEPTION = e;
					xml_sucessfully_loaded = false;
				}
			}

			// Short strings also reach this branch while the flag is still true, so they get a new
			// root without IsLoaded turning false.
			if( !xml_sucessfully_loaded || rootElem == null )
				create_root( fromString, DEFAULT_XML_ENCODING, true );
		}

		/// <summary>
		/// Creates new instance and returns them.
		/// </summary>
		/// <param name="rootName">Name of root element.</param>
		/// <param name="encoding">Encoding of xml document.</param>
		/// <param name="useXmlDeclaration">If true, XML declaration will be added.</param>
		/// <returns>Created XML object.</returns>
		public static NLSimpleXml CreateSimple( string rootName = "item", string encoding = null, bool useXmlDeclaration = false )
		{
			return new NLSimpleXml( rootName, encoding, useXmlDeclaration );
		}

		// --- methods ---

		/// <summary>
		/// Creates new XML document and root element in it.
		/// </summary>
		/// <param name="rootName"></param>
		private void create_root( string rootName, string encoding, bool useXmlDeclaration = true )
		{
			// A null or empty encoding falls back to utf-8, which is how CreateSimple's null
			// default is handled.
			if( string.IsNullOrEmpty( encoding ) )
				encoding = DEFAULT_XML_ENCODING;

			xmld = new XmlDocument();
			XmlDeclaration xdecl = null;

			if( useXmlDeclaration )
				xdecl = xmld.CreateXmlDeclaration( "1.0", encoding, null );

			rootElem = xmld.CreateElement( rootName );
			selElem = rootElem;

			// The declaration is inserted before the root exists, so DocumentElement is still null
			// here and it ends up as the first child; the root is appended after it.
			if( xdecl != null )
				xmld.InsertBefore( xdecl, xmld.DocumentElement );

			xmld.AppendChild( rootElem );
		}

		/// <summary>
		/// True, if document has been sucessfully loaded.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return xml_sucessfully_loaded;
			}
		}

		/// <summary>
		/// Removes all elements from the document.
		/// </summary>
		public bool ClearElements()
		{
			if( xmld == null || xmld.DocumentElement == null )
				return false;
			xmld.DocumentElement.RemoveAll();
			return true;
		}

		/// <summary>
		/// Returns inner XML document object.
		/// </summary>
		/// <returns>Inner XML document object.</returns>
		public XmlDocument GetXmlDocument()
		{
			return xmld;
		}

		/// <summary>
		/// Creates new element in document root'.
		/// Returns true when success.
		/// </summary>
		/// <param name="name">Type or name of element.</param>
		/// <param name="data">Data for element.</param>
		public bool AddElement( string name, object data = null )
		{
			// element.
			XmlElement e = xmld.CreateElement( name );
			if( data != null )
				e.InnerText = data.ToString();
			// The new element becomes the selected one, so later AddAttribute and
			// SetSelectedElementContent calls act on it.
			selElem = e;
			// sub element for root element.
			rootElem.AppendChild( e );
			return true;
		}

		/// <summary>
		/// Returns current (selected) element or null.
		/// </summary>
		public XmlElement GetSelectedElement()
		{
			return selElem;
		}

		/// <summary>
		/// Sets new content to current (selected) element.
		/// </summary>
		/// <param name="content">New content.</param>
		/// <param name="set_inner_xml">InnerXml is used when true, InnterText when false.</param>
		/// <returns>True if currend element is recognized and content is updated.</returns>
		public bool SetSelectedElementContent( string content, bool set_inner_xml = true )
		{
			if( selElem == null )
				return false;
			if( content == null )
				content = string.Empty;

			if( set_inner_xml )
				selElem.InnerXml = content;
			else
				selElem.InnerText = content;
			return true;
		}

		/// <summary>
		/// Adds attribute to current element or root element when no
		/// current is solected (not added before).
		/// </summary>
		/// <param name="name">Name of attribute.</param>
		/// <param name="data">
		/// Data for attribute, when null, string.Empty is used instead of null.
		/// </param>
		public bool AddAttribute( string name, object data )
		{
			// empty value
			XmlElement e = selElem;
			// With nothing selected, attributes go to the root.
			if( e == null && rootElem != null )
				e = rootElem;
			if( e == null )
				return false;
			// add attribute
			string sdata = string.Empty;
			if( data != null )
				sdata = data.ToString();
			e.SetAttribute( name, sdata );
			return true;
		}

		/// <summary>
		/// Returns XML document in string (@see XmlDocument.InnerXml).
		/// </summary>
		public string GetXml()
		{
			if( xmld == null )
				return string.Empty;
			return xmld.InnerXml;
		}

		/// <summary>
		/// Returns string with XML elements.
		/// </summary>
		public string GetString()
		{
			return GetXml();
		}

		/// <summary>
		/// Returns string of current XML document.
		/// </summary>
		/// <returns>Current XML document.</returns>
		public override string ToString()
		{
			return GetXml();
		}

		/// <summary>
		/// Returns form as 2D ArrayList.
		/// </summary>
		/// <returns></returns>
		public ArrayList To2DArrayList()
		{
			return NLXml.ArrayList2DFromXml( GetString() );
		}

		// --- root data ---

		/// <summary>
		/// Writes to root.
		/// </summary>
		/// <param name="tag"></param>
		/// <param name="value"></param>
		public bool AddData( string tag, object value )
		{
			if( value == null )
				value = string.Empty;
			if( rootElem == null )
				return false;
			// already have tag?
			if( !string.IsNullOrEmpty( rootElem.GetAttribute( tag ) ) )
				return false;
			// write data
			rootElem.SetAttribute( tag, value.ToString() );
			return true;
		}

		/// <summary>
		/// Returns value from root.
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		public string GetData( string tag )
		{
			if( rootElem == null )
				return string.Empty;
			return rootElem.GetAttribute( tag );
		}

		/// <summary>
		/// Returns int value from root.
		/// </summary>
		public int GetDataInt( string tag, int defaultValue = 0 )
		{
			string vals = GetData( tag );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PInt( vals, 0 );
		}

		/// <summary>
		/// Returns float value from root.
		/// </summary>
		public float GetDataFloat( string tag, float defaultValue = 0 )
		{
			string vals = GetData( tag );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PFloat( vals, 0f );
		}

		/// <summary>
		/// Returns bool value from root.
		/// </summary>
		public bool GetDataBool( string tag, bool defaultValue = false )
		{
			string vals = GetData( tag );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PBool( vals, false );
		}

		/// <summary>
		/// Returns datetime value from root.
		/// </summary>
		public DateTime GetDataDateTime( string tag, DateTime defaultValue )
		{
			string vals = GetData( tag );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PDateTime( vals );
		}

		// --- elements ---

		private XmlNodeList getItemsByTag( string tag )
		{
			XmlNodeList nl = null;
			if( rootElem == null )
				return null;                
			// not defined tag? select all
			if( string.IsNullOrEmpty( tag ) )
				nl = rootElem.ChildNodes;
			else
				nl = rootElem.GetElementsByTagName( tag );
			return nl;
		}

		/// <summary>
		/// Returns all elements by given tag.
		/// </summary>
		/// <param name="tag">XML tag.</param>
		/// <returns></returns>
		public XmlElement[] GetItems( string tag )
		{
			// A null list, when there is no root, is not checked here. The cast also expects every
			// node to be an element, so text or comment children under an empty tag would not
			// pass.
			XmlNodeList nl = getItemsByTag( tag );
			XmlElement[] el = new XmlElement[nl.Count];
			for( int i = 0; i < nl.Count; i++ )
				el[i] = (XmlElement)nl[i];
			return el;
		}

		/// <summary>
		/// Returns count of equal elements defined by tag.
		/// Returns number of root.ChildNodes when tag is null or empty.
		/// </summary>
		/// <param name="tag"></param>
		/// <returns></returns>
		public int GetItemsCount( string tag )
		{
			XmlNodeList nl = getItemsByTag( tag );
			if( nl == null )
				return 0;
			return nl.Count;
		}

		/// <summary>
		/// Prepare item for reading.
		/// </summary>
		/// <param name="tag">XML tag.</param>
		/// <param name="index">Index of subelement in selected elements(s).</param>
		/// <returns></returns>
		public bool PrepareItemForRead( string tag, int index )
		{
			// The previous read target is cleared first, so any failed call leaves the getters
			// returning empty strings.
			ready_to_read = null;
			XmlNodeList nl = getItemsByTag( tag );
			if( nl == null || nl.Count == 0 )
			{
				// The root is not its own descendant, so asking for the root's name with no
				// matches falls back to the root element itself.
				if( tag == rootElem.Name )
				{
					ready_to_read = rootElem;
					return ( ready_to_read != null );
				}
				else
					return false;
			}
			// A negative index is clamped to the first item; an index past the end fails.
			if( index < 0 )
				index = 0;
			if( index >= nl.Count )
				return false;
			// take it
			ready_to_read = nl[index] as XmlElement;
			return ( ready_to_read != null );
		}

		/// <summary>
		/// Returns item data from current element (@see .PrepareItemForRead).
		/// </summary>
		public string GetDataContent()
		{
			if( ready_to_read == null )
				return string.Empty;
			return ready_to_read.InnerText;
		}

		/// <summary>
		/// Returns item attribute from current selected element.
		/// </summary>
		public string GetAttr( string attr )
		{
			if( ready_to_read == null )
				return string.Empty;
			return ready_to_read.GetAttribute( attr );
		}

		/// <summary>
		/// Returns item attribute as int from current selected element.
		/// </summary>
		public int GetAttrInt( string attr, int defaultValue = 0 )
		{
			string vals = GetAttr( attr );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PInt( vals, defaultValue );
		}

		/// <summary>
		/// Returns item attribute as float from current selected element.
		/// </summary>
		public float GetAttrFloat( string attr, float defaultValue = 0 )
		{
			string vals = GetAttr( attr );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PFloat( vals, defaultValue );
		}

		/// <summary>
		/// Returns item attribute as bool from current  selected element.
		/// </summary>
		public bool GetAttrBool( string attr, bool defaultValue = false )
		{
			string vals = GetAttr( attr );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PBool( vals, defaultValue );
		}

		/// <summary>
		/// Returns item attribute as DateTime from current selected element.
		/// </summary>
		public DateTime GetAttrDateTime( string attr, DateTime defaultValue = default(DateTime) )
		{
			string vals = GetAttr( attr );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			else
				return NLConvs.PDateTime( vals );
		}
	}
}
