namespace ZalviTo
{
	using ZalviTo;
	using System;
	using System.Text;
	using System.Collections.Generic;

	/// <summary>
	/// Help class, text config file parser. Text file format:
	/// ; this text is remark. Whole row will be removed at load.
	/// KeyName = "value/string" ; you can add rem after operation...
	/// ; @regionname start of region name
	/// </summary>
	public class NLTextCfg 
	{
		// --- configurable ---

		// symbol for: remark
		public string SYMBOL_Remark = ";";

		// symbol of EOL
		public string SYMBOL_EndLine = ";";

		// symbol for: region
		public string SYMBOL_Region = "@";

		// if true, regions will be used
		public bool UseRegions = true;

		// if true, used regions are case sensitive
		public bool UseRegionsCaseSensitive = false;

		// --- object vars ---

		// cfg data
		private NLListString cfgData;

		/// <summary>
		/// One entry per row in cfgData, with the same index: "name=" with whitespace removed, or
		/// empty when the row has no '='.
		/// </summary>
		private NLListString cfgDataKeys;

		/// <summary>
		/// Each region covers rows from its marker row up to, but not including, the next marker
		/// row or the end.
		/// </summary>
		private List<DefRegion> cfgRegions;

		private NLListString warnings;

		private bool changed_data = false;

		/// <summary>
		/// Set after row inserts and removals, because the region row ranges become out of date.
		/// </summary>
		private bool need_update_regions = false;

		// current region
		private string myRegion;

		/// <summary>
		/// Copy of the selected region. findKey uses its RowFrom and RowTo to limit the search.
		/// </summary>
		private DefRegion myRegionDef;

		// last exception message
		internal string LastException;

		/// <summary>
		/// Available in constructor.
		/// </summary>
		/// <param name="cfg">CFG text to analyze.</param>
		public NLTextCfg( string cfg ) 
		{
			if( string.IsNullOrEmpty( cfg ) )
				cfg = string.Empty;
			// CR characters are dropped so CRLF and LF text both split into the same rows.
			string[] rows = cfg.Replace( "\r", "" ).Split( '\n' );
			InitCfg( rows );
		}

		/// <summary>
		/// Available in constructor.
		/// </summary>
		/// <param name="rows">String cfg text data.</param>
		public NLTextCfg( String[] rows )
		{
			InitCfg( rows );
		}

		/// <summary>
		/// Inits config from memory, clears old data! All data are
		/// loaded to heap memory (no file lock).
		/// </summary>
		/// <param name="rowsInMemory">Rows in memory.</param>
		/// <returns>String with exception or empty string.</returns>
		public string InitCfg( string[] rowsInMemory )
		{
			changed_data = false;
			myRegion = null;
			cfgData = new NLListString();
			cfgDataKeys = new NLListString();

			warnings = new NLListString();

			try
			{
				if( rowsInMemory != null )
				{
					int pi = 0;
					foreach( string sr in rowsInMemory )
					{
						cfgData.Add( sr );
						// Tabs and spaces are removed before the key is cut, so "Key = v" and
						// "key=v" both give "key=". Everything after the first '=' is dropped.
						string ssr = sr.ToLower().Replace( "\t", "" ).Replace( " ", "" ).Trim();
						// no remark, it's code row
						pi = ssr.IndexOf( "=" );
						if( pi == -1 )
							cfgDataKeys.Add( string.Empty );
						else
						{
							ssr = ssr.Substring( 0, pi + 1 ).Trim();
							cfgDataKeys.Add( ssr );
						}
					}
				}
			}
			catch( Exception e )
			{
				LastException = NLExcepts.GetExceptionString( e );
				return LastException;
			}
			// A fresh load counts as changed, so IsDataChanged is true straight after
			// construction.
			changed_data = true;
			updateRegions();
			return string.Empty;
		}

		/// <summary>
		/// Returns string array with cfg data. Empty list when no cfg is defined.
		/// </summary>
		public NLListString GetStringsCfg()
		{
			NLListString d = new NLListString();
			// Returns a copy, so callers cannot change the rows. GetCfgData returns the live list.
			d.AddRange( cfgData );
			return d;
		}

		/// <summary>
		/// Returns true if data has been changed.
		/// </summary>
		public bool IsDataChanged
		{
			get
			{
				return changed_data;
			}
		}

		/// <summary>
		/// Returns list with warnings or empty NLListString object.
		/// </summary>
		public NLListString GetWarnings()
		{
			return warnings;
		}

		/// <summary>
		/// Returns name of selected region (empty when root, no region).
		/// </summary>
		public string GetSelectedRegion
		{
			get
			{
				if( string.IsNullOrEmpty( myRegion ) )
					return string.Empty;
				return myRegion;
			}
		}

		/// <summary>
		/// Returns string with all row from the file.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder strb = new StringBuilder();
			for( int i = 0; i < cfgData.Count; i++ )
				strb.AppendLine( cfgData[i] );
			return strb.ToString();
		}

		internal NLListString GetCfgData
		{
			get
			{
				return cfgData;
			}
		}

		private struct DefRegion
		{
			internal string Name;

			internal int RowFrom;

			internal int RowTo;

			public override string ToString()
			{
				return string.Format( "{0}   {1}-{2}", Name, RowFrom, RowTo );
			}
		}

		/// <summary>
		/// Updates cfgRegions data.
		/// </summary>
		private void updateRegions()
		{
			// Both flags are cleared at the start and end, so a rebuild with regions turned off
			// also counts as up to date.
			need_update_regions = false;

			if( cfgRegions == null )
				cfgRegions = new List<DefRegion>();
			cfgRegions.Clear();

			// ----- analyze regions -----
			if( !UseRegions )
				return;
			string ss = null;
			string reg = null;
			int from = 0;
			int to = 0;
			for( int i = 0; i < cfgDataKeys.Count; i++ )
			{
				ss = cfgData[i];
				if( string.IsNullOrEmpty( ss ) )
					continue;
				ss = ss.Replace( "\t", "" ).Trim(); ;
				if( ss.StartsWith( SYMBOL_Region ) )
				{
					reg = ss.Remove( 0, SYMBOL_Region.Length );
					reg = reg.Trim();
					// Single quotes are changed to double quotes so @'name' and @"name" both give
					// the text between the quotes.
					reg = reg.Replace( "'", "\"" );
					if( reg.Contains( "\"" ) )
						reg = NLTexts.GetBetween( reg, "\"", "\"", false, false, true );

					// The marker row is part of the region's range. For markers on rows 2 and 7 in
					// 10 rows the ranges are 2-7 and 7-10.
					from = i;
					to = cfgDataKeys.Count;
					int y;
					for( y = i + 1; y < cfgDataKeys.Count; y++ )
					{
						if( y < 0 || y >= cfgDataKeys.Count )
							break;
						ss = cfgData[y];
						if( string.IsNullOrEmpty( ss ) )
							continue;
						ss = ss.Replace( "\t", "" ).Trim(); ;
						if( ss.StartsWith( SYMBOL_Region ) )
						{
							to = y;
							break;
						}
					}

					DefRegion dr;
					dr = new DefRegion();
					dr.Name = reg;
					dr.RowFrom = from;
					dr.RowTo = to;
					// check for dups
					int c_ex = 0;
					// Duplicate names are still added, with a warning; SelectRegion finds the
					// first match.
					cfgRegions.ForEach( s =>
					{
						if( s.Name == reg ) c_ex++;
					} );
					// add warning
					if( c_ex > 0 )
						warnings.AddString( "Region [{0}] exists!", reg );
					// add this region
					cfgRegions.Add( dr );
				}
			}
			need_update_regions = false;
		}

		/// <summary>
		/// Select new default reagion for config loading.
		/// Returns false if region doesn't exists.
		/// </summary>
		public bool SelectRegion( string regionName )
		{
			// The selection is cleared before checks, so an empty name selects the root and a name
			// that is not found also leaves the root selected.
			myRegion = null;
			if( !UseRegions )
				return false;
			if( string.IsNullOrEmpty( regionName ) )
				return true;
			if( cfgRegions == null || need_update_regions )
				updateRegions();
			StringComparison scc = StringComparison.OrdinalIgnoreCase;
			if( UseRegionsCaseSensitive )
				scc = StringComparison.Ordinal;
			for( int i = 0; i < cfgRegions.Count; i++ )
			{
				if( string.Equals( cfgRegions[i].Name, regionName, scc ) )
				{
					myRegionDef = cfgRegions[i];
					myRegion = myRegionDef.Name;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns array with all regions names defined in config.
		/// </summary>
		/// <param name="find">If defined, only matched regions are returned.</param>
		/// <returns>Names of regions and never null value.</returns>
		public string[] GetRegions( string find = null )
		{
			if( !UseRegions )
				return new string[ 0 ];

			NLListString l = new NLListString();
			// Always rebuilt, unlike SelectRegion, which rebuilds only when needed.
			updateRegions();

			StringComparison scc = StringComparison.OrdinalIgnoreCase;
			if( UseRegionsCaseSensitive )
				scc = StringComparison.Ordinal;
			bool use_find = !string.IsNullOrEmpty( find );
			foreach( DefRegion rg in cfgRegions )
			{
				if( !use_find || rg.Name.IndexOf( find, scc ) != -1 )
					l.Add( rg.Name );
			}
			return l.ToArray();
		}

		/// <summary>
		/// Returns row number of key from kfg data.
		/// </summary>
		private int findKey( string key )
		{
			if( string.IsNullOrEmpty( key ) )
				return int.MinValue;
			key = key.ToLower().Trim();
			if( key == string.Empty )
				return int.MinValue;
			// Matches the stored key form, for example "Port" becomes "port=". Because only the
			// ends are trimmed, keys with inner spaces never match.
			key = string.Format( "{0}=", key );
			string s = string.Empty;
			// do not search over defined regions
			int from = 0;
			int to = cfgDataKeys.Count;
			// With a region selected, only its rows are searched. The marker row is included and
			// the next marker row is not.
			if( UseRegions && !string.IsNullOrEmpty( myRegion ) )
			{
				if( need_update_regions )
					SelectRegion( myRegion );
				from = myRegionDef.RowFrom;
				to = myRegionDef.RowTo;
			}
			for( int i = from; i < to; i++ )
			{
				s = cfgDataKeys[i];
				// remark line
				if( s.StartsWith( SYMBOL_Remark ) || s.StartsWith( "//" ) )
					continue;
				if( s == key )
					return i;
			}
			// int.MinValue means not found; callers check for any negative value.
			return int.MinValue;
		}

		/// <summary>
		/// Remark line
		/// </summary>
		private bool isRemRow( string row )
		{
			if( string.IsNullOrEmpty( row ) )
				return false;
			if( row.Trim().StartsWith( SYMBOL_Remark ) )
				return true;
			return false;
		}

		/// <summary>
		/// Reads key from cfg.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="defaultValue">Default value when key no is found or key hasn't value.</param>
		public string ReadCfg( string key, string defaultValue = null )
		{
			int r = findKey( key );
			// A missing key returns defaultValue as given, which can be null; a found key never
			// gives null.
			if( r < 0 || r >= cfgData.Count )
				return defaultValue;
			// get string
			if( defaultValue == null )
				defaultValue = string.Empty;
			string ss = cfgData[r];
			// find = sign
			int p = ss.IndexOf( '=' );
			if( p == -1 )
				return defaultValue;
			ss = ss.Remove( 0, p + 1 ).Trim();
			// check quotes
			p = 0;
			int p_e = 0;
			// For a quoted value, the text ends at the closing quote, so the end-of-line symbol
			// may appear inside the quotes. Otherwise the text is cut at the first ';'.
			if( NLTexts.GetNextChar( ss, -1, out p ) == '\"' )
				p_e = ss.IndexOf( '\"', p + 1 );
			else
			{
				p_e = ss.IndexOf( SYMBOL_EndLine );
			}
			// remove remark
			if( p_e != -1 )
				ss = ss.Substring( 0, p_e );
			// remove quotes
			NLTexts.RemoveIfEnd( ref ss, ";" );
			NLTexts.RemoveIfStartOrEnd( ref ss, "\"", "\"" );
			NLTexts.RemoveIfStartOrEnd( ref ss, "'", "'" );
			ss = ss.Trim();
			return ss;
		}

		/// <summary>
		/// Reads value of part of value separated by ','.
		/// </summary>
		public string ReadCfgParts( string key, int readPart, char separator = ',', string defaultValue = null )
		{
			string vals = ReadCfg( key, defaultValue );
			if( string.IsNullOrEmpty( vals ) )
				return defaultValue;
			string[] s = vals.Split( separator );
			// readPart counts from zero; an index past the last part returns defaultValue.
			if( s.Length <= readPart )
				return defaultValue;
			return s[ readPart ];
		}

		/// <summary>
		/// Reads int from part of value separated by ','.
		/// </summary>
		public int ReadCfgPartsInt( string key, int readPart, char separator = ',', int defaultValue = 0 )
		{
			return NLConvs.PInt( ReadCfgParts( key, readPart, separator, string.Empty ), defaultValue );
		}

		/// <summary>
		/// Reads key in current region. Accepts only int value.
		/// Returns defaultValue when cfg not exist or isn't integer.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="defaultValue">Default value when key no is found or key hasn't value.</param>
		public int ReadCfgInt( string key, int defaultValue = 0 )
		{
			string s = ReadCfg( key, null );
			return NLConvs.PInt( s, defaultValue );
		}

		/// <summary>
		/// Reads key in current region. Accepts only double value.
		/// Returns defaultValue when cfg not exist or isn't numeric.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="defaultValue">Default value when key no is found or key hasn't value.</param>
		public double ReadCfgDouble( string key, double defaultValue = 0 )
		{
			string s = ReadCfg( key, null );
			return NLConvs.PDouble( s, defaultValue );
		}

		/// <summary>
		/// Reads key in current region. Accepts only float value.
		/// Returns defaultValue when cfg not exist or isn't numeric.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="defaultValue">Default value when key no is found or key hasn't value.</param>
		public float ReadCfgFloat( string key, float defaultValue = 0 )
		{
			string s = ReadCfg( key, null );
			return NLConvs.PFloat( s, defaultValue );
		}

		/// <summary>
		/// Reads key in current region. Accepts only bool in int as value,
		/// int greater than 0 is evaluated as TRUE, 0 or LOWER is FALSE.
		/// Reads only true, false or [0-100]
		/// Returns defaultValue when cfg not exist or isn't numeric.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="defaultValue">Default value when key no is found or key hasn't value.</param>
		public bool ReadCfgIntAsBool( string key, bool defaultValue = false )
		{
			string s = ReadCfg( key, null );
			if( string.IsNullOrEmpty( s ) )
				return defaultValue;
			string ss = s.ToLower().Trim();
			if( ss == "true" )
				return true;
			else
				if( ss == "false" )
					return false;
			// int.MinValue marks a failed parse, so the text "-2147483648" also returns
			// defaultValue.
			int iv = NLConvs.PInt( s, int.MinValue );
			if( iv == int.MinValue )
				return defaultValue;
			return iv > 0;
		}

		/// <summary>
		/// Returns true if cfg key exist.
		/// </summary>
		public bool HaveCfgKey( string key )
		{
			if( string.IsNullOrEmpty( key ) )
				return false;
			int r = findKey( key );
			if( r < 0 || r >= cfgData.Count )
				return false;
			return true;
		}

		/// <summary>
		/// Add text remark to file. Remark is added at end of file or before first remark.
		/// When remark has no REM sign, it is added automatically at begin.
		/// </summary>
		/// <param name="rem">Text.</param>
		/// <param name="write_to_begin">Write remark to begin of file when it's true,
		/// write remark to end of file when false (default).</param>
		public bool AddRemark( string rem, bool write_to_begin = false )
		{
			if( string.IsNullOrEmpty( rem ) )
				return false;
			rem = rem.Trim();
			if( !rem.StartsWith( SYMBOL_Remark ) )
				rem = string.Format( "{1} {0}", rem, SYMBOL_Remark );
			if( write_to_begin )
			{
				// If every row is a remark, r stays 0 and the remark goes first.
				int r = 0;
				// find first non remark
				for( int i = 0; i < cfgData.Count; i++ )
				{
					if( !isRemRow( cfgData[i] ) )
					{
						r = i;
						break;
					}
				}
				if( r < cfgData.Count )
				{
					cfgData.Insert( r, rem );
					// Every insert into cfgData needs a matching insert into cfgDataKeys so row
					// indexes stay in line.
					cfgDataKeys.Insert( r, string.Empty );
					changed_data = true;
					need_update_regions = true;
					return true;
				}
			}
			// add at end
			cfgData.Add( rem );
			cfgDataKeys.Add( string.Empty );
			changed_data = true;
			need_update_regions = true;
			return true;
		}

		/// <summary>
		/// Removes key from cfg.
		/// </summary>
		/// <param name="key">Key name.</param>
		/// <returns>True if removed key exists, false if not or key param is null or empty.</returns>
		public bool RemoveKey( string key )
		{
			if( string.IsNullOrEmpty( key ) )
				return false;
			int r = findKey( key );
			if( r < 0 || r >= cfgData.Count )
				return false;
			cfgData.RemoveAt( r );
			cfgDataKeys.RemoveAt( r );
			changed_data = true;
			need_update_regions = true;
			return true;
		}

		/// <summary>
		/// Writes key in current region, only string type can be xrite.
		/// </summary>
		/// <param name="key">Value of key is not case sensitive.</param>
		/// <param name="val"></param>
		/// <param name="writeQuotes">Quotes string value if true.</param>
		public bool WriteCfg( string key, string val, bool writeQuotes )
		{
			if( string.IsNullOrEmpty( key ) )
				return false;
			key = key.Trim();
			if( val == null )
				val = string.Empty;
			// Writing a value equal to the current one, or an empty value for a missing key,
			// changes nothing and returns false.
			string old_val = ReadCfg( key, string.Empty );
			// not write when the same.
			if( val == old_val )
				return false;
			int r = findKey( key );
			// add new row
			if( r < 0 || r >= cfgData.Count )
			{
				// New keys go to the end of the selected region, or to the end of the file.
				string data_s = "{0} = {1}";
				if( writeQuotes )
					data_s = "{0} = \"{1}\"";
				data_s += SYMBOL_EndLine;
				int at = ( UseRegions && !string.IsNullOrEmpty( myRegion ) ) ? myRegionDef.RowTo : cfgData.Count;
				cfgData.Insert( at, string.Format( data_s, key, val ) );
				cfgDataKeys.Insert( at, string.Format( "{0}=", key.ToLower() ) );
				changed_data = true;
				need_update_regions = true;
				return true;
			}
			// back trim to symbol '='
			string ss = cfgData[ r ];
			int p = ss.IndexOf( "=" );
			// Everything after '=' is replaced, including any trailing remark on that row.
			ss = ss.Remove( p + 1 );
			// add value (quotes)
			if( writeQuotes )
				NLTexts.AddIfNotStartOrEnd( ref val, "\"" );
			ss = ss + " " + val;
			// EOL
			NLTexts.AddIfNotEnd( ref ss, SYMBOL_EndLine );
			cfgData[ r ] = ss;

			changed_data = true;
			return true;
		}

		/// <summary>
		/// Writes string to cfg.
		/// </summary>
		public bool WriteCfg( string key, int val )
		{
			return WriteCfgInt( key, val );
		}

		/// <summary>
		/// Writes string to cfg.
		/// </summary>
		public bool WriteCfg( string key, float val )
		{
			return WriteCfgFloat( key, val );
		}

		/// <summary>
		/// Writes string to cfg.
		/// </summary>
		public bool WriteCfg( string key, double val )
		{
			return WriteCfgDouble( key, val );
		}

		/// <summary>
		/// Writes string to cfg.
		/// </summary>
		public bool WriteBool( string key, bool val )
		{
			return WriteCfgBool( key, val );
		}

		/// <summary>
		/// Writes integer value to cfg.
		/// <param name="key">Name/key of value.</param>
		/// <param name="val">Integer value.</param>
		/// </summary>
		public bool WriteCfgInt( string key, int val )
		{
			return WriteCfg( key, val.ToString(), false );
		}

		/// <summary>
		/// Writes float value to cfg.
		/// <param name="key">Name/key of value.</param>
		/// <param name="val">Integer value.</param>
		/// </summary>
		public bool WriteCfgFloat( string key, float val )
		{
			return WriteCfg( key, val.ToString(), false );
		}

		/// <summary>
		/// Writes double value to cfg.
		/// <param name="key">Name/key of value.</param>
		/// <param name="val">Integer value.</param>
		/// </summary>
		public bool WriteCfgDouble( string key, double val )
		{
			return WriteCfg( key, val.ToString(), false );
		}


		/// <summary>
		/// Writes boolean value to cfg.
		/// <param name="key">Name/key of value.</param>
		/// <param name="val">Boolean value.</param>
		/// </summary>
		public bool WriteCfgBool( string key, bool val )
		{
			// Bools are stored as 1 or 0, which ReadCfgIntAsBool reads back.
			int i = val ? 1 : 0;
			return WriteCfgInt( key, i );
		}
	}
}
