using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Services.Protocols;

using ZalviTo.SQL;
using ZalviTo.DalsanoRemoting;

namespace ZalviTo.Support.Britetix.ArxTextsOnline
{
	/// <summary>
	/// Server side of the ArxTexts remote calls; the XmlInclude attributes let the two list types
	/// travel as a call's Result.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlInclude(typeof(RemoteArxTextList))]
	[System.Xml.Serialization.XmlInclude(typeof(RemoteArxTextLogList))]
	public class ArxTextRemote : VRemoteMethod
	{
		/// <summary>
		/// Shared by all instances; while it is empty, every read and save returns an error.
		/// </summary>
		public static string ConnectionString = string.Empty;

		/// <summary>
		/// Written once per item by __SaveArxTexts and read back through __GetSavingPercent.
		/// </summary>
		private int getSavingPercent = 0;

		public const string UPDATE_MODE_MIRROR = "mirror";
		public const string UPDATE_MODE_TIMECOLLISION = "timecoll";

		public const string ERROR_COLLISION_FAILED = "ERROR_TIME_COLLISION";

		/// <summary>
		/// Posledni vyjimka
		/// </summary>
		public string LastException = string.Empty;

		private int user_id = 0;
		private string user_login = string.Empty;

		/// <summary>
		/// Static, so one flag covers every instance; a second save while it is set throws instead
		/// of returning an error string.
		/// </summary>
		private static bool lock_SaveArxTexts = false;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public ArxTextRemote() : base()
		{
		}

		/// <summary>
		/// Vyhledat volanou metodu dle jejiho jmena...
		/// </summary>
		/// <param name="method">Jmeno metody</param>
		/// <returns></returns>
		public override VRemoteMethod MethodOnServer(string method)
		{
			// Parameters missing from the call arrive as the defaults given here.
			switch (method)
			{
				case "GetNowTime": this.Result = __GetNowTime(); break;

                case "GetServerStatus":
                    this.Result = __GetServerStatus(this.GetPar("ctrl_code", ""));
                    break;

				case "GetArxTexts":
                    this.Result = __GetArxTexts(
                            this.GetPar("langName", ""),
                            this.GetPar_DateTime("time", null),
                            this.GetPar("userLogin", ""),
                            this.GetPar_Bool("enableLog", false)
                        );
                    break;

				case "GetArxText":
                    this.Result = __GetArxText(
                            this.GetPar_Int("index", 0),
                            this.GetPar("orId", ""),
                            this.GetPar("langName", ""),
                            this.GetPar_DateTime("time", null),
                            this.GetPar("userLogin", ""),
                            this.GetPar_Bool("enableLog", false));
                    break;

				case "SaveArxTexts":
                    this.Result = __SaveArxTexts(
						this.GetPar("langName", ""), this.GetPar_DateTime("time", null),
                        this.GetPar_Object("list", null) as RemoteArxTextList,
                        this.GetPar("userLogin", ""), this.GetPar_Int("userId", 0),
                        this.GetPar("updateMode", "")
                        );
                    break;

				case "AddToLog":
                    this.Result = __AddToLog(
                                                this.GetPar("userLogin", ""),
                                                this.GetPar("eventText", ""),
                                                this.GetPar("code", ""),
                                                this.GetPar("detail", ""),
                                                this.GetPar("langName", "?")
                                            );
                    break;

				case "GetArxLogs":
					this.Result = __GetArxLogs(this.GetPar_DateTime("loadFrom", null),
						this.GetPar("userLogin", ""),
						this.GetPar_Int("userId", 0),
						this.GetPar("lang", ""),
						this.GetPar_Int("getIndex", int.MinValue),
						this.GetPar("getId", ""),
						this.GetPar("myOwnWhere", ""),
						this.GetPar("myOrder", "")
						);
					break;

				default:
					this.Result = GetErrorUnknownMethod(method);
					break;
			}

			// navratove hodnoty jsou ulozeny jiz v Result...
			return this;
		}

        /// <summary>
        /// Returns null and sets LastException when no access can be allocated; every caller must
        /// check for null.
        /// </summary>
        NLSqlClass getSqlAccess()
        {
            NLSqlClass sql_access = NLSql.AllocateSqlAccess(ConnectionString);
            if (sql_access == null)
            {
                LastException = "Error#1192: AllocateSqlAccess failed!";
                return null;
            }
            return sql_access;
        }

        void disposeSqlAccess(NLSqlClass sql_access)
        {
            if (sql_access == null)
                return;
            sql_access.DisposeSqlAccess();
        }

		/// <summary>
		/// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. it's
		/// becomes it''s; null passes through.
		/// </summary>
		private static string sqlText(string value)
		{
			if (value == null)
				return null;
			return value.Replace("'", "''");
		}

		/// <summary>
		/// Column ArxTexts holds the row id; __SaveArxTexts reuses this helper for its SELECT,
		/// UPDATE and INSERT statements.
		/// </summary>
		private NLSqlHelper get_ArxTexts()
		{
			NLSqlHelper h = new NLSqlHelper("ArxTexts", NLSqlHelper.TypeSql.SELECT);
			h.AddColumn("TextIndex");
			h.AddColumn("TextId");
			h.AddColumn("Lang");
			h.AddColumn("Text");
			h.AddColumn("Info");
			h.AddColumn("Cfg");
			h.AddColumn("Version");
			h.AddColumn("TextStatus");
			h.AddColumn("UserId");
			h.AddColumn("UserName");
			h.AddColumn("Changed");
			h.AddColumn("ArxTexts", null, NLSqlHelper.TypeApostrophUsing.Autodetect, true);
			return h;
		}

		/// <summary>
		/// Created as UPDATE, but every caller asks GetThisSql for the INSERT or SELECT form.
		/// </summary>
		private NLSqlHelper get_ArxTextsLog()
		{
			NLSqlHelper h = new NLSqlHelper("ArxTextsLog", NLSqlHelper.TypeSql.UPDATE);
			h.AddColumn( "ArxTextsLog", null, NLSqlHelper.TypeApostrophUsing.Autodetect, true);
			h.AddColumn( "Datum" );
			h.AddColumn( "Login" );
			h.AddColumn( "UserId" );
			h.AddColumn( "Event" );
			h.AddColumn("TextIndex" );
			h.AddColumn( "TextId" );
			h.AddColumn( "Lang" );
			h.AddColumn( "OldText" );
			h.AddColumn( "OldTextStatus" );
			h.AddColumn( "Version" );
			return h;
		}


		// ------------------------ SERVER METHODS ------------------------

		/// <summary>
		/// Procento prubehu ukladani
		/// </summary>
		/// <returns></returns>
		public int __GetSavingPercent()
		{
			return getSavingPercent;
		}

		/// <summary>
		/// Aktualni systemovy cas na serveru pro synchronizaci serveru a klienta
		/// </summary>
		/// <returns></returns>
		public long __GetNowTime()
		{
			// Server local time in ticks, which the client uses to line up its clock with the
			// server.
			return DateTime.Now.Ticks;
		}

        public string __GetServerStatus( string ctrl_code )
        {
            string s = "ERR: unknown!";
            try
            {
                // Any failure while building the text ends up in the returned string, so a status
                // call reports instead of failing.
                s = string.Format("{0}: {1} [{2} / {3}] [CTRL={4}]", Environment.MachineName, DateTime.Now.ToString(), NLWeb.GetNowRequest(), NLWeb.GetNowIp(), ctrl_code);
            }
            catch (Exception ex)
            {
                s = "ERR: " + ex.Message;
            }

            return s;
        }

		/// <summary>
		/// Nacist celou databazi
		/// </summary>
		/// <returns></returns>
		public RemoteArxTextList __GetArxTexts(string langName, DateTime time, string userLogin, bool enableLog = false)
		{
			LastException = string.Empty;
			user_login = userLogin;
			user_id = 0;

			if (time == DateTime.MinValue) // protoze tady uz to z klienta prisle jako DateTime nullovane
				time = NLSql.MinDbValue;

			if (string.IsNullOrEmpty(ConnectionString))
			{
				LastException = "Error#1191: .ConnectionString is empty!";
				return null;
			}

			NLSqlHelper h = get_ArxTexts();

			// klient vzdy posle aktualni nejvyssi datum a server vrati vsechny novejsi...
			h.AddWhere("Lang='{1}' AND Changed >= '{0}' ORDER BY Changed DESC", time,
				ZalviTo.Languages.NLLangs.GetClearLangName(langName));

			// Changed >= time, not >, so rows stamped exactly at the client's newest time come
			// back again; results are newest first.
			string sql = h.GetThisSql(NLSqlHelper.TypeSql.SELECT);

			RemoteArxTextList list = new RemoteArxTextList();
			NLSqlClass sql_access = null;

			try
			{
                sql_access = getSqlAccess();
                if (sql_access == null)
                    return null;

				foreach (ArrayList row in sql_access.Select(sql))
				{
					RemoteArxTextItem item = new RemoteArxTextItem(row);
					if (item != null)
						list.Add(item);
				}

				// Success is logged only on request, while a failure is always logged.
				if (enableLog)
					__AddToLog(user_login, "GET_TEXT", "GetArxTexts#1346", string.Format("loaded={0}, time={1}", list.Count, time.ToString()), langName);
			}
			catch (Exception ex)
			{
				// Null with LastException means failure; an empty list means nothing changed since
				// time.
				__AddToLog(user_login, "ERROR_GET_TEXT", "GetArxTexts#1351", NLExcepts.GetExceptionString(ex), langName);

				LastException = ex.Message;
				return null;
			}
			finally
			{
				// Runs on the early null return as well; disposeSqlAccess ignores null.
				disposeSqlAccess(sql_access);
			}

			return list;
		}

		/// <summary>
		/// Nacist vybrane texty dle indexu, id, jazyka a casu
		/// </summary>
		/// <returns></returns>
		public RemoteArxTextList __GetArxText(int index, string orId, string langName, DateTime time, string userLogin, bool enableLog = false)
		{
			LastException = string.Empty;
			user_login = userLogin;
			user_id = 0;

			if (time == DateTime.MinValue) // protoze tady uz to z klienta prisle jako DateTime nullovane
				time = NLSql.MinDbValue;

			if (string.IsNullOrEmpty(ConnectionString))
			{
				LastException = "Error#1191: .ConnectionString is empty!";
				return null;
			}

			NLSqlHelper h = get_ArxTexts();

			// klient vzdy posle aktualni nejvyssi datum a server vrati vsechny novejsi...
			StringBuilder sb = new StringBuilder();

			// Each filter is added only when set and ends with AND, which is stripped at the end.
			if (!string.IsNullOrEmpty(langName))
				sb.AppendFormat("Lang='{0}' AND ", ZalviTo.Languages.NLLangs.GetClearLangName(langName));

			// A client time of MinValue was mapped to MinDbValue above, so it adds no time filter.
			if (time > NLSql.MinDbValue)
				sb.AppendFormat("Changed>='{0}' AND ", time);

			if (!string.IsNullOrEmpty(orId))
			{
				// A text id overrides the index: with orId set, the TextIndex filter is always
				// skipped.
				index = -1;
				sb.AppendFormat("TextId='{0}' AND ", sqlText(orId));
			}

			if (index >= 0)
				sb.AppendFormat("TextIndex={0} AND ", index);

			// Example: index 5 and nothing else set gives "TextIndex=5 AND", trimmed to
			// "TextIndex=5".
			string where = sb.ToString().Trim();
			NLTexts.RemoveIfEnd(ref where, "AND");

			h.AddWhere(where);

			string sql = h.GetThisSql(NLSqlHelper.TypeSql.SELECT);

			RemoteArxTextList list = new RemoteArxTextList();
			NLSqlClass sql_access = null;

			try
			{
				sql_access = getSqlAccess();
				if (sql_access == null)
					return null;

				foreach (ArrayList row in sql_access.Select(sql))
				{
					RemoteArxTextItem item = new RemoteArxTextItem(row);
					if (item != null)
						list.Add(item);
				}

				if (enableLog)
					__AddToLog(user_login, "GET_TEXT", "GetArxText#1646", string.Format("loaded={0}, time={1}, index={2}, id={3}",
						list.Count, time.ToString(), index, orId), langName);
			}
			catch (Exception ex)
			{
				// The log entry carries the full SQL text for diagnosis.
				__AddToLog(user_login, "ERROR_GET_TEXT", "GetArxText#1650", string.Format("SQL=[{0}], EXC={1}", sql,
						NLExcepts.GetExceptionString(ex)), langName);

				LastException = ex.Message;
				return null;
			}
			finally
			{
				disposeSqlAccess(sql_access);
			}

			return list;
		}

		/// <summary>
		/// Ulozit vsechny, nebo jenom vybrane
		/// </summary>
		/// <param name="time"></param>
		/// <param name="list"></param>
		/// <returns></returns>
		public string __SaveArxTexts(string langName, DateTime time, RemoteArxTextList list, string userLogin, int userId, string updateMode)
		{
			if (time == DateTime.MinValue)
				time = DateTime.Now;

			user_login = userLogin;
			user_id = userId;
			// Normalised once for the mirror query and the log entries; each item's language is
			// normalised again on its own.
			langName = ZalviTo.Languages.NLLangs.GetClearLangName(langName);

			if (string.IsNullOrEmpty(ConnectionString))
			{
				return "Error#1214: .ConnectionString is empty!";
			}

			// An empty list is an error string, not null.
			if (list == null || list.Count == 0)
			{
				return "Error#1274: no items for save!";
			}

			if (lock_SaveArxTexts)
				throw new Exception("SaveArxTexts is locked!");

			StringBuilder sb = new StringBuilder();
			NLSqlClass sql_access = null;

			try
			{
                sql_access = getSqlAccess();
                if (sql_access == null)
                    return null;

				// Set only after a connection exists; every exit through the finally clears it.
				lock_SaveArxTexts = true;
				NLSqlHelper h = get_ArxTexts();
				NLSqlHelper hlog = get_ArxTextsLog();
				string sql = null;

				// mod is the Event written to the log for each overwritten text; "timecoll" mode
				// turns it into "timecoll+timecoll".
				string mod = updateMode; // UPDATE | TMCOLL | MIRROR
				if (string.IsNullOrEmpty(mod))
					mod = "update";

				int cnt = 0;

				RemoteArxTextItem[] cache = null;
				RemoteArxTextItem dbItem = null;

				bool timecoll = false;
				if (updateMode == UPDATE_MODE_TIMECOLLISION)
				{
					timecoll = true;
					mod += "+timecoll";
				}
				// Mirror mode loads every row of langName once, so items that match need no query
				// of their own.
				if (updateMode == UPDATE_MODE_MIRROR)
				{
					h.AddWhere("Lang='{0}'", langName);
					ArrayList originalArxTexts = sql_access.Select( h.GetThisSql(NLSqlHelper.TypeSql.SELECT) );

					cache = new RemoteArxTextItem[originalArxTexts.Count];
					int n = 0;
					foreach (ArrayList row in originalArxTexts)
					{
						cache[n++] = new RemoteArxTextItem(row);
					}
				}


				foreach (RemoteArxTextItem item in list)
				{
					cnt++;

					this.getSavingPercent = NLTexts.GetPercent(cnt, list.Count, true);

					if (item != null)
					{
						string lang = ZalviTo.Languages.NLLangs.GetClearLangName(item.Lang);
						// A stored text is identified by TextIndex plus language, not by TextId.
						string where = string.Format("TextIndex={0} AND Lang='{1}'", item.Index, lang);

						int row_id = 0;
						int row_version = 0;

						if (cache != null)
						{
							RemoteArxTextItem test_item = null;
							int index = item.Index;

							for (int n = 0; n < cache.Length; n++)
							{
								test_item = cache[n];

								if (test_item != null && test_item.Index == index && test_item.Lang == lang)
								{
									row_id = test_item.DbId;
									break;
								}
							}
						}

						// The version, and so the collision check, is read only here, meaning only
						// for rows not found in the cache; mirror and timecoll modes cannot both
						// apply.
						if (row_id <= 0)
						{
							ArrayList row = sql_access.Select_OneRow("SELECT [ArxTexts], [UserName], [Changed], [Version] FROM [ArxTexts] WHERE {0}", where);
							// Four columns mean the row exists; otherwise row_id stays 0 and the
							// item is inserted.
							if (row.Count == 4)
							{
								row_id = NLConvs.PInt(row[0]);
								string userName = NLConvs.PString(row[1]);
								DateTime changed = NLConvs.PDateTime(row[2]);
								row_version = NLConvs.PInt(row[3]);

								if (timecoll)
								{
									if (item.TextVersion < row_version) // zpracuje to pouze UPDATE+timecoll
									{
										// Items earlier in the list have already been written when
										// this returns.
										return ERROR_COLLISION_FAILED;
									}
								}
							}
						}

						if (row_id > 0)
						{
							dbItem = null;

							if (cache != null)
							{
								RemoteArxTextItem test_item = null;
								int index = item.Index;

								for (int n = 0; n < cache.Length; n++)
								{
									test_item = cache[n];

									if (test_item != null && test_item.Index == index)
									{
										dbItem = test_item;
										break;
									}
								}
							}

							// Without a cached copy the stored row is read in full, so it can be
							// compared and logged.
							if (dbItem == null)
							{
								h.AddWhere(where);
								sql = h.GetThisSql(NLSqlHelper.TypeSql.SELECT);
								dbItem = new RemoteArxTextItem( sql_access.Select_OneRow( sql) );
							}

							if (dbItem != null)
							{
								// je nutne logovat?
								if ( dbItem.Id != item.Id
									|| dbItem.Index != item.Index
									|| dbItem.Text != item.Text
									|| dbItem.Status != item.Status)
								{
									// The stored content is logged before it is overwritten; an
									// item equal in id, index, text and status is skipped, so its
									// Changed and Version stay put.
									saveTextToLog(dbItem, mod);
								}
								// jinak neni zadna zmena
								else
								{
									continue;
								}
							}


							h.AddWhere("ArxTexts={0}", row_id);

							h.SetColumn("TextIndex", item.Index);
							h.SetColumn("TextId", item.Id);
							h.SetColumn("Lang", item.Lang);
							h.SetColumn("Text", item.Text);
							h.SetColumn("TextStatus", item.Status);
							h.SetColumn("UserId", user_id);
							h.SetColumn("UserName", user_login);
							h.SetColumn("Changed", DateTime.Now);
							h.SetColumn("Cfg", item.Cfg);
							// The increment happens in SQL, so it builds on the stored value and
							// not on the client's.
							h.AddExpression("[Version]=[Version]+1", "Version");

							sql = h.GetThisSql(NLSqlHelper.TypeSql.UPDATE);
							sql_access.Update(sql);
						}
						else
						{
							// h is shared by every item and by the mirror query, so its where is
							// set again before each statement.
							h.AddWhere("");

							h.SetColumn("TextIndex", item.Index);
							h.SetColumn("TextId", item.Id);
							h.SetColumn("Lang", lang);
							h.SetColumn("Text", item.Text);
							h.SetColumn("TextStatus", item.Status);
							h.SetColumn("UserId", user_id);
							h.SetColumn("UserName", user_login);
							h.SetColumn("Changed", DateTime.Now);
							h.SetColumn("Cfg", item.Cfg);
							// New rows start at version 1.
							h.SetColumn("Version", 1);

							sql = h.GetThisSql(NLSqlHelper.TypeSql.INSERT);
							sql_access.Update(sql);
						}
					}
				}

				if (updateMode == UPDATE_MODE_MIRROR)
				{
					__AddToLog(user_login, "MIRROR_OK", "SaveArxTexts#1547", "", langName);
				}

				lock_SaveArxTexts = false;
			}
			catch (Exception ex)
			{
				// Errors come back as an "Error#1324:" string; the lock is cleared here and again
				// in finally.
				__AddToLog(user_login, "ERR_"+ updateMode, "SaveArxTexts#1556", NLExcepts.GetExceptionString(ex), langName);
				lock_SaveArxTexts = false;
				return "Error#1324: " + ex.Message;
			}
			finally
			{
				lock_SaveArxTexts = false;
				disposeSqlAccess(sql_access);
			}

			// sb is never filled, so success returns an empty string; null means no connection,
			// anything else is an error text.
			return sb.ToString();
		}

		/// <summary>
		/// Each call opens its own connection. TextIndex -1 marks an event that is not tied to a
		/// text; code goes into TextId and detail into OldText.
		/// </summary>
		public bool __AddToLog(string userLogin, string eventText, string code, string detail, string langName = "?")
		{
			try
			{
                NLSqlClass sql_access = getSqlAccess();
                if (sql_access == null)
                    return false;

				NLSqlHelper hlog = get_ArxTextsLog();

				hlog.SetColumn("Datum", DateTime.Now);
				hlog.SetColumn("Login", userLogin);
				hlog.SetColumn("UserId", 0);
				hlog.SetColumn("Event", eventText);
				hlog.SetColumn("TextIndex", -1);
				hlog.SetColumn("TextId", code);
				hlog.SetColumn("Lang", langName);
				hlog.SetColumn("OldText", detail);
				hlog.SetColumn("OldTextStatus", "");

				string sql = hlog.GetThisSql(NLSqlHelper.TypeSql.INSERT);
				sql_access.Update(sql);

				disposeSqlAccess(sql_access);
			}
			catch (Exception ex)
			{
				LastException = NLExcepts.GetExceptionString(ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Cist log
		/// </summary>
		/// <param name="loadFrom"></param>
		/// <returns></returns>
		public RemoteArxTextLogList __GetArxLogs(DateTime loadFrom,
			string userLogin = null, int userId = 0,
			string lang = null, int getIndex = int.MinValue, string getId = null,
			string myOwnWhere = null, string myOrder = null)
		{
			// Uses the log helper only as a SELECT over ArxTextsLog.
			NLSqlHelper h = get_ArxTextsLog();
			RemoteArxTextLogList list = null;

			try
			{
				StringBuilder sb = new StringBuilder();

				if (loadFrom > NLSql.MinDbValue)
					sb.AppendFormat("Datum >= '{0}' AND ", loadFrom);

				if (!string.IsNullOrEmpty(userLogin))
					sb.AppendFormat("Login='{0}' AND ", sqlText(userLogin));

				if (userId > 0)
					sb.AppendFormat("UserId={0} AND ", userId);

				if (!string.IsNullOrEmpty(lang))
					sb.AppendFormat("Lang='{0}' AND ", sqlText(lang));

				if (getIndex >= 0)
					sb.AppendFormat("TextIndex={0} AND ", getIndex);

				if (!string.IsNullOrEmpty(getId))
					sb.AppendFormat("TextId='{0}' AND", sqlText(getId));

				string where = sb.ToString().Trim();
				NLTexts.RemoveIfEnd(ref where, "AND");

				// A caller's own where replaces every filter built above.
				if (!string.IsNullOrEmpty(myOwnWhere))
					where = myOwnWhere;

				if (!string.IsNullOrEmpty(myOrder))
				{
					// Example: "Datum DESC" becomes "ORDER BY Datum DESC"; a clause that already
					// starts with ORDER BY is kept as it is.
					myOrder = myOrder.Trim();
					if (!myOrder.ToLower().StartsWith("order by"))
						myOrder = string.Format("ORDER BY {0}", myOrder);

					where = where + " " + myOrder;
				}

				where = where.Trim();

                NLSqlClass sql_access = this.getSqlAccess();
                if (sql_access == null)
                    return null;

				h.AddWhere(where);

				ArrayList rows = sql_access.Select(h.GetThisSql(NLSqlHelper.TypeSql.SELECT));
				list = new RemoteArxTextLogList();

				foreach (ArrayList row in rows)
				{
					list.Add(new RemoteArxTextLogItem(row));
				}

				sql_access.DisposeSqlAccess();
			}
			catch (Exception ex)
			{
				// Null with LastException means failure; an empty list means no matching entries.
				LastException = ex.Message;
				return null;
			}

			return list;
		}

		/// <summary>
		/// Logs the stored state of a text before a save overwrites it, using the login and user id
		/// set by that save.
		/// </summary>
		private bool saveTextToLog(RemoteArxTextItem item, string operace)
		{
			if (item == null)
				return false;

			NLSqlClass sql_access = this.getSqlAccess();

			try
			{
				NLSqlHelper hlog = get_ArxTextsLog();

				hlog.SetColumn("Datum", DateTime.Now);
				hlog.SetColumn("Login", user_login);
				hlog.SetColumn("UserId", user_id);
				hlog.SetColumn("Event", operace);
				hlog.SetColumn("TextIndex", item.Index);
				hlog.SetColumn("TextId", item.Id);
				hlog.SetColumn("Lang", item.Lang);
				hlog.SetColumn("OldText", item.Text);
				hlog.SetColumn("OldTextStatus", item.Status);
				hlog.SetColumn("Version", item.TextVersion);

				string sql = hlog.GetThisSql(NLSqlHelper.TypeSql.INSERT);
				sql_access.Update(sql);
				this.disposeSqlAccess(sql_access);
			}
			catch (Exception ex)
			{
				this.LastException = "saveTextToLog#1439: " + ex.Message;
				return false;
			}

			return true;
		}
	} // end of public class ArxTextRemote
}
