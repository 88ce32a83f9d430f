using System;
using System.Net;
using System.Text;
using System.IO;
using System.Web.UI;
using System.Web;
using ZalviTo.Languages;
using ZalviTo.TelmeVel;

namespace ZalviTo.WebCommunication {
	
	public struct NLWebPacket {
		string id;
		public NLWebContentStatus Status;
		public string Content;
		public string Message;
		public string Password;
		public int MessageId;
		public int VersionId;

		public static readonly NLWebPacket Empty;

		/// <param name="content">Text in ASCII format.</param>
		/// <param name="app">Optional parameter</param>
		/// <param name="operation">Optional parameter</param>
		/// <param name="password">e.g.: 'use_password'; For red. Can be <c>null</c>.</param>
		public static NLWebPacket CreateMe(NLWebContentStatus status, string content, string app, string mode, string operation, string password = null) { 
			NLWebPacket a = new NLWebPacket();
			a.Status = status;
			a.Content = content;
			a.Password = password;
			a.SetID(app,mode, operation);
			return a;
		}// CreateMe

		/// <param name="content">Text in ASCII format.</param>
		/// <param name="password">e.g.: 'use_password'; For red. Can be <c>null</c>.</param>
		public static NLWebPacket CreateMe(NLWebContentStatus status, string content, string password = null) {
			NLWebPacket a = new NLWebPacket();
			a.Status = status;
			a.Content = content;
			a.Password = password;
			return a;
		}// CreateMe

		public override string ToString() {
			string id5 = null;
			string app, mode;
			GetID(out app, out mode, out id5);
			return string.Format("[{0}] App={1} Mode={2} Op={3}, MsgId={4}, Version={5}, Message=[{6}], Password=[{7}] ContentLen={8}",
				Status, app, mode, id5, MessageId, VersionId, Message, Password, Content != null ? Content.Length : 0);
		}// ToString

		public string SetID(string app, string mode, string operation) {
			bool isSet = false;
			if(String.IsNullOrEmpty(app)) { app = string.Empty; } else { isSet = true; }
			if(String.IsNullOrEmpty(mode)) { mode = string.Empty; } else { isSet = true; }
			if(String.IsNullOrEmpty(operation)) { operation = string.Empty; } else { isSet = true; }
			if(!isSet) { id = string.Empty; return id; }
			// The three parts are joined with "+". GetID splits on "+" again, so CryptOvString
			// output must not contain "+" or the fields will shift.
			id = string.Format("{0}+{1}+{2}", NLCrypts.CryptOvString(app), NLCrypts.CryptOvString(mode), NLCrypts.CryptOvString(operation));
			return id;
		}// SetID
		public string GetID(out string app, out string mode, out string operation) { 
			app = string.Empty; mode = string.Empty; operation = string.Empty;
			if(String.IsNullOrEmpty(id)) { return string.Empty; }
			try {
				string[] x = id.Split(new char[]{'+'});
				app = NLCrypts.DecryptOvString(x[0]);
				mode = NLCrypts.DecryptOvString(x[1]);
				operation = NLCrypts.DecryptOvString(x[2]);
			} catch(Exception exc) { operation = exc.Message; }
			return id;
		}// GetID
		/// <summary>
		/// e.g.: e+z+eq
		/// </summary>
		public string ID { get { if(id == null) { id = string.Empty; } return id; } }
		internal void setMyId(string id) { this.id = id; }
		#region --- Equals, GetHashCode -------
		/// <summary>
		/// True when both packets hold the same values in all fields.
		/// </summary>
		public static bool operator ==(NLWebPacket p1, NLWebPacket p2) { return p1.Equals(p2); }
		/// <summary>
		/// True when the packets differ in any field.
		/// </summary>
		public static bool operator !=(NLWebPacket p1, NLWebPacket p2) { return !p1.Equals(p2); }
		/// <summary>
		/// Compares the values of all fields.
		/// </summary>
		public override bool Equals(object obj) { return base.Equals(obj); }
		/// <summary>
		/// Virtual HashCode usable for Equals().
		/// </summary>
		public override int GetHashCode() { return base.GetHashCode(); }
		#endregion ----- Equals, GetHashCode -------
	}// struct NLWebPacket


	/// <summary>
	/// Class for web-server communication.
	/// </summary>
	public class NLWebComm {
		/// <summary>
		/// Default = 20000ms or TIMEOUT_CONNECTION_MS_DEFAULT = 20000;
		/// </summary>
		public static int TIMEOUT_CONNECTION_MS = 20000;
		/// <summary>Default value 20000ms</summary>
		public static int TIMEOUT_CONNECTION_MS_DEFAULT = 20000;
		public const string DOWNLOAD_STATUS_OK = "[OK";
		public const string DOWNLOAD_STATUS_ERR = "[ERR";
		public const string DOWNLOAD_STATUS_EXCEPTION = "[EXCEPTION";
		public const string DOWNLOAD_STATUS_REQ = "[REQ";
		public const string DEFAULT_SCRIPT = "online_zalvito.aspx";
		/// <summary>
		/// If not NUll or not empty, changes default (if ex. mode = 'mypage') request as:
		/// 'url_of_script/[ScriptName]'
		/// </summary>
		private static string my_used_url = null;
		/// <summary>
		/// Proxy settings! NULL if proxy not set! But every time is NUll after send(ing)!
		/// </summary>
		public static System.Net.WebProxy MyProxy = null;
		private const string TRANSFER_CONTENT_ENDING = "[WEBCOMM_END]";

		private static string getSafeContent(string content) {
			if(String.IsNullOrEmpty(content)) { return string.Empty; }
			// Only the first 20 characters are upper-cased and compared with the status prefix, so
			// the check ignores case.
			content = NLTexts.StringCut(content, 20, "" ,false);
			content = content.ToUpper();
			return content;
		}// getSafeContent
		
		#region --- Proxy settings -------------
		
		public static WebProxy CreateProxy(string url, bool useToHttpSend=false) {
			WebProxy han = new WebProxy(url);
			if(useToHttpSend) { MyProxy = han; }
			return han;
		}
		#endregion ----- Proxy Settings -------
		#region --- Send and Download content --
		
		/// <summary>
		/// Sends a message and wait to response. Send by HTTP. Use formated time out by <c>'TIMEOUT_CONNECTION_MS'</c>; <c>MyProxy</c>.
		/// </summary>
		/// <param name="sendMessage">Can be <c>null</c></param>
		internal static string HttpSend(string url, string sendMessage, out string exception) {
			exception = string.Empty;
			string downloadedText = string.Empty;
			try {
				System.Net.WebRequest req = System.Net.WebRequest.Create(url);
				// A null MyProxy is assigned as it is. Callers that need a proxy set it through
				// CreateProxy(url, true).
				req.Proxy = MyProxy;
				req.Method = "POST";
				req.ContentType= "text/xml";
				req.Timeout = NLWebComm.TIMEOUT_CONNECTION_MS;
				// The timeout applies to one request only. After it is used it resets to the
				// default, so a longer timeout must be set again before every call.
				NLWebComm.TIMEOUT_CONNECTION_MS = NLWebComm.TIMEOUT_CONNECTION_MS_DEFAULT;
				System.IO.StreamWriter sw = new StreamWriter(req.GetRequestStream());
				sw.WriteLine(sendMessage);
				sw.Close();
				System.Net.WebResponse res = req.GetResponse();
				StreamReader sr = new StreamReader(res.GetResponseStream());
				string downloaded = sr.ReadToEnd();
				sr.Close();
				downloadedText = downloaded;
				res.Close();
			} catch(Exception e) { exception = e.Message; }// try-catchH
			return downloadedText;
		}// HttpSend


		/// <param name="request">If is null, create from NLWeb.GetNowRequest(),</param>
		public static string GetPageInputStream(HttpRequest request) { 
			if(request == null) { request = NLWeb.GetNowRequest(null); } 
			if(request == null) { return string.Empty; }
			Stream stream = request.InputStream;
			System.IO.StreamReader sr = new System.IO.StreamReader(stream);
			string conts = sr.ReadToEnd();
			sr.Close();
			return conts; 
		}// GetPageInputStream
		#endregion ------ Send and Download content
		#region --- Static Content ------------

		/// <summary>
		/// Test is Content has a good status.
		/// </summary>
		/// <param name="content">Text in ASCII format.</param>
		public static bool IsContent(string content, NLWebContentStatus status) { 
			string testSentence = string.Empty;
			switch(status) { 
			case NLWebContentStatus.OK: testSentence = NLWebComm.DOWNLOAD_STATUS_OK; break;
			case NLWebContentStatus.ERR: testSentence = NLWebComm.DOWNLOAD_STATUS_ERR; break;
			case NLWebContentStatus.EXCEPTION: testSentence = NLWebComm.DOWNLOAD_STATUS_EXCEPTION; break;
			case NLWebContentStatus.REQ: testSentence = NLWebComm.DOWNLOAD_STATUS_REQ; break;
			}// switch
			if(String.IsNullOrEmpty(testSentence)) { return false; }
			content = getSafeContent(content);
			return content.StartsWith(testSentence);
		}// IsContent
		public static bool IsContent_OK(string content) { return NLWebComm.IsContent(content, NLWebContentStatus.OK); }
		public static bool IsContent_ERR(string content) { return NLWebComm.IsContent(content, NLWebContentStatus.ERR); }
		public static bool IsContent_EXCEPTION(string content) { return NLWebComm.IsContent(content, NLWebContentStatus.EXCEPTION); }

		/// <summary>
		/// Return a unpacked  string content from a downloaded packet.
		/// Return a NLWebContentStatus get a packet with a content. (Default == NLWebContentStatus._Unknown)
		/// </summary>
		/// <param name="content">Text in ASCII format. ex. '[OK]'. This string is changed to packedContent!</param>
		/// <param name="packet">Return a packet with a content. ('Password' is returned as 'inputPassword</param>
		/// <param name="password">e.g.: 'use_password'; or <c>null</c>. If the Property 'password' is EMPTY, is NOT used crypt!</param>
		public static NLWebContentStatus GetContent(ref string content, out NLWebPacket packet, string password=null) {
			NLWebContentStatus returnStatus = NLWebContentStatus._Unknown;
			packet = NLWebPacket.Empty;
			packet.Password = password;
			packet.VersionId = 0;
			packet.MessageId = 0;
			packet.Message = string.Empty;
			if(String.IsNullOrEmpty(content)) { return returnStatus; }
			// The header runs up to the first "]". Its layout is
			// "[STATUS:vvv:mmmmmmmmm:id:message". The id and message must therefore contain
			// neither "]" nor ":".
			int endChar = content.IndexOf("]");
			if(endChar == -1) { return returnStatus; }
			string packedConts = content.Substring(0, endChar);
			string safeContent = packedConts.ToUpper();
			string stateS = string.Empty;
			
			// These checks run in order, and each later match overwrites the one before.
			// "[EXCEPTION" does not start with "[ERR", so each status prefix picks only its own
			// value.
			if(safeContent.StartsWith(NLWebComm.DOWNLOAD_STATUS_OK)) { returnStatus = NLWebContentStatus.OK; }
			if(safeContent.StartsWith(NLWebComm.DOWNLOAD_STATUS_ERR)) { returnStatus = NLWebContentStatus.ERR; }
			if(safeContent.StartsWith(NLWebComm.DOWNLOAD_STATUS_EXCEPTION)) { returnStatus = NLWebContentStatus.EXCEPTION; }
			if(safeContent.StartsWith(NLWebComm.DOWNLOAD_STATUS_REQ)) { returnStatus = NLWebContentStatus.REQ; }
						
			string[] getPars = packedConts.Split(new char[]{':'});
			try { 
				// A header with fewer than three ':' fields throws at this point and comes back as
				// the EXCEPTION status with a LOCAL_EXC message.
				packet.VersionId = NLConvs.PInt(getPars[1], 0);
				packet.MessageId = NLConvs.PInt(getPars[2], 0);
				if(getPars.Length > 3) { packet.setMyId(getPars[3]); }
				if(getPars.Length > 4) { packet.Message = getPars[4]; }
				
				packedConts = content.Remove(0,endChar+1);
				// delete ending
				endChar = packedConts.IndexOf(TRANSFER_CONTENT_ENDING);
				if(endChar != -1) { packedConts = packedConts.Substring(0, endChar); }
				// Steps run in the reverse order of CreateContent. The outer encoding is removed
				// first, then the password layer. The same password must be given on both sides.
				content = NLCrypts.DecryptOvString(packedConts);
				if(!string.IsNullOrEmpty(packet.Password)) { 
					content = NLCrypts.GetDecryptCA24R11_String(content, packet.Password);
				}// if PASSWORD - for: R1.1
				packet.Content = content;
			} catch(Exception exc) { returnStatus = NLWebContentStatus.EXCEPTION; packet.Message = "LOCAL_EXC: " + NLExcepts.GetExceptionString(exc); }
			packet.Status = returnStatus;
			return returnStatus;
		}// GetContent
		
		/// <summary>
		/// Returns a packed string content. Change packet.Status to status.
		/// </summary>
		/// <param name="packet">Content, Id, Message, Password may be edited. If packet.Password is Empty is NOT used crypt! OK.</param>
		/// <param name="status">Uset to packet.Status too.</param>
		public static string CreateContent(NLWebContentStatus status, NLWebPacket packet) {
			packet.Status = status;
			return CreateContent(packet);
		}// CreateContent

		/// <summary>
		/// Returns a packed string content. Uses to make a content to send by 'SendByHandler'. 
		/// </summary>
		public static string CreateContent(NLWebPacket packet) {
			string content = packet.Content;
			int vId = packet.VersionId;
			int msgId = packet.MessageId;
			if(content == null) { content = string.Empty; }
			StringBuilder sb = new StringBuilder();
			
			string stateS = DOWNLOAD_STATUS_ERR;
			switch(packet.Status) {
			case NLWebContentStatus.OK: stateS = NLWebComm.DOWNLOAD_STATUS_OK; break;
			case NLWebContentStatus.ERR: stateS = NLWebComm.DOWNLOAD_STATUS_ERR; break;
			case NLWebContentStatus.EXCEPTION: stateS = NLWebComm.DOWNLOAD_STATUS_EXCEPTION; break;
			case NLWebContentStatus.REQ: stateS = NLWebComm.DOWNLOAD_STATUS_REQ; break;
			}// switch
			
			// Values are clamped to the width of the fixed fields. Example: vId 1234 becomes 999
			// and is written "999", and msgId 5 is written "000000005".
			NLNums.ClampInt(ref vId, 0, 999);
			NLNums.ClampInt(ref msgId, 0, 999999999);
			
			sb.Append(stateS);
			sb.AppendFormat(":{0:000}", vId);
			sb.AppendFormat(":{0:000000000}", msgId);
			if(!string.IsNullOrEmpty(packet.ID)) { 
				sb.AppendFormat(":{0}", packet.ID);
			}
			if(!string.IsNullOrEmpty(packet.Message)) { 
				sb.AppendFormat(":{0}", packet.Message);
			}
			// The header must be closed before the body, because the reader cuts it at the first
			// "]".
			sb.Append("]");
			if(!string.IsNullOrEmpty(packet.Password)) { 
				content = NLCrypts.GetCryptCA24R11_String(content, packet.Password);
			}// if
			sb.Append(NLCrypts.CryptOvString(content));
			// This end marker lets the reader drop anything the server sends after the packed
			// body.
			sb.Append(NLWebComm.TRANSFER_CONTENT_ENDING);
			return sb.ToString();
		}// CreateContent
		#endregion ----- Static Content ------------
		#region --- static webserver methods

		/// <param name="scriptPars">It is ok; e.g.: 'mode=md5links'</param>
		public static string CreateUrl(string preferUrl, string scriptName, string scriptPars=null) { 
			string url = preferUrl;
			// When no URL is given, the server is looked up through a temporary distro object.
			if(String.IsNullOrEmpty(url)) { NLTelmeVel distro = new NLTelmeVel("TEMP_APP", null, 0, null, ZenteZaAppEditionType.Free, ZenteZaAppLevels.Level1_Free); url = distro.FindTelmeVelServer(preferUrl); }
			url = NLTexts.GetUrlWithoutScript(url, true);
			if(!String.IsNullOrEmpty(scriptName)) { url = NLTexts.PathWebCombine(url, scriptName, false); } 
			if(!String.IsNullOrEmpty(scriptPars)) { 
				NLTexts.RemoveIfStart(ref scriptPars, "?", false);
				NLTexts.RemoveIfStart(ref scriptPars, "&", false);
				url = NLTexts.UrlCompose(url, scriptPars);
			}// if
			return url;
		}// CreateUrl

		/// <summary>
		/// Returns a used url to get a web content. Or <c>null</c>.
		/// </summary>
		public static string GetUsedUrl { get { return my_used_url; } }

		/// <param name="packet">If content is not empty, crypt is used with password</param>
		/// <param name="preferUrl">e.g.: [http://myserver.example/online_zalvito.aspx] OR [http://myserver.example] OR [http://localhost/myweb] OR NULL.</param>
		/// <param name="scriptName">Can be NULL</param>
		public static string Send(ref NLWebPacket packet, string preferUrl, string scriptName=NLWebComm.DEFAULT_SCRIPT, string scriptPars=null) { 
			// An empty packet is refused before any request is made.
			if(packet == NLWebPacket.Empty) { return "ERROR#611: Packet is empty!"; }
			string url = CreateUrl(preferUrl, scriptName, scriptPars);
			my_used_url = url;
			string content = CreateContent(packet);
			string downloadException = null;
			string downloadedText = NLWebComm.HttpSend(url, content, out downloadException);
			// The response header and status fill the packet, and Content is the text GetContent
			// has unpacked with the packet's password. An HTTP error is the return value.
			packet.Status = NLWebComm.GetContent(ref downloadedText, out packet, packet.Password);
			packet.Content = downloadedText;
			return downloadException;
		}// Send

		#endregion ----- static web server methods

	}// NLWebComm
}// ns
