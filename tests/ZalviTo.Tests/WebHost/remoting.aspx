<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo.DalsanoRemoting" %>
<script runat="server">
// Server side of the remoting: run the posted VRemoteMethod.
void Page_Load(object sender, EventArgs e)
{
    new DalsanoRemotingServer(Request, Response).ListenMethodCalling();
}
</script>
<html><body>remote calls</body></html>
