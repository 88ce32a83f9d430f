using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.IO;
using System.Text;
using ZalviTo.Languages;


namespace ZalviTo.TelmeVel {

	/// <summary>
	/// Třída pro komunikaci s programem TelmeVel. Pro použití vaší aplikací se musíte nejdříve Registrovat !
	/// </summary>
	/// <example>
	/// <code>
	/// 
	/// using ZalviTo.TelmeVel;
	/// 
	/// string myAppName = "MyTestAppName";
	/// string myAppPassword = "MyTestAppPassword";
	/// int myAppVersionCode = 1;
	/// string myAppKey = "123456789";
	/// 
	/// NLTelmeVel NLZenteZa = new NLTelmeVel( myAppName, myAppPassword, myAppVersionCode, myAppKey );
	/// NLZenteZa.TestNewVersionForm( myAppVersionCode, Application.StartupPath, GetTitle(), false );
	/// NLZenteZa.PrepareZenteZaCfg( Application.StartupPath, GetTitle() + " " + GetCopyright(), null ); // Cesta k souboru bez spec. znaku!
	/// NLZenteZa.StartZenteZaExe( Application.StartupPath, null, null, null, 0 ); 
	/// Application.Exit();
	/// 
	/// </code>
	/// </example>
	public class NLTelmeVel {

		[Serializable]
		public enum VersionFormats {
			Version2x2x2x2,
			Version2x4x2,
			Version2x2x4,
			Version5x1old
		};

		public event EventHandler OnNewVersionTested;
		private void call_OnNewVersionTested( string msg ) {
			if ( OnNewVersionTested == null ) return;
			if ( called_OnNewVersionTested ) return;
			OnNewVersionTested( msg, EventArgs.Empty );
			called_OnNewVersionTested = true;
		}

		public event EventHandler OnSendInfoToApplication;

		// WebServer URL:
		private static string zenteza_url = "http://www.distro-host.example/zenteza.aspx";
		/// <summary>
		/// Url adresa pro kontaktování serveru VisonDistro.
		/// </summary>
		public static string GetTelmeVelURL {
			get { return zenteza_url; }
		}

		public string GetNowTelmeVelURL {
			get { return zenteza_url; }
		}

		private const int ZENTEZA5_VER_SIZE = 5;
		private const int ZENTEZA8_VER_SIZE = 8;
		private const int ZENTEZA8_VER_INT = 0100 * 1000 * 1000;
		private const int ZENTEZA_SERVER_REQUIRED_VERSION = 1100;

		internal const string CRYPT_STRING2 = "<ARGS_CRYPT_KEY>";
		private static readonly byte[] REMOTE_SELECT_KEY = new byte[] { 0, 0, 0, 0, 0, 0, 0 };

		private static readonly RandomNumberGenerator cryptoRandom = RandomNumberGenerator.Create();

		public const string FILE_ZENTEZA_CFG = "zenteza.cfg";
		public const string FILE_ZENTEZA_EXE = "ZenteZa.exe";

		public const int NEWS_TYPE_VALID = 1;
		public const int NEWS_TYPE_EMAIL_OBJ = 111;
		public const int NEWS_TYPE_EMAIL_SENDCODE = 112;

		public const string TRANSFER_XML_ENDING = "[ZENTEZA_END_OF_XML]";

		private string __send_time = string.Empty;
		private ZenteZaPageFlags __send_flag = ZenteZaPageFlags.NONE;

		public static int WEB_ZENTEZA_TIMEOUT_SEC = 10;

		// Navratove kody:
		/// <summary>
		/// Vašemu pokynu se dostalo kýženého výsledku.
		/// </summary>
		public const int ERRCODE_OK = 0;
		/// <summary>
		/// Aktualizační kódy ještě nebyly načteny, nemohu udělat co chcete.
		/// <para>Je možno aktualizační kódy nahrát funkcí "SetCodes()" nebo se nahrají automaticky z internetu funkcí "CheckForUpdates()"</para>
		/// </summary>
		public const int ERRCODE_CODES_NOT_LOADED = 1;
		/// <summary>
		/// Je vám předáváno nějaká hodnota, která není povolena.
		/// </summary>
		public const int ERRCODE_BAD_DATA = 2;
		/// <summary>
		/// VDi soubor s kódy je poškozen. 
		/// </summary>
		public const int ERRCODE_VDI_FILE_DAMAGED = 100;
		/// <summary>
		/// Nebylo možno vytvořit VDi soubor s kódy.
		/// </summary>
		public const int ERRCODE_VDI_CANNOT_CREATED = 101;
		/// <summary>
		/// Došlo k nastavení se systémem TelmeVel a to mělo za následek i vyvolání výjimky.
		/// </summary>
		public const int ERRCODE_EXCEPTION = 102;
		/// <summary>
		/// Nebylo možné připojit se k serveru TelmeVel. Nemáte připojení k internetu ?
		/// </summary>
		public const int ERRCODE_CONNECTION_FAILURE = 103;
		/// <summary>
		/// Nesprávný AppKey = aplikační klíč.
		/// </summary>
		public const int ERRCODE_BAD_APPKEY = 200;
		/// <summary>
		/// Nesprávný hardwarový klíč.
		/// </summary>
		public const int ERRCODE_BAD_HW_KEY = 201;
		/// <summary>
		/// Chyba při objednávce platebního klíče z internetu.
		/// </summary>
		public const int ERRCODE_ORDER_FAILED = 250;
		/// <summary>
		/// Probíhá stahování souboru ze serveru.
		/// </summary>
		public const int ERRCODE_ALREADY_DOWNLOADING = 300;
		/// <summary>
		/// Soubor se nepodařilo stáhnout (špatná URL adresa nebo nedostupný server).
		/// </summary>
		public const int ERRCODE_DOWNLOADING_FAILED = 301;
		/// <summary>
		/// Je vám předáváno nějaká hodnota, která není povolena.
		/// </summary>
		public const int ERRCODE_UNKNOWN_OPERATION = 999;

		/// <summary>
		/// Program je nezaregistrován a je nastaven na ZDARMA.
		/// </summary>
		public const int REGCODE_No = 0;
		/// <summary>
		/// Program je zaregistrován a je nastaven na REGCODE_ClientOnly - Komerčně pouze na 1 PC.
		/// </summary>
		public const int REGCODE_ClientOnly = 1;
		/// <summary>
		/// Program je zaregistrován a je nastaven na REGCODE_ClientServer - Komerčně pro celou síť.
		/// </summary>
		public const int REGCODE_ClientServer = 2;
		/// <summary>
		/// Program je zaregistrován a je nastaven na REGCODE_ServerOnly - Otevřený pro celou síť.
		/// </summary>
		public const int REGCODE_ServerOnly = 3;


		public System.Exception LAST_CONNECTION_EXCEPTION = null;
		public int LAST_CONNECTION_SERVER_VERSION = 0;

		/// <summary>
		/// Poslední serverová odpověď. Funkce pro práci s ZenteZa servery, v případě chyby, uloží text zpráv sem do této proměnné.
		/// </summary>
		public string LAST_SERVER_RESPONSE = string.Empty;
		/// <summary>
		/// Poslední připojený ZenteZaServer.
		/// </summary>
		public string LAST_CONNECTION_SERVER = string.Empty;

		/// <summary>
		/// Maximální povolený počet uživatelů k získání funkci GetUsers
		///		SET: default = 65535
		/// </summary>
		public int MAX_USERS = ushort.MaxValue;

		/// <summary>
		/// Pokud je true, insatnce se pokusí stáhnout informace o nové verzi a vyvolat událost OnNewVersionTested.
		/// </summary>
		public bool CallAlways_OnNewVersionTested = true;
		/// <summary>
		/// Poslední vybraný aplikační soubor
		///		GET: 
		/// </summary>
		public string LastStartProcessSelected = string.Empty;

		public DateTime LastNews_Datum;
		public string LastNews_Titulek;
		public string LastNews_Popis;
		public string LastNews_Url;
		public int LastNews_UpdateVersion;
		public ZenteZaAppLevels LastNews_AppLevel;

		private ZenteZaAppEditionType appEdition;
		private ZenteZaAppLevels ZENTEZA_appLevel;
		private string ZENTEZA_appName;
		private string ZENTEZA_appp;
		private int ZENTEZA_appVersionCode;
		private string ZENTEZA_appKey;
		private string ZENTEZA_userName;
		private string ZENTEZA_password;

		private List<Exception> excepts;

		private string zenteza_cfg_folder;
		private string zenteza_cfg_file;

		private NLLangs myLangs;
		private string debug_last_arguments;
		private bool called_OnNewVersionTested = false;

		public string DEBUG_LastCallArguments {
			get { return debug_last_arguments; }
		}

		/// <summary>
		/// Vytvoří sestavu vašeho software. To musíte provést vždy a hned jako první. Není lepší metody pro 
		/// kontrolu aktuální verze systému TelmeVel.
		/// </summary>
		/// <param name="appName">Jméno vaší aplikace.</param>
		/// <param name="appp">Heslo vaší aplikace.</param>
		/// <param name="appVersionCode">Aktuální verze vaší aplikace</param>
		/// <param name="appKey">AppKey nastavený pro vaši aplikaci.</param>
		/// <param name="appEdition">Pokud budete chtít spouštět funkci TestNewVersionForm nebo.</param>
		public NLTelmeVel( string appName, string appp, int appVersionCode, string appKey, 
			ZenteZaAppEditionType appEdition = ZenteZaAppEditionType.Free, 
			ZenteZaAppLevels appLevel = ZenteZaAppLevels.NotUsed ) {
			this.appEdition = appEdition;
			ZENTEZA_appLevel = appLevel;

			ZENTEZA_appName = appName;
			ZENTEZA_appp = appp;
			ZENTEZA_appVersionCode = appVersionCode;
			ZENTEZA_appKey = appKey;
			ZENTEZA_userName = "";
			excepts = new List<Exception>();
			myLangs = new NLLangs( true );
		}

		/// <summary>
		/// Funkce otestuje, zda-li je je zadaný server (url adresa) připravena na zpracování požadavků
		/// </summary>
		/// <param name="url">Máte-li vlastní URL adresu, můžete tímto parametrem nastavit.</param>
		/// <returns></returns>
		private bool isTelmeVelServerReady( string url ) {
			int serverVersion = GetTelmeVelServerVersion( url );
			LAST_CONNECTION_SERVER_VERSION = serverVersion;
			return ( serverVersion > 0 && serverVersion >= ZENTEZA_SERVER_REQUIRED_VERSION );
		}
		/// <summary>
		/// Zjistí verzi ZenteZaServer. Pokud je menší než nula, došlo k chybě komunikace.
		/// </summary>
		/// <param name="url">Url adresa serveru.</param>
		public int GetTelmeVelServerVersion( string url ) {
			LAST_CONNECTION_EXCEPTION = null;
			int result = int.MinValue;
			try {
				NLWebDownload.DownloadTimeoutMs = WEB_ZENTEZA_TIMEOUT_SEC * 1000;
				string txt = NLWebDownload.DownloadWebPage( url, null, null, null );
				result = -2;
				if ( string.IsNullOrEmpty( txt ) ) return int.MinValue;
				result = -1;
				
				txt = txt.ToLower();
				txt = txt.Replace( "zentezaserver", "" ).Replace( " ", "" ).Replace( ".", "" ).Replace( ",", "" );

				result = (int)NLTexts.GetNumberFromStr( txt, false, 0 );
				LAST_CONNECTION_SERVER_VERSION = result;
				LAST_CONNECTION_SERVER = url;
			} catch ( Exception x ) {
				LAST_CONNECTION_EXCEPTION = x;
			}
			return result;
		}

		/// <summary>
		/// Automaticky nejdříve otestuje "preferedUrl", pokud nalezne server pak jej rovnou použije,
		/// 	pokud nikoliv tak se zkusí připojit k tzv. "RESERV" serverům.
		///		Pokud nalezne, vrátí
		/// </summary>
		/// <param name="preferedUrl">Url adresa existujícího TelmeVel serveru.</param>
		public string FindTelmeVelServer( string preferedUrl ) {
			LAST_CONNECTION_SERVER = string.Empty;
			if ( string.IsNullOrEmpty( preferedUrl ) ) preferedUrl = zenteza_url;
			if ( !string.IsNullOrEmpty( preferedUrl ) && isTelmeVelServerReady( preferedUrl ) ) {
				LAST_CONNECTION_SERVER = preferedUrl;
				zenteza_url = preferedUrl;
				return preferedUrl;
			}

			string test = "www.distro-host.example , "
				+ " distro-host.example , "
				+ " www.distro-host-cz.example , "
				+ " distro-host-cz.example , "
				+ " shop-host.example , "
				+ " shop-host-cz.example , "
				+ " distro-mirror.example , "
				+ " distro-mirror2.example ";
			string[] ts = test.Replace( " ", "" ).Split( ',' );
			foreach ( string s in ts ) {
				string ss = s.Trim();
				if ( ss.Length < 4 ) continue;
				ss = string.Format( "http://{0}/zenteza.aspx", ss );
				if ( isTelmeVelServerReady( ss ) ) {
					zenteza_url = ss;
					LAST_CONNECTION_SERVER = ss;
					return ss;
				}
			}
			return string.Empty;
		}

		public bool AddNewLanguage( LangItem lang ) {
			if ( !lang.IsReadyLanguage ) return false;
			return myLangs.AddLanguage( lang, false );
		}

		/// <summary>
		/// Funkce se pokusí připojit k serveru ZenteZa a otestuje
		/// 	  	 a) je-li aktuální (kompatibilní) verze programu a K ní i aktuální aktualizace		- tak nic
		/// 		 b) Pokud je k dispozici nová verze programu,										- tak doporučíte uživateli stažení
		/// 		 c) Pokud je k dispozici nová aktualizace k aktuální (kompatibilní) verzi programu, -	tak nabídnete uživateli stažení
		/// 		Pokud je v 'b' a 'c' zadaná URL webu, nabídne se uživateli stažení z webu.
		/// </summary>
		/// <param name="appZenteZaVersion">Dříve nastavená verze vaší aplikace.</param>
		/// <param name="startUpPath">Cesta kam se odeslal soubor zenteza.cfg</param>
		/// <param name="appTitle">"Titulek v dokumentu ZenteZaData.xml"</param>
		/// <param name="showIfNoVersion">Zda zobrazit dialogové hlášení i tehdy, pokud aplikace je aktuální. Zpráva upozorní uživatele, že program je kompatibilní.</param>
		/// <param name="allowBetaVersions">Pokud je k dispozici nová verze ve stavu beta (tzn., je testovací verzí) pak false = nevnucuje se. </param>
		/// <param name="use_debug">Pokud je true, bude ZenteZaExe provádět debug (spustí ho).</param>
		/// <param name="runAsAdmin">Běžné aplikace pro spuštění programu pouze s právy "asInvoker". Pokud true, spustí Win funkci pro práva, 'asAdministrator'.</param>
		/// <param name="enableSelfUpdate">Zatím programátory blokované nastavení.</param>
		/// <param name="myMotherProcess">Pokud se zadává, tato proměnná má obsahovat objekt System.Diagnositcs.Process. Pokud není zadáno, nastaví se p¨rocess aktuální.</param>
		/// <param name="langVersion"></param>
		/// <param name="texts"></param>
		/// <returns>True pokud existuje novější verze A není zakázáno stahovat. Pokud true, pak se stahuje.</returns>
		public bool TestNewVersionForm( int appZenteZaVersion, string startUpPath, string appTitle, bool showIfNoVersion,
				bool allowBetaVersions = true,
				string langVersion = null,
				NLListString texts = null,
				bool use_debug = false,
				bool runAsAdmin = true,
				bool enableSelfUpdate = false,
				object myMotherProcess = null ) {
			if ( string.IsNullOrEmpty( langVersion ) && myLangs != null )
				langVersion = myLangs.DefaultLanguageName;
			if ( texts == null ) {
				switch ( NLLangs.GetClearLangName( langVersion ) ) {
					case "cz":
					case "cs":
						texts = new NLListString( new object[] { 
							"Novější verze není k dispozici.",
							"K dispozici je nová verze",
							"Informace",
							"Nová verze aplikace !",
							"Při spuštění služby TelmeVel došlo k chybě !"
						} );
						break;
					case "en":
					default:
						texts = new NLListString( new object[] { 
							"The newer version is not available.",
							"New version is available",
							"Information",
							"New version !",
							"When you start TelmeVel service error occurred !"
						} );
						break;
				}
			}

			string txt = GetNews( appZenteZaVersion, allowBetaVersions, langVersion );
			if ( CallAlways_OnNewVersionTested ) call_OnNewVersionTested( txt );

			if ( string.IsNullOrEmpty( txt ) ) {
				if ( showIfNoVersion ) {
					NLWinForms.MessageInfo( texts.GetString( 0, "" ), texts.GetString( 2, "" ) );
				}
				return false;
			}
			call_OnNewVersionTested( txt );

			string msg = string.Format( "{3}: {0} ({1})\r\n\r{2}", LastNews_Titulek, LastNews_Datum.ToShortDateString(), LastNews_Popis, texts.GetString( 1, "" ) );
			if ( string.IsNullOrEmpty( LastNews_Url ) )
				NLWinForms.MessageInfo( msg, texts.GetString( 2, "" ) );
			else {
				if ( !NLWinForms.MessageAnoNe( msg, texts.GetString( 3, "" ) ) ) return false;
				PrepareZenteZaCfg( startUpPath, appTitle, null );
				string err;
				Process myP = null;
				if ( myMotherProcess != null ) myP = myMotherProcess as Process;
				if ( myP == null ) myP = Process.GetCurrentProcess();
				err = StartZenteZaExe( startUpPath, null, null, null, myP, 0, FILE_ZENTEZA_EXE, use_debug, null, langVersion, runAsAdmin );
				if ( !string.IsNullOrEmpty( err ) ) {
					NLWinForms.MessageError( err, texts.GetString( 4, "" ) );
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Vytvoří dočasný konfigurační soubor pro spuštění aplikace "ZenteZa.exe", 
		///		který provede kontrolu nové verze, pokud najde, pak ji stáhne ze serveru a nainstaluje
		///		stáhne soubor VPA (je-li zadán) a provede jeho instalaci
		/// </summary>
		/// <param name="now_folder">Kam se má soubor zenteza.cfg vytvořit</param>
		/// <param name="title">Titulek nové verze (výpis o uvedené nové verzi bude zobrazen uživateli). Pokud, aplikace nepotřebuje žádnou novou verzi, bude použito a zobrazeno v okně ZenteZa.exe</param>
		/// <param name="otherData">Další data uložená do konfiguračního souboru.</param>
		/// <param name="title2">Titulek pod titulkem 'title'</param>
		/// <param name="titleWorking">Titulek, při vyhledávání verzí</param>
		/// <param name="imgLogo">Obrázek LOGO, který se má použít v okně ZenteZa.exe</param>
		/// <param name="imgPicture">Obrázek, který se má použít na pravé straně okna ZenteZa.exe</param>
		/// <param name="imgBackground">Obrázek pozadí okna ZenteZa.exe</param>
		/// <param name="colFore">Barva textů</param>
		/// <param name="colBack">Barva pozadí textů</param>
		public string PrepareZenteZaCfg( string now_folder, string title, string[] otherData,
				string title2 = null,
				string titleWorking = null,
				Image imgLogo = null,
				Image imgPicture = null,
				Image imgBackground = null,
				Color? colFore = null,
				Color? colBack = null,
				string cfgFilename = FILE_ZENTEZA_CFG ) {
			if ( string.IsNullOrEmpty( now_folder ) ) return "#291 Neni vybrana slozka!";
			zenteza_cfg_folder = null;
			zenteza_cfg_file = null;

			try {
				ZenteZaCfgFile vc = new ZenteZaCfgFile( null );
				vc.AppName = ZENTEZA_appName;

				vc.ColorBack = Color.Transparent.ToArgb();
				vc.ColorFore = Color.Transparent.ToArgb();
				if ( colBack != null ) vc.ColorBack = ( (Color)colBack ).ToArgb();
				if ( colFore != null ) vc.ColorFore = ( (Color)colFore ).ToArgb();

				vc.Data = otherData;

				vc.ImageBackground = NLDraw.ImageToBytes( imgBackground );
				vc.ImageLogo = NLDraw.ImageToBytes( imgLogo );
				vc.ImagePicture = NLDraw.ImageToBytes( imgPicture );

				vc.Title = title;
				vc.Title2 = title2;
				vc.TitleWorking = titleWorking;

				zenteza_cfg_folder = now_folder;
				zenteza_cfg_file = NLTexts.PathCombine( now_folder, cfgFilename );
				vc.Save( zenteza_cfg_file );
			} catch ( Exception x ) {
				return "#300 " + x.Message;
			}

			return string.Empty;
		}

		/// <summary>
		/// Spustí program ZenteZa.exe :-). Je nutné ještě zavřít vaší aplikaci !
		/// </summary>
		/// <param name="now_folder"></param>
		/// <param name="patchFile">VPA soubor</param>
		/// <param name="vpaPassword">VPA soubor bude usekret a bude jej možné nainstalovat jen pokud zadáte heslo, které s VPA souborem přijde na mail.</param>
		/// <param name="startAfter">Jméno aplikace která se spustí po provedení aktvualizací. Vždy nutno zadat $bez parhu, pouze název programu$!</param>
		/// <param name="orProcessAfter">object typu Process nebo null. Pokud Process pak se přečtě .MainModule.ModuleName a Id. Pokud se zadá, tyto informace mají vyšší prioritu před startAfter!</param>
		/// <param name="zenteza_exe">Název souboru, který se má spustit se všemi potřebnými parametry, aby aktualizace proběhla v pořádku.</param>
		/// <param name="sysArgs">Pro popřípadné přídavné účely vám bude předávat ještě některé systémové proměnné</param>
		/// <param name="runAsAdmin">Běžné aplikace pro spuštění programu pouze s právy "asInvoker". Pokud true, spustí Win funkci pro práva, 'asAdministrator'</param>
		/// <param name="newsId">Pokud bude stažena "novější verze" (funkce 'GetNews'), bude předáno ID 'news':-)</param>
		public string StartZenteZaExe( string now_folder,
				string patchFile, string vpaPassword, string startAfter, object orProcessAfter,
				int newsId = 0,
				string zenteza_exe = FILE_ZENTEZA_EXE,
				bool use_debug = false,
				string sysArgs = null,
				string langVersion = null,
				bool runAsAdmin = true ) {
			// "ZenteZa.exe" /appname ......
			debug_last_arguments = null;

			try {
				int parentProcessId = 0;
				Process proc;
				if ( orProcessAfter != null ) {
					proc = orProcessAfter as Process;
					if ( proc != null ) {
						try {
							startAfter = proc.MainModule.ModuleName;
							parentProcessId = proc.Id;
						} catch { }
					}
				}
				LastStartProcessSelected = startAfter;

				string exe = Path.Combine( now_folder, zenteza_exe );
				StringBuilder out_args = new StringBuilder();
				string s;

				s = string.Format( "{0}*{1}", 
					ZENTEZA_appName, ZENTEZA_appp );
				s = NLCrypts.GetCryptCA24R11_String( s, CRYPT_STRING2 );
				out_args.AppendFormat( "/appname{0} ", s );

				out_args.AppendFormat( "/appver{0} ", ZENTEZA_appVersionCode );

				if ( !string.IsNullOrEmpty( startAfter ) ) {
					startAfter = NLCrypts.GetCryptCA24R11_String( startAfter, CRYPT_STRING2 );
					out_args.AppendFormat( "/startafter{0} ", startAfter );
				}

				if ( parentProcessId > 0 ) out_args.AppendFormat( "/mpid{0} ", parentProcessId );

				if ( newsId > 0 ) {
					out_args.AppendFormat( "/newsid{0} ", newsId );
				}

				if ( !string.IsNullOrEmpty( patchFile ) ) {
					patchFile = NLCrypts.GetCryptCA24R11_String( patchFile, CRYPT_STRING2 );
					out_args.AppendFormat( "/patch{0} ", patchFile );
				}

				s = vpaPassword;
				if ( !string.IsNullOrEmpty( s ) ) {
					s = NLCrypts.GetCryptCA24R11_String( s, CRYPT_STRING2 );
					out_args.AppendFormat( "/pswd{0} ", s );
				}

				s = ZENTEZA_appKey;
				if ( !string.IsNullOrEmpty( s ) ) {
					s = NLCrypts.GetCryptCA24R11_String( s, CRYPT_STRING2 );
					out_args.AppendFormat( "/appkey{0} ", s );
				}

				if ( ZENTEZA_appLevel != ZenteZaAppLevels.NotUsed ) {
					s = ( (int)ZENTEZA_appLevel ).ToString();
					out_args.AppendFormat( "/applev{0} ", s );
				}

				if ( !string.IsNullOrEmpty( langVersion ) ) out_args.AppendFormat( "/lang{0} ", langVersion.Replace( " ", "" ).Replace( "\"", "" ) );
				if ( use_debug ) out_args.Append( " /debug " );

				debug_last_arguments = out_args.ToString();
				NLWinForms.StartProcess( exe, out_args.ToString(), null, runAsAdmin );
			} catch ( Exception x ) {
				return x.Message;
			}

			return string.Empty;
		}

		/// <summary>
		/// Removes the temporary configuration file.
		/// </summary>
		public string EndZenteZaCfg() {
			if ( string.IsNullOrEmpty( zenteza_cfg_file ) ) return "#376: Neni nastaven CFG soubor !";
			try {
				File.Delete( zenteza_cfg_file );
			} catch ( Exception x ) { return "EndZenteZaCfg#389:" + x.Message; }
			return string.Empty;
		}

		/// <summary>
		/// Odešle informaci o události komunikačního procesu.
		/// </summary>
		/// <param name="code">Kód události (kód chyby)</param>
		/// <param name="ex">Pokud je předána výjimka, více informací v této výjimce.</param>
		private void sendToApp( int code, Exception ex ) {
			if ( OnSendInfoToApplication == null ) return;
			SendMsg sm = new SendMsg( code, ex );
			OnSendInfoToApplication( sm, null );
		}
		/// <summary>
		/// Vytvoří instanci Kominukačního objektu ServerCommand
		/// </summary>
		/// <returns></returns>
		private ServerComm createComm() {
			return new ServerComm( ZENTEZA_appName, ZENTEZA_appp );
		}

		/// <summary>
		/// Vygeneruje kód o zadané délce. Obsahuje ascii znaky.
		/// </summary>
		/// <param name="length">Kolik znaků v kódu bude. INTERNE od 5 do 15</param>
		/// <returns>Zašifrovený řetězec</returns>
		private string generateAzCode( int length ) {
			StringBuilder res = new StringBuilder();
			int n = 0;
			for ( int i = 0; i < length; i++ ) {
				n = nextRandom( 65, 90 );
				if ( nextRandom( 0, 100 ) > 50 ) n = nextRandom( 97, 122 );
				res.Append( (char)n );
			}
			return res.ToString();
		}

		private static int nextRandom( int minValue, int maxValue ) {
			byte[] data = new byte[4];
			lock ( cryptoRandom ) cryptoRandom.GetBytes( data );
			return minValue + (int)( BitConverter.ToUInt32( data, 0 ) % (uint)( maxValue - minValue ) );
		}

		/// <summary>
		/// Vrátí kódovaný text, v případě otevřeného šifrování.
		/// </summary>
		/// <param name="openOp">Otevřený text</param>
		/// <returns>Kódovaný text.</returns>
		private string getCodedOp( string openOp ) {
			switch ( openOp ) {
				case "get_codes": return "g_cdexmewg";
				case "set_codes": return "s_cdehugqw";
				case "verify_code": return "v_hjipqwab";
				case "registry_code": return "r_ujqoapzas";
				case "set_code_panel": return "s_huepqakjzlv";
				case "add_to_log": return "add_hyhqzp";
				case "allocate_code": return "a_ythqwioxjad";
				case "rename_code": return "r_rkqpolxza";
				case "send_appkey_mail": return "s_kpqizowlaaspza";
				case "order_key": return "o_lowqhazmaqj";
				case "send_score": return "s_oleghnvxma";
				case "get_score": return "g_jdfuqwjpvzx";
				case "get_news": return "g_nqoighreewz";
				case "system_settings": return "s_rkuqkaios";
				case "download_file": return "d_yrwjqjsd";
				case "get_app_space": return "g_pooflwqa";
				case "get_sql": return "g_msopjoqywx";
				case "send_email": return "s_jkiqoxql";
				case "add_user": return "a_fgodqkpl";
				case "update_user": return "u_poqliuucz";
				case "get_user": return "g_exnbahsui";
				case "get_users": return "g_uuwjbhdsua";
				case "login_user": return "l_uyqkbnmxz";
				case "logout_user": return "l_kklohjazsd";
				case "add_data": return "a_jyqpozlas";
				case "update_data": return "u_ujqawwpam";
				case "get_data": return "g_ddpolzmas";
				case "find_data": return "f_plqajkzqa";
			}

			return openOp;
		}

		public bool TestInternetConnection() {
			if ( !NLWebDownload.CheckForInternetConnection() ) return false;
			ServerComm comm = createComm();
			NLSimpleXml sendData = new NLSimpleXml();
			sendData.AddData( "op", getCodedOp( "test_connection" ) );
			this.LAST_SERVER_RESPONSE = string.Empty;
			try {
				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = ServerComm.GetCommData( returnData, out flag );

				if ( flag != ZenteZaPageFlags.NONE ) {
					LAST_SERVER_RESPONSE = returnData;
					return false;
				}
			} catch ( Exception x ) {
				sendToApp( ERRCODE_CONNECTION_FAILURE, x );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Funkce získá url adresu ke stažení zadaného souboru.
		/// </summary>
		public string GetZenteZaDownloadUrl( string forFile ) {
			return GetServerSettings( "sset_get_download_url", forFile );
		}

		/// <summary>
		/// Funkce získá nastavení serveru z ZenteZa2.
		/// </summary>
		public string GetServerSettings( string settings, string data ) {
			string result = string.Empty;
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();
				sendData.AddData( "op", getCodedOp( "system_settings" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "app_level", ZENTEZA_appLevel );
				sendData.AddData( "settings", settings );
				sendData.AddData( "data", data );
				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );
				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					LAST_SERVER_RESPONSE = returnData;
					return string.Empty;
				}
				result = returnData;
			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				result += x.Message;
				excepts.Add( x );
			}
			return result;
		}


		/// <summary>
		/// Funkce získá data z online Select. 
		/// </summary>
		/// <param name="select">Skutečný SELECT</param>
		/// <param name="useCfg">V tomto parametru se musí zadat přihlašovací heslo. Na serveru se povolí spustit pouze SELECT někoho kdo zná heslo.</param>
		/// <param name="code">Nemající význam, byl oufuknut na OVerScore systém -> změněn alespoň jeden parametr</param>
		public System.Collections.ArrayList GetRemoteSelect( string select, string code, string useCfg = null ) {
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();
				sendData.AddData( "op", getCodedOp( "get_sql" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "data", ZENTEZA_appKey );
				string us = "?";
				try {
					us = string.Format( "M=[{0}] U=[{1}] OS=[{2}]",
						Environment.MachineName,
						Environment.UserName,
						Environment.OSVersion
					);
				} catch ( Exception x ) { us = x.Message; }
				sendData.AddData( "user", NLCrypts.CryptOvString( us ) );
				sendData.AddData( "remote", NLCrypts.GetCryptCA24R11_String( select,
					REMOTE_SELECT_KEY ) );
				if ( !string.IsNullOrEmpty( useCfg ) ) sendData.AddData( "cfg", useCfg );
				if ( !string.IsNullOrEmpty( code ) ) sendData.AddData( "code", code );

				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );

				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					return null;
				}
				return NLXml.ArrayList2DFromXml( returnData );
			} catch ( Exception x ) {
				this.LAST_SERVER_RESPONSE = x.Message;
			}
			return null;
		}

		/// <summary>
		/// Funkce se připojí ke ZenteZa serveru skuečítá informace o nejnovější verzi aplikace.
		/// </summary>
		/// <param name="app_version_code">Pokud je zadáno, podle Beta či nikoliv, se rozhodne.</param>
		/// <param name="langVersion">Přednastavení jazyka používané aplikace. Nebo */Automat/*</param>
		/// <param name="allowBetaVersions"></param>
		public string GetNews( int app_version_code, bool allowBetaVersions = true, string langVersion = null ) {
			LastNews_Datum = DateTime.MinValue;
			LastNews_Titulek = string.Empty;	// titulek
			LastNews_Popis = string.Empty;	// popis aktualizace
			LastNews_Url = string.Empty;
			LastNews_UpdateVersion = 0;
			LastNews_AppLevel = ZenteZaAppLevels.NotUsed;

			string result = string.Empty;

			if ( app_version_code == int.MinValue ) app_version_code = ZENTEZA_appVersionCode;
			
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();
				sendData.AddData( "op", getCodedOp( "get_news" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", app_version_code );
				sendData.AddData( "data", ZENTEZA_appKey );
				sendData.AddData( "app_level", (int)ZENTEZA_appLevel );

				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );
				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					LAST_SERVER_RESPONSE = returnData;
					return string.Empty;
				}
				result = returnData;

				if ( string.IsNullOrEmpty( result ) ) return string.Empty;

				NLSimpleXml xml = new NLSimpleXml( result );
				xml.PrepareItemForRead( "item", 0 );

				int av = xml.GetAttrInt( "appver", 0 );
				if ( !allowBetaVersions ) {
					int vn = GetRemovedBetaVersion( av );
					if ( app_version_code >= vn ) return string.Empty;
				}

				LastNews_UpdateVersion = av;
				LastNews_Popis = xml.GetDataContent();
				LastNews_Datum = xml.GetAttrDateTime( "datum", DateTime.MinValue );
				LastNews_Titulek = xml.GetAttr( "title" );
				LastNews_Url = xml.GetAttr( "url" );

				LastNews_AppLevel = (ZenteZaAppLevels)xml.GetAttrInt( "app_level", (int)ZenteZaAppLevels.NotUsed );

				if ( myLangs != null ) {
					LastNews_Popis = myLangs.GetLangText( langVersion, LastNews_Popis, true );
					LastNews_Titulek = myLangs.GetLangText( langVersion, LastNews_Titulek, true );
				}
			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				return string.Empty;
			}
			return result;
		}
		/// <summary>
		/// Odešle informaci na server ZenteZa z datami o chybě.
		/// </summary>
		/// <param name="level">Úroveň chyby</param>
		/// <param name="user">Uživatelské jméno</param>
		/// <param name="info">Info z místa, ve kterém byla chyba vytvořena</param>
		/// <param name="detail">Detail o chybě.</param>
		/// <returns>V případě úspěšného uložení je vrácena prázdná stringová hodnota.</returns>
		public string SendToLog( ZenteZaLogLevels level, string user, string info, string detail ) {
			string result = string.Empty;
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();
				sendData.AddData( "op", getCodedOp( "add_to_log" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "err_level", level.ToString() );
				sendData.AddData( "user", user );
				sendData.AddData( "info", info );
				sendData.AddData( "data", detail );

				string returnData = comm.Send( sendData );

				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = ServerComm.GetCommData( returnData, out flag );

				if ( flag == ZenteZaPageFlags.NONE ) return string.Empty;

				result = flag.ToString();
			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				result += x.Message;
				excepts.Add( x );
			}
			return result;
		}

		/// <summary>
		/// Vrací kolekci kolekci kolekci hvězdičkový záznamů.
		/// </summary>
		public ZenteZaScoreList GetScores( string sessionId, int top, string sortByColumn,
				string useCfg = null ) {
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();

				sendData.AddData( "op", getCodedOp( "get_score" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "data", ZENTEZA_appKey );
				sendData.AddData( "top", top );
				if ( !string.IsNullOrEmpty( useCfg ) ) sendData.AddData( "cfg", useCfg );
				if ( !string.IsNullOrEmpty( sessionId ) ) sendData.AddData( "session_id", sessionId );
				sendData.AddData( "sort", sortByColumn );

				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );

				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					return null;
				}

				ZenteZaScoreList rest = new ZenteZaScoreList();
				foreach ( string item in NLXml.StringArrayFromXml( returnData ) ) {
					rest.Add( ZenteZaScoreItem.CreateFromTextData( item, ZENTEZA_password ) );
				}

				return rest;
			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				return null;
			}
		}


		public int SendScore( string scoreData, 
			int returnTop, string returnSortColumn, string useCfg,
			out ZenteZaScoreList score ) {
			score = null;
			if ( string.IsNullOrEmpty( scoreData ) ) return ERRCODE_BAD_DATA;
			try {
				ServerComm comm = createComm();
				NLSimpleXml sendData = new NLSimpleXml();

				sendData.AddData( "op", getCodedOp( "send_score" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "data", ZENTEZA_appKey );
				sendData.AddData( "score_data", scoreData );
				if ( !String.IsNullOrEmpty( useCfg ) ) sendData.AddData( "cfg", useCfg );

				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );

				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					return ERRCODE_EXCEPTION;
				}

				if ( returnTop > 0 ) {
					ZenteZaScoreItem vsi = ZenteZaScoreItem.CreateFromTextData( scoreData, 
					ZENTEZA_password );
					string sid = null;
					
					if ( vsi != null ) sid = vsi.SessionId; // nutné načítat do podmínky, jinak static objekt!
					
					score = GetScores( sid, returnTop, returnSortColumn, useCfg );
				}
			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				return ERRCODE_EXCEPTION;
			}
			return ERRCODE_OK;
		}

		[Obsolete( "Use SendScore( string scoreData, int returnTop, string returnSortColumn, string useCfg, out ZenteZaScoreList score )" )]
		public int SendScore( string userNick, string userInfo, string userComm, string gameID,
			params int[] scores ) {
			return SendScore( userNick, userInfo, userComm, gameID, (string)null, scores );
		}

		/// <summary>
		/// Odešle výsledek do serveru a ostatní uživatelé budou také vědět.
		/// </summary>
		/// <param name="userNick">Uživatelská přezdívka</param>
		/// <param name="userInfo">Stručná informace o uživateli</param>
		/// <param name="userComm">Poznámka (ovhodnocení) hry</param>
		/// <param name="gameID">Identifikátor hry.</param>
		/// <param name="scores">Jedna nebo více číselných pozic za získané hodnoty při hře či cvičení.</param>
		/// <returns></returns>
		// useCfg Parametr je v NLVAdmin.SetScoreList
		[Obsolete( "Use SendScore( string scoreData, int returnTop, string returnSortColumn, string useCfg, out ZenteZaScoreList score )" )]
		public int SendScore( string userNick, string userInfo, string userComm, string gameID,
			string useCfg,
			params int[] scores ) {
			try {
				ServerComm comm = createComm();

				NLSimpleXml sendData = new NLSimpleXml();
				sendData.AddData( "op", getCodedOp( "send_score" ) );
				sendData.AddData( "app_name", ZENTEZA_appName );
				sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
				sendData.AddData( "data", ZENTEZA_appKey );

				sendData.AddData( "game_id", gameID );
				sendData.AddData( "user_name", ZENTEZA_userName );
				sendData.AddData( "nick", userNick );
				sendData.AddData( "info", userInfo );
				sendData.AddData( "comm", userComm );
				if ( !String.IsNullOrEmpty( useCfg ) ) sendData.AddData( "cfg", useCfg );
				if ( scores != null ) for ( int i = 0; i < scores.Length; i++ )
						sendData.AddData( "score" + i, scores[i] );

				string returnData = comm.Send( sendData );
				ZenteZaPageFlags flag = ZenteZaPageFlags.NONE;
				returnData = comm.GetCommDataDecrypt( returnData, out flag );

				if ( flag == ZenteZaPageFlags.ERROR || flag == ZenteZaPageFlags.EXCEPTION ) {
					return ERRCODE_EXCEPTION;
				}

			} catch ( Exception x ) {
				LAST_SERVER_RESPONSE = x.Message;
				return ERRCODE_EXCEPTION;
			}
			return ERRCODE_OK;
		}

		/// <summary>
		/// Odešle email
		/// </summary>
		/// <param name="execUser">Objekt uživatel které zadává požadavek. Je vhodné mít 'execUser' != null</param>
		/// <param name="mailFrom">Od koho</param>
		/// <param name="mailTo">Komu</param>
		/// <param name="mailSubj">Předmět mailu</param>
		/// <param name="mailBody">Tělo mailu</param>
		/// <param name="useCfg"></param>
		public string SendEmail( ZenteZaUser execUser, string mailFrom,
			string mailTo,
			string mailSubj,
			string mailBody,
			bool useHtml,
			string useCfg = null ) {
			LAST_SERVER_RESPONSE = string.Empty;
			if ( execUser == null ) {
				LAST_SERVER_RESPONSE = "SendEmail#1245: NULL objects!";
				return LAST_SERVER_RESPONSE;
			}
			ServerComm comm = createComm();

			NLSimpleXml sendData = __addBaseData( "send_email" );
			sendData.AddData( "exec", execUser.ToCryptedString() );
			if ( !string.IsNullOrEmpty( useCfg ) && execUser != null ) sendData.AddData( "sm_use_cfg", useCfg );
			sendData.AddData( "sm_0", NLCrypts.CryptOvString( mailFrom ) );
			sendData.AddData( "sm_1", NLCrypts.CryptOvString( mailTo ) );
			sendData.AddData( "sm_2", NLCrypts.CryptOvString( mailSubj ) );
			sendData.AddData( "sm_3", NLCrypts.CryptOvString( mailBody ) );
			sendData.AddData( "sm_4", useHtml ? 1 : 0 );
			StringBuilder info = new StringBuilder();
			try {
				info.AppendFormat( "USER: {0}, ", Environment.UserName );
				info.AppendFormat( "PC: {0}, ", Environment.MachineName );
				info.AppendFormat( "OS: {0}", System.Environment.OSVersion );
			} catch ( Exception z ) {
				info.AppendFormat( "... EXC: {0}", z.Message );
			}
			sendData.AddData( "sm_i", NLCrypts.CryptOvString( info.ToString() ) );

			string result = __send( comm, sendData );

			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return result;
			}
			return string.Empty;
		}

		public bool DataStore_Add( ZenteZaUser execUser, string appSpace, string id, string data, string id2 = null, string id3 = null, string cfg = null, bool allowUpdate = false ) {
			LAST_SERVER_RESPONSE = string.Empty;
			if ( execUser == null ) {
				LAST_SERVER_RESPONSE = "DataStore_Add#1284: NULL objects!";
				return false;
			}
			ServerComm comm = createComm();

			NLSimpleXml sendData = __addBaseData( "add_data" );
			sendData.AddData( "exec", execUser.ToCryptedString() );
			if ( !string.IsNullOrEmpty( cfg ) && execUser != null ) sendData.AddData( "ad_use_cfg", cfg );
			sendData.AddData( "ad_s", appSpace );
			sendData.AddData( "ad_id", id );
			sendData.AddData( "ad_id2", id2 );
			sendData.AddData( "ad_id3", id3 );
			sendData.AddData( "ad_d", data );
			if ( allowUpdate ) sendData.AddData( "ad_u", "1" );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return false;
			}
			return true;
		}

		public bool DataStore_Update( ZenteZaUser execUser, string appSpace, string id, string data, string id2 = null, string id3 = null, string cfg = null ) {
			LAST_SERVER_RESPONSE = string.Empty;
			if ( execUser == null ) {
				LAST_SERVER_RESPONSE = "DataStore_Update#1284: NULL objects!";
				return false;
			}
			ServerComm comm = createComm();

			NLSimpleXml sendData = __addBaseData( "update_data" );
			sendData.AddData( "exec", execUser.ToCryptedString() );
			if ( !string.IsNullOrEmpty( cfg ) && execUser != null ) sendData.AddData( "ad_use_cfg", cfg );
			sendData.AddData( "ad_s", appSpace );
			sendData.AddData( "ad_id", id );
			sendData.AddData( "ad_id2", id2 );
			sendData.AddData( "ad_id3", id3 );
			sendData.AddData( "ad_d", data );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return false;
			}
			return true;
		}

		public string DataStore_Get( string appSpace, string id, string id2 = null, string id3 = null, string cfg = null ) {
			LAST_SERVER_RESPONSE = string.Empty;
			ServerComm comm = createComm();

			NLSimpleXml sendData = __addBaseData( "get_data" );
			
			if ( !string.IsNullOrEmpty( cfg ) ) sendData.AddData( "ad_use_cfg", cfg );
			
			sendData.AddData( "ad_s", appSpace );
			sendData.AddData( "ad_id", id );
			sendData.AddData( "ad_id2", id2 );
			sendData.AddData( "ad_id3", id3 );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return string.Empty;
			}
			return result;
		}

		public NLArraySquare DataStore_Find( string appSpace, string search, string searchCfg = null, string cfg = null ) {
			LAST_SERVER_RESPONSE = string.Empty;
			ServerComm comm = createComm();

			NLSimpleXml sendData = __addBaseData( "find_data" );
			sendData.AddData( "ad_s", appSpace );
			sendData.AddData( "ad_sea", search );
			sendData.AddData( "ad_seac", searchCfg );
			if ( !string.IsNullOrEmpty( cfg ) ) sendData.AddData( "ad_use_cfg", cfg );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return null;
			}
			NLSimpleXml xml = new NLSimpleXml( result );

			return new NLArraySquare( NLXml.ArrayList2DFromXml( result ) );
		}

		private NLSimpleXml __addBaseData( string operace ) {
			NLSimpleXml sendData = new NLSimpleXml();
			sendData.AddData( "op", getCodedOp( operace ) );
			sendData.AddData( "app_name", ZENTEZA_appName );
			sendData.AddData( "app_ver", ZENTEZA_appVersionCode );
			__send_time = generateAzCode( DateTime.Now.Minute / 10 + 5 );
			sendData.AddData( "au_time", __send_time );
			return sendData;
		}

		private string __send( ServerComm comm, NLSimpleXml sendXml ) {
			string returnData = comm.Send( sendXml );
			return comm.GetCommDataDecrypt( returnData, out __send_flag );
		}

		#region .    SERVER    .

		public string GetAppPassword {
			get { return ZENTEZA_appp; }
		}

		public void SetAppKey( string app_key ) {
			ZENTEZA_appKey = app_key;
		}

		public void SetInternalPassword( string psw ) {
			ZENTEZA_password = psw;
		}

		public void SetAppLevel( ZenteZaAppLevels appLevel ) {
			ZENTEZA_appLevel = appLevel;
		}

		public bool SetZenteZaServerUrl( string my_url, bool testUrlNow ) {
			if ( string.IsNullOrEmpty( my_url ) ) return false;
			if ( testUrlNow ) {
				if ( !isTelmeVelServerReady( my_url ) ) return false;
			}
			zenteza_url = my_url;
			return true;
		}
		

		#endregion

		#region .  /apps/management/  .

		public string GetAppName {
			get { return ZENTEZA_appName; }
		}

		public int GetAppVersion {
			get { return ZENTEZA_appVersionCode; }
		}

		public int GetAppSpace( ZenteZaUser executor, string appSpaceName ) {
			if ( executor == null || string.IsNullOrEmpty( appSpaceName ) ) {
				LAST_SERVER_RESPONSE = "GetAppSpace#1136: NULL objects!";
				return 0;
			}

			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "get_app_space" );

			sendData.AddData( "exec", executor.ToCryptedString() );
			sendData.AddData( "au_app", executor.App );
			sendData.AddData( "au_as", appSpaceName );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return 0;
			}
			return NLConvs.PInt( result, 0 );
		}

		public string AddUser( ZenteZaUser executor, ZenteZaUser addUser, string useCfg = null ) {
			if ( executor == null || addUser == null ) {
				LAST_SERVER_RESPONSE = "AddUser#1062: NULL objects!";
				return LAST_SERVER_RESPONSE;
			}

			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "add_user" );

			sendData.AddData( "exec", executor.ToCryptedString() );		//#1! $1062
			sendData.AddData( "au_app", addUser.App );					//#2! $1110
			sendData.AddData( "au_appver", addUser.AppVer );			//#3! $1113
			sendData.AddData( "au_as", addUser.AppSpace );				//#4! $1116
			sendData.AddData( "au_cfg", addUser.Cfg );					//#5! $1161
			sendData.AddData( "au_lang", addUser.Lang );				//#11! $1191
			sendData.AddData( "au_15", NLCrypts.GetCryptCA24R11_String( addUser.Login, __send_time ) );	//#14! $1209
			sendData.AddData( "au_nx1", addUser.NextId1 );				//#15! $1218
			sendData.AddData( "au_nx2", addUser.NextId2 );				//#16! $1221
			sendData.AddData( "au_16", addUser.Panel );					//#17! $1224
			sendData.AddData( "au_17", NLCrypts.GetCryptCA24R11_String( addUser.Password, __send_time ) );	//#18! $1227
			sendData.AddData( "au_udata", addUser.UserData );			//#19! $1257
			sendData.AddData( "au_text", addUser.UserDataText );		//#20! $1260
			sendData.AddData( "au_uinfo", addUser.UserInfo );			//#21! $1263
			sendData.AddData( "au_21", addUser.UserLevel );				//#22! $1266
			sendData.AddData( "au_22", addUser.UserMode );				//#23! $1269
			sendData.AddData( "au_unick", addUser.UserNick );			//#24! $1272

			if ( !string.IsNullOrEmpty( useCfg ) && executor != null ) sendData.AddData( "au_use_cfg", useCfg );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				return result;
			}
			return string.Empty;
		}

		public string UpdateUser( ZenteZaUser executor, ZenteZaUser updateUser, string newLogin = null, string newPassword = null, string useCfg = null ) {
			if ( executor == null || updateUser == null ) {
				LAST_SERVER_RESPONSE = "UpdateUser#1131: NULL objects!";
				return LAST_SERVER_RESPONSE;
			}

			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "update_user" );

			sendData.AddData( "exec", executor.ToCryptedString() );

			if ( !string.IsNullOrEmpty( useCfg ) && executor != null ) sendData.AddData( "au_use_cfg", useCfg );

			sendData.AddData( "au_app", updateUser.App );				//#1! $1110
			sendData.AddData( "au_appver", updateUser.AppVer );			//#2! $1113
			sendData.AddData( "au_id", updateUser.ID );					//#4! $1179
			sendData.AddData( "au_15", NLCrypts.GetCryptCA24R11_String( updateUser.Login, __send_time ) );	//#14! $1209
			sendData.AddData( "au_17", NLCrypts.GetCryptCA24R11_String( updateUser.Password, __send_time ) );	//#18! $1227

			if ( updateUser.AppSpace >= 0 ) sendData.AddData( "au_as", updateUser.AppSpace );	//#3! $1116

			if ( !string.IsNullOrEmpty( newLogin ) )
				sendData.AddData( "au_45", NLCrypts.GetCryptCA24R11_String( newLogin, __send_time ) );	//#14! $1209

			if ( !string.IsNullOrEmpty( newPassword ) )
				sendData.AddData( "au_47", NLCrypts.GetCryptCA24R11_String( newPassword, __send_time ) );	//#18! $1227
	
			if ( !string.IsNullOrEmpty( updateUser.Cfg ) ) sendData.AddData( "au_cfg", updateUser.Cfg );		//#6! $1161
			if ( !string.IsNullOrEmpty( updateUser.Lang ) ) sendData.AddData( "au_lang", updateUser.Lang );	//#10! $1191
			if ( updateUser.NextId1 >= 0 ) sendData.AddData( "au_nx1", updateUser.NextId1 );					//#11! $1218
			if ( updateUser.NextId2 >= 0 ) sendData.AddData( "au_nx2", updateUser.NextId2);					//#12! $1221
			if ( updateUser.Panel != 255 ) sendData.AddData( "au_16", updateUser.Panel );						//#13! $1224
			
			if ( updateUser.UserLevel != 255 ) sendData.AddData( "au_21", updateUser.UserLevel );				//#17! $1266
			if ( updateUser.UserMode != 255 ) sendData.AddData( "au_22", updateUser.UserMode );					//#18! $1269

			if ( !string.IsNullOrEmpty( updateUser.UserData ) ) sendData.AddData( "au_udata", updateUser.UserData );		//#14! $1257
			if ( !string.IsNullOrEmpty( updateUser.UserDataText ) ) 
				sendData.AddData( "au_text", updateUser.UserDataText );										//#15! $1260
			if ( !string.IsNullOrEmpty( updateUser.UserInfo ) ) sendData.AddData( "au_uinfo", updateUser.UserInfo );	//#16! $1263

			if ( !string.IsNullOrEmpty( updateUser.UserNick ) ) sendData.AddData( "au_unick", updateUser.UserNick ); //#19! $1272

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				return result;
			}

			return string.Empty;
		}

		public ZenteZaUser GetUser( string login, string password, bool loadDetails, string useCfg = null, ZenteZaUser executor = null ) {
			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "get_user" );

			sendData.AddData( "au_app", ZENTEZA_appName );			//#1! $1110
			sendData.AddData( "au_appver", ZENTEZA_appVersionCode );		//#2! $1113
			sendData.AddData( "au_94", NLCrypts.GetCryptCA24R11_String( login, __send_time ) );	//#18! $1227
			sendData.AddData( "au_91", NLCrypts.GetCryptCA24R11_String( password, __send_time ) );	//#18! $1227
			int load = 0;
			if ( loadDetails ) load = 1;
			sendData.AddData( "au_load", load );	//#4! $1179

			if ( !string.IsNullOrEmpty( useCfg ) && executor != null ) sendData.AddData( "au_use_cfg", useCfg );

			

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return null;
			}

			ZenteZaUser vu = null;
			try {
				vu = new ZenteZaUser();
				NLSimpleXml xml = new NLSimpleXml( result );
				xml.PrepareItemForRead( "item", 0 );

				vu.App = ZENTEZA_appName;				
				vu.Login = xml.GetDataContent();
				vu.ID = xml.GetAttrInt( "id" );			
				vu.Password = xml.GetAttr( "pass" );
				
				vu.AppVer = xml.GetAttrInt( "appver" );			
				vu.AppSpace = xml.GetAttrInt( "appspace" );		
				vu.Panel = (byte)xml.GetAttrInt( "panel" );
				vu.UserLevel = (byte)xml.GetAttrInt( "userlevel" );		
				vu.UserMode = (byte)xml.GetAttrInt( "usermode" );
				
				vu.Lang = xml.GetAttr( "lang" );				
				vu.UserNick = xml.GetAttr( "usernick" );			
				vu.UserInfo = xml.GetAttr( "userinfo" );
				
				vu.DateChanged = xml.GetAttrDateTime( "datechanged" );	
				vu.DateCreated = xml.GetAttrDateTime( "datecreated" );	
				vu.DateLogin = xml.GetAttrDateTime( "datelogin" );
				vu.DateLoginLast = xml.GetAttrDateTime( "dateloginlast" );	
				
				vu.Cfg = xml.GetAttr( "cfg" );								
				vu.UserData = xml.GetAttr( "userdata" );			
				vu.UserDataText = xml.GetAttr( "userdatatext" );
				vu.NextId1 = xml.GetAttrInt( "nextid1" );
				vu.NextId2 = xml.GetAttrInt( "nextid2" );			
				
			} catch ( Exception z ) {
				LAST_SERVER_RESPONSE = z.Message;
				vu = null;
			}
			return vu;
		}

		public ZenteZaUser[] GetUsers( ZenteZaUser executor, int appSpace = 0, string search = null, string useCfg = null ) {
			ZenteZaUserList vul = new ZenteZaUserList();
			if ( executor == null ) {
				LAST_SERVER_RESPONSE = "GetUsers#1275: NULL object!";
				return vul.ToArray();
			}

			

			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "get_users" );

			sendData.AddData( "exec", executor.ToCryptedString() );
			sendData.AddData( "au_app", ZENTEZA_appName );	//#1! $1110
			sendData.AddData( "au_appver", ZENTEZA_appVersionCode );		//#2! $1113
			sendData.AddData( "au_as", appSpace );		//#4! $1116
			sendData.AddData( "search_cfg", search );		//#41

			if ( !string.IsNullOrEmpty( useCfg ) && executor != null ) sendData.AddData( "au_use_cfg", useCfg );

			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				LAST_SERVER_RESPONSE = result;
				return vul.ToArray();
			}
			
			try {
				NLSimpleXml xml = new NLSimpleXml( result );
				int n = 0;
				do {
					if ( !xml.PrepareItemForRead( "item", n++ ) ) break;
					ZenteZaUser vu = new ZenteZaUser();
					if ( vu.FromCryptedString( xml.GetDataContent() ) ) vul.Add( vu );
				} while ( n < MAX_USERS );
			} catch ( Exception z ) {
				LAST_SERVER_RESPONSE = z.Message;
				vul.Clear();
				
			}
			return vul.ToArray();
		}

		/// <summary>
		/// Přihlásí uživatele.
		/// </summary>
		/// <param name="login">Login</param>
		/// <param name="password">Heslo</param>
		/// <param name="useCfg"></param>
		public ZenteZaUser LoginUser( string login, string password, string useCfg = null ) {
			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "login_user" );

			sendData.AddData( "au_app", ZENTEZA_appName );				//#1! $1008
			sendData.AddData( "au_appver", ZENTEZA_appVersionCode );				//#2! $1011
			sendData.AddData( "au_65", NLCrypts.GetCryptCA24R11_String( login, __send_time ) );	//#18! $1227
			sendData.AddData( "au_72", NLCrypts.GetCryptCA24R11_String( password, __send_time ) );	//#18! $1227
			if ( !string.IsNullOrEmpty( useCfg ) ) sendData.AddData( "au_use_cfg", useCfg );
			
			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				return null;
			}

			ZenteZaUser user = new ZenteZaUser();
			user.FromCryptedString( result );
			return user;
		}

		/// <summary>
		/// Odhlásí uživatele.
		/// </summary>
		/// <param name="user">Login</param>
		/// <param name="useCfg"></param>
		public bool LogoutUser( ZenteZaUser user, string useCfg = null ) {
			if ( string.IsNullOrEmpty( ZENTEZA_appName ) || user == null ) return false;

			

			ServerComm comm = createComm();
			NLSimpleXml sendData = __addBaseData( "logout_user" );

			sendData.AddData( "au_app", ZENTEZA_appName );				//#1! $1011
			sendData.AddData( "au_appver", ZENTEZA_appVersionCode );				//#2! $1014
			sendData.AddData( "au_id", user.ID );						//#4! $1179
			sendData.AddData( "au_65", NLCrypts.GetCryptCA24R11_String( user.Login, __send_time ) );	//#18! $1227
			if ( !string.IsNullOrEmpty( useCfg ) ) sendData.AddData( "au_use_cfg", useCfg );
			
			string result = __send( comm, sendData );
			if ( __send_flag == ZenteZaPageFlags.ERROR || __send_flag == ZenteZaPageFlags.EXCEPTION ) {
				return false;
			}

			return string.IsNullOrEmpty( result );
		}

		#endregion


		#region Převody verze ZenteZa

		/// <summary>
		/// Vrací Int hodnotu číslu beta verze. Např číslo "1000101074" bez beta je "1000101000".
		/// </summary>
		/// <param name="version8">Int hodnota 8 čísel aplikace</param>
		public static int GetRemovedBetaVersion( int version8 ) {
			version8 /= 100;
			version8 *= 100;
			return version8;
		}

		/// <summary>
		/// Převede standardní ZenteZa verzi na Int používanou na serveru.
		/// </summary>
		/// <param name="version8">Tisícová nebo standardní ZenteZa verze.</param>
		/// <remarks>Formát čísla verze: x.xx.xx.xx</remarks>
		public static int CreateZenteZaVersion( string version8 ) {
			if ( string.IsNullOrEmpty( version8 ) ) return 0;
			int rv = 0;
			try {
				version8 = getZenteZaNormalized8( version8, true );
				version8 = version8.Replace( ".", "" ).Trim();
				rv = NLConvs.PInt( version8, 0 );
				checkIntVersion( ref rv );
			} catch ( Exception x ) {
				NLExcepts.CreateAndThrow( x, 
					"Bad ZenteZa version format!" );
			}

			return rv;
		}

		/// <summary>
		/// Překonvertuje zenteza int verzi na zformátování stringový text.
		/// </summary>
		public static string GetZenteZaVersion( int version8, 
				VersionFormats format = VersionFormats.Version2x2x2x2, bool longFormat = false ) {
			if ( version8 <= 99999 ) version8 = convertVersion5To8( version8 );
			checkIntVersion( ref version8 );

			string tt = version8.ToString().Remove( 0, 1 );
			string tv = "";
			StringBuilder sb = new StringBuilder();

			tv = tt.Substring( 0, 2 );
			tt = tt.Remove( 0, 2 );
			sb.AppendFormat( "{0}.", NLConvs.PInt( tv, 0 ) );

			switch ( format ) {
				case VersionFormats.Version5x1old:
				case VersionFormats.Version2x2x2x2:
					for ( int i = 0; i < 3; i++ ) {
						tv = tt.Substring( 0, 2 );
						tt = tt.Remove( 0, 2 );
						sb.AppendFormat( "{0}.", NLConvs.PInt( tv, 0 ) );
					}
					break;
				case VersionFormats.Version2x4x2:
					tv = tt.Substring( 0, 4 );
					tt = tt.Remove( 0, 4 );
					sb.AppendFormat( "{0}.", NLConvs.PInt( tv, 0 ) );
					sb.AppendFormat( "{0}.", NLConvs.PInt( tt, 0 ) );
					break;
				case VersionFormats.Version2x2x4:
					tv = tt.Substring( 0, 2 );
					tt = tt.Remove( 0, 2 );
					sb.AppendFormat( "{0}.", NLConvs.PInt( tv, 0 ) );
					sb.AppendFormat( "{0}.", NLConvs.PInt( tt, 0 ) );
					break;
			}

			NLTexts.RemoveIfEnd( ref sb, '.' );
			tt = sb.ToString();
			if ( !longFormat ) {
				for ( int i = 0; i < 4; i++ ) {
					if ( !tt.EndsWith( ".0" ) ) break;
					NLTexts.RemoveIfEnd( ref tt, ".0" );
				}
				if ( !tt.Contains( "." ) ) tt = tt + ".0";
			}

			return tt;
		}

		/// <summary>
		/// Překonvertuje zenteza text verzi ".. .. .. .." na zformátování stringový text.
		/// </summary>
		public static string GetZenteZaVersion( string version8, VersionFormats format = VersionFormats.Version2x2x2x2, bool longFormat = false ) {
			int v = CreateZenteZaVersion( version8 );
			if ( v <= 99999 ) v = convertVersion5To8( v );
			return GetZenteZaVersion( v, format, longFormat );
		}

		private static void checkIntVersion( ref int version8 ) {
			if ( version8 < ZENTEZA8_VER_INT ) version8 += ZENTEZA8_VER_INT;
		}

		/// <summary>
		/// Vrací listu ints bez opravy na "pocet miest".
		/// </summary>
		/// <param name="version8"></param>
		private static NLListInt getVersionInts( string version8 ) {
			
			NLListInt li = new NLListInt();
			if ( string.IsNullOrEmpty( version8 ) ) return li;
			version8 = version8.Trim();
			version8 = NLTexts.MultipleReplace( version8, "-/:,;*~ _+", "." );
			string[] vv = version8.Split( '.' );
			bool withSpaces = false;
			if ( vv.Length >= 4 ) withSpaces = true;

			// převod do LI
			int n = 0;
			for ( int i = 0; i < vv.Length; i++ ) {
				if ( i < vv.Length ) n = NLConvs.PInt( vv[i], -1 );
				// toto je kvuli starsi vers. + ZAPOMNENI
				if ( n >= 0 ) {
					if ( n > 99 && !withSpaces ) {
						if ( n > 9999 ) n = 9999;
						string ss = n.ToString( "0000" );
						li.Add( NLConvs.PInt( ss.Substring( 0, 2 ), 0 ) );
						li.Add( NLConvs.PInt( ss.Substring( 2, 2 ), 0 ) );
					} else {
						if ( n > 99 ) n = 99;
						li.Add( n );
					}
					if ( li.Count >= 4 ) break;
				}
			} // for

			return li;
		}
		private static string getZenteZaNormalized8( string version8, bool fullFormat = false ) {
			if ( string.IsNullOrEmpty( version8 ) ) return string.Empty;
			int n = 0;
			NLListInt li = getVersionInts( version8 );
			StringBuilder sb = new StringBuilder();
			for ( int i = 0; i < 4; i++ ) {
				n = 0;
				if ( i < li.Count ) n = li[ i ];
				NLNums.ClampInt( ref n, 0, 99 );
				if ( fullFormat )	// 00
					sb.AppendFormat( "{0:00}.", n );
				else	// 0
					sb.AppendFormat( "{0}.", n );
			}
			NLTexts.RemoveIfEnd( ref sb, '.' );
			return sb.ToString().Trim();
		}

		private static int convertVersion5To8( int version5 ) {
			if ( version5 <= 0 ) return 0;
			string temp = getZenteZaFormattedVersion5( version5, false );
			temp = temp.Replace( ".", "" ).Trim();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat( "{0}.", temp[0] );
			sb.AppendFormat( "{0}.", temp[1] );
			sb.AppendFormat( "{0}.", temp[2] );
			sb.AppendFormat( "{0}{1}", temp[3], temp[4] );
			return CreateZenteZaVersion( sb.ToString() );
		}

		private static string getZenteZaFormattedVersion5( int appVersion, bool removeNulls ) {
			NLNums.ClampInt( ref appVersion, 0, 99999 );
			string tt = appVersion.ToString();
			if ( tt.Length < ZENTEZA5_VER_SIZE ) tt = tt.PadLeft( ZENTEZA5_VER_SIZE, '0' );
			try {
				if ( removeNulls ) {
					int xx = 0;
					for ( int i = tt.Length - 1; i > 0; i-- ) {
						if ( tt[i] != '0' ) break;
						xx++;
					}
					tt = tt.Substring( 0, tt.Length - xx );
				}
				try {
					StringBuilder sb = new StringBuilder();
					for ( int i = 0; i < tt.Length; i++ ) sb.AppendFormat( "{0}.", tt[i] );
					tt = NLTexts.RemoveEnd( sb.ToString(), 1 );
				} catch { }
			} catch { }
			return tt;
		}


		#endregion

		#region OBSOLETE 20171019

		[Obsolete( "Use newer version of format: CreateZenteZaVersion()", true )]
		public static int CreateZenteZaIntVersion5( string version ) {
			if ( string.IsNullOrEmpty( version ) ) return 0;
			version = NLTexts.MultipleReplace( version, ".,-/~_(){}[]+* ", "" );
			version = version.PadRight( ZENTEZA5_VER_SIZE, '0' );
			return NLConvs.PInt( version, 0 );
		}
		[Obsolete( "Use newer version of format: CreateZenteZaVersion()", true )]
		public static string GetZenteZaIntVersion5( string version ) {
			if ( string.IsNullOrEmpty( version ) ) version = "0";
			version = NLConvs.PInt( version, 0 ).ToString();
			if ( version.Length > ZENTEZA5_VER_SIZE ) version = version.Substring( 0, ZENTEZA5_VER_SIZE );
			else if ( version.Length < ZENTEZA5_VER_SIZE ) version = version.PadLeft( ZENTEZA5_VER_SIZE, '0' );
			return version;
		}
		[Obsolete( "Use newer version: GetZenteZaVersion()", true )]
		public static string GetZenteZaFormattedVersion5( int appVersion ) {
			return getZenteZaFormattedVersion5( appVersion, true );
		}

		[Obsolete( "Use CreateZenteZaIntVersion5()", true )]
		public static int CreateZenteZaIntVersion( string version ) { return CreateZenteZaIntVersion5( version ); }
		[Obsolete( "Use GetZenteZaIntVersion5()", true )]
		public static string GetZenteZaIntVersion( string version ) { return GetZenteZaIntVersion5( version ); }
		[Obsolete( "Use GetZenteZaFormattedVersion5()", true )]
		public static string GetZenteZaFormattedVersion( int appVersion ) { return GetZenteZaFormattedVersion5( appVersion ); }

		#endregion
	}
}
