<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo.DalsanoRemoting" %>
<%@ Import Namespace="ZalviTo.Support.Britetix.ArxTextsOnline" %>
<script runat="server">
// Server side of ArxTextRemote: the SQL connection string from arxdb.txt, then the remote call.
void Page_Load(object sender, EventArgs e)
{
    new ArxTextsOnline().CreateServerInstance(System.IO.File.ReadAllText(Server.MapPath("~/arxdb.txt")));
    new DalsanoRemotingServer(Request, Response).ListenMethodCalling();
}
</script>
