<%@ Page Language="C#" %>
<%@ Import Namespace="ZalviTo" %>
<%@ Import Namespace="System.Web.Configuration" %>
<script runat="server">
// The ASP.NET helpers inside a request; ?case= picks one, the answer is its results joined by '|'.
void Page_Load(object sender, EventArgs e)
{
    object[] r = null;
    NLFileLoader.FileFolder = NLHtmlLoader.HtmlFolder = Server.MapPath("~/");
    switch (Request.QueryString["case"])
    {
    case "url":
        r = new object[] { NLWeb.FromUrl("s", "d"), NLWeb.FromUrl("none", "d"), NLWeb.FromUrlInt("n", 0), NLWeb.FromUrlInt("none", 7),
            NLWeb.FromUrlBool("b"), string.Join(",", NLWeb.FromUrlInts("l")), NLWeb.GetSafeTextValue("1; drop table x", false),
            NLWeb.JS_AddScriptTag(NLWeb.JS_InsertData("var a = /*#val*/;", "val", "5")) };
        break;
    case "redirect":
        NLWeb.RedirectToWithPars("helpers.aspx?case=url", true, "n", 7);
        break;
    case "cache":
        if (Request.QueryString["v"] != null) NLWeb.CacheSave("k", Request.QueryString["v"], 5);
        r = new object[] { NLWeb.CacheLoadStr("k") };
        break;
    case "files":
        if (Request.QueryString["clear"] != null) NLFileLoader.ClearCache();
        r = new object[] { NLFileLoader.GetText("regions.html", "body"), NLHtmlLoader.GetHtml("regions", "body", Request), NLFileLoader.GetText("regions.html") };
        break;
    case "whole":
        r = new object[] { NLHtmlLoader.GetHtml("cached", "", Request), NLHtmlLoader.GetHtml("cached", "a", Request) };
        break;
    case "noregion":
        try { NLFileLoader.GetText("regions.html", "nosuch"); } catch (Exception x) { r = new object[] { x.Message }; }
        break;
    case "table":
        var t = new NLHtmlTableCreator();
        t.AddTable(); t.AddRow(); t.AddColContent("a"); t.AddCol(); t.AddColContent("b"); t.AddRow(); t.AddColContent("c");
        r = new object[] { t.GetHtml() };
        break;
    case "urlpars":
        var c = new NLUrlCompressedPars();
        c.AddValueFirst("p", 5); c.AddValue("b", 2);
        var p = new NLUrlCompressedPars("p");
        r = new object[] { c.GetCompressedUrl(), p.GetValue("p"), p.GetValue("b"), p.GetValue("c", "none"), p.GetValueInt("c", 9),
            NLIPCollection.HaveIP(new NLIPCollection("10.0.0.1 127.0.0.1"), Request) };
        break;
    case "errs":
        var errs = new NLWebErrs();
        errs.TestEmail("no mail", "E-MAIL"); errs.TestEmail("jan@example.cz", "OK-MAIL"); errs.TestPsc("110 00", "PSC"); errs.TestTel("12", "TEL");
        errs.AddError("Pole {jméno} chybí");
        string list = errs.GetErrorList();
        r = new object[] { errs.TestIfErrors(), list.Contains("E-MAIL"), list.Contains("OK-MAIL"), list.Contains("PSC"), list.Contains("TEL"),
            list.Contains("Pole {jméno} chybí") };
        break;
    case "config":
        var s = WebConfigurationManager.AppSettings;
        r = new object[] { NLWebConfiguration.ReadSettings(s, "maxItems", 5), NLWebConfiguration.ReadSettings(s, "missing", 5),
            NLWebConfiguration.ReadSettings(s, "enabled", false), NLWebConfiguration.ReadSettings(s, "maxItems", "x") };
        break;
    case "login":
        NLWebLogin.ExpireTicket = int.Parse(Request.QueryString["minutes"]);
        NLWebLogin.Login("zl", "jan", 7, "data");
        r = new object[] { "in" };
        break;
    case "whoami":
        var id = User.Identity as NLWebLogin.ZalvitoIdentity;
        r = id == null ? new object[] { User.Identity.IsAuthenticated } : new object[] { id.Name, id.UserId, id.MyData };
        break;
    case "captcha":
        var cap = new NLWebCaptcha(NLWebCaptcha.CaptchaTypes.Math);
        string step = Request.QueryString["step"];
        if (step == "image") { cap.CreateCaptchaImage(Response); return; }
        r = new object[] { step == "new" ? cap.GenerateCaptchaText() : cap.IsCaptchaOK(Request.QueryString["answer"]).ToString() };
        break;
    }
    Response.Write(string.Join("|", r));
}
</script>
