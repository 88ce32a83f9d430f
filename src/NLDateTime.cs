namespace ZalviTo
{
	using ZalviTo;
	using System;


	/// <summary>
	/// Helper class for DateTime.
	/// </summary>
	public class NLDateTime
	{
		/// <summary>
		/// Default language when no days /months names are defined.
		/// </summary>
		public static string DEFAULT_LANG = "en";

		// --- vars ---

		private static NLListNames days_names;

		private static NLListNames days_short_names;

		private static NLListNames months_names;

		// --- methods ---

		/// <summary>
		/// Returns number of days in month.
		/// </summary>
		/// <param name="year">Year(s).</param>
		/// <param name="month">Month. Valid numbers 1 and higher.</param>
		/// <returns>Number of days in the month.</returns>
		public static int GetDaysOfMonth( int year, int month )
		{
			initDefaults();
			int i = 1;
			DateTime dtn = new DateTime( year, month, 1 );
			// Counts forward day by day until the month changes; 34 steps are more than enough for
			// any month. An invalid year or month throws from the DateTime constructor.
			for( int n = 0; n < 34; n++ )
			{
				dtn = dtn.AddDays( 1 );
				if( dtn.Month != month )
					break;
				i++;
			}
			return i;
		}

		private static void initDefaults()
		{
			// Built-in names are loaded lazily on first use, the first AddLangDays or AddLangMonths
			// included, so added languages come on top of them.
			if( days_names == null || days_short_names == null )
			{
				days_names = new NLListNames();
				days_short_names = new NLListNames();
				// --- czech ---
				string dayss = "Pondělí;Úterý;Středa;Čtvrtek;Pátek;Sobota;Neděle";
				string dayss_s = "Po;Út;St;Čt;Pá;So;Ne";
				AddLangDays( "cz", dayss, dayss_s, ';' );
				AddLangDays( "cs", dayss, dayss_s, ';' );
				// --- english ---
				dayss = "Monday;Tuesday;Wednesday;Thursday;Friday;Saturday;Sunday";
				dayss_s = "Mon;Tue;Wed;Thu;Fri;Sat;Sun";
				AddLangDays( "en", dayss, dayss_s, ';' );
			}
			// months
			if( months_names == null )
			{
				months_names = new NLListNames();
				string monthss = "Leden;Únor;Březen;Duben;Květen;Červen;Červenec;Srpen;Září;Říjen;Listopad;Prosinec";
				AddLangMonths( "cz", monthss, ';' );
				AddLangMonths( "cs", monthss, ';' );
				// --- english ---
				monthss = "January;February;March;April;May;June;July;August;September;October;November;December";
				AddLangMonths( "en", monthss, ';' );
			}
		}

		/// <summary>
		/// Add custom days names for given language.
		/// Always 7 days must be defined. The call is ignored when days parameter 
		/// is null or empty. Existing language days names will be replaced.
		/// </summary>
		/// <param name="lang">Name of language.</param>
		/// <param name="daysNames">Full days names separated by separator e.g. "Monday;Tuesday;Wednesday;Thrusday;Friday;Saturday;Sunday".</param>
		/// <param name="daysShortNames">Short days names separated by separator e.g. "Mon;Tue;Wed;Thu;Fri;Sat;Sun".</param>
		/// <param name="separator">Separator of names.</param>
		/// <returns>False on exceptions (@see NLExcepts).</returns>
		public static bool AddLangDays( string lang, string daysNames, string daysShortNames, char separator = ';' )
		{
			if( string.IsNullOrEmpty( lang ) || string.IsNullOrEmpty( daysNames ) )
				return false;
			initDefaults();
			string[] days = daysNames.Split( separator );
			// A wrong count is reported but the names are still stored; the getters later return
			// empty for lists that do not have exactly 7 or 12 entries.
			if( days.Length != 7 )
				NLExcepts.ZalvitoException( "NLDateTime", "AddLangDays#80", string.Format( "Bad days number: {0} / {1}", days.Length, 7 ), null );
			try
			{
				if( days_names == null )
					days_names = new NLListNames();
				days_names.AddOrSet( lang, days );

				// Without short names, an array of 7 nulls is stored, so short titles for that
				// language come back null.
				days = new string[ 7 ];
				if( !string.IsNullOrEmpty( daysShortNames ) )
					days = daysShortNames.Split( separator );
				// not names to search in
				if( days_short_names == null )
					days_short_names = new NLListNames();
				days_short_names.AddOrSet( lang, days );
			}
			catch( Exception e )
			{
				NLExcepts.AddInternalException( "AddLangDays#84", null, e );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Add custom months names for given language.
		/// Always 12 months names must be defined.
		/// </summary>
		/// <param name="lang">Name of language.</param>
		/// <param name="monthsNames">Full months names separated by separator e.g. "January;February;...;December".</param>
		/// <param name="separator">Separator of names.</param>
		/// <returns>False on exceptions (@see NLExcepts).</returns>
		public static bool AddLangMonths( string lang, string monthsNames, char separator = ';' )
		{
			if( string.IsNullOrEmpty( lang ) || string.IsNullOrEmpty( monthsNames ) )
				return false;
			initDefaults();
			string[] labels = monthsNames.Split( separator );
			if( labels.Length != 12 )
				NLExcepts.ZalvitoException( "NLDateTime", "AddLangMonths#127", string.Format( "Bad number of months: {0} / {1}", labels.Length, 12 ), null );
			try
			{
				if( months_names == null )
					months_names = new NLListNames();
				months_names.AddOrSet( lang, labels );
			}
			catch( Exception e )
			{
				NLExcepts.AddInternalException( "AddLangMonths#137", null, e );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns name of DateTime day of week.
		/// </summary>
		/// <param name="dt">DateTime value.</param>
		/// <param name="shortTitle">If true, short title is returned (first two letter or user defined).</param>
		/// <param name="lang">Language for title, default value is "cz".</param>
		public static string GetDayTitle( DateTime dt, bool shortTitle = false, string lang = "cz" )
		{
			initDefaults();
			string[] days = null;
			if( !shortTitle )
				days = days_names[lang] as string[];
			else
				days = days_short_names[lang] as string[];
			// An unknown language falls back to English once; an unknown English list returns
			// empty instead of recursing.
			if( days == null && lang != DEFAULT_LANG )
				return GetDayTitle( dt, shortTitle, DEFAULT_LANG );
			if( days == null || days.Length != 7 )
				return string.Empty;
			// Index 0 is Monday, unlike DayOfWeek, where Sunday is 0.
			switch(dt.DayOfWeek)
			{
				case DayOfWeek.Monday: return days[0];
				case DayOfWeek.Tuesday: return days[1];
				case DayOfWeek.Wednesday: return days[2];
				case DayOfWeek.Thursday: return days[3];
				case DayOfWeek.Friday: return days[4];
				case DayOfWeek.Saturday: return days[5];
				case DayOfWeek.Sunday: return days[6];
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Returns month name for given language (1-12).
		/// </summary>
		public static string GetMonthTitle( int month, string lang = "cz" )
		{
			initDefaults();
			string[] labels = months_names[lang] as string[];
			if( labels == null && lang != DEFAULT_LANG )
				return GetMonthTitle( month, DEFAULT_LANG );
			if( labels == null || labels.Length != 12 )
				return string.Empty;
			if( month < 1 || month > 12 )
				return string.Empty;
			return labels[month - 1];
		}

		/// <summary>
		/// Returns month name for given language (1-12).
		/// </summary>
		public static string GetMonthTitle( DateTime dt, string lang = "cz" )
		{
			return GetMonthTitle( dt.Month, lang );
		}
	}
}
