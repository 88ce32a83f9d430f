<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo.WebCommunication" %>
<script runat="server">
// Page side of the web communication: unpack the client's packet with the shared password, answer with a packet.
void Page_Load(object sender, EventArgs e)
{
    string input = NLWebComm.GetPageInputStream(Request);
    NLWebPacket packet;
    NLWebContentStatus status = NLWebComm.GetContent(ref input, out packet, "pagepw");
    string app, mode, op;
    packet.GetID(out app, out mode, out op);
    packet.Content = string.Format("{0} {1}/{2}/{3}: {4}", status, app, mode, op, input.Trim());
    Response.Write(NLWebComm.CreateContent(status == NLWebContentStatus.REQ ? NLWebContentStatus.OK : NLWebContentStatus.ERR, packet));
}
</script>
