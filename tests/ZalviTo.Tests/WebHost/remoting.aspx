<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo.DalsanoRemoting" %>
<script runat="server">
// J26 server side: run the posted VRemoteMethod, only for the allowed and not denied addresses.
void Page_Load(object sender, EventArgs e)
{
    new DalsanoRemotingServer(Request, Response, true, Request.QueryString["allow"], Request.QueryString["deny"]).ListenMethodCalling();
}
</script>
