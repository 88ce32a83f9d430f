<%@ Application Language="C#" %>
<script runat="server">
// NLWebLogin.GlobalAuthenticate puts the login cookie's identity on every request.
void Application_AuthenticateRequest(object sender, EventArgs e)
{
    ZalviTo.NLWebLogin.GlobalAuthenticate("zl", this);
}
</script>
