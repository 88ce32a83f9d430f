<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo.WebCommunication" %>
<%@ Import Namespace="ZalviTo.Support.Britetix.ArxTextsOnline" %>
<script runat="server">
// Server side of the online texts: ArxTextsOnline answers the client's packets; arxdb.txt holds the SQL connection string.
void Page_Load(object sender, EventArgs e)
{
    var arx = new ArxTextsOnline();
    string db = Server.MapPath("~/arxdb.txt");
    arx.CreateServerInstance(System.IO.File.Exists(db) ? System.IO.File.ReadAllText(db) : null);
    Response.Write(NLWebComm.CreateContent(arx.SERVER_Make(Request.Url.AbsoluteUri, NLWebComm.GetPageInputStream(Request))));
}
</script>
