using System;
using Xunit;
using ZalviTo;
using ZalviTo.DalsanoRemoting;
using ZalviTo.WebCommunication;

namespace ZalviTo.Tests
{
    [CollectionDefinition("web")]
    public class WebCollection : ICollectionFixture<AspNetHost> { }

    /// <summary>The remote method of J26; the page finds it in the host's bin/ZalviTo.Tests.dll.</summary>
    public class AddNumbers : VRemoteMethod
    {
        public override VRemoteMethod MethodOnServer(string methodName)
        {
            if (methodName != "Add") { Message = GetErrorUnknownMethod(methodName); return this; }
            Result = GetPar_Int("a") + GetPar_Int("b");
            AddPar("text", "sum " + Result, typeof(string), TypeByVal.Out);
            return this;
        }
    }

    [Collection("web")]
    public class WebTests
    {
        readonly AspNetHost host;
        public WebTests(AspNetHost host) { this.host = host; }

        [Fact]
        public void J27_PacketGoesToThePageAndBack()
        {
            NLWebPacket packet = NLWebPacket.CreateMe(NLWebContentStatus.REQ, "ahoj světe", "app", "mode", "op", "pagepw");
            Assert.Equal("", NLWebComm.Send(ref packet, host.Url, "webcomm.aspx"));
            Assert.Equal(NLWebContentStatus.OK, packet.Status);
            Assert.Equal("REQ app/mode/op: ahoj světe", packet.Content);
        }

        [Fact]
        public void J27_SendReportsAServerThatIsDown()
        {
            NLWebPacket packet = NLWebPacket.CreateMe(NLWebContentStatus.REQ, "x", "pagepw");
            Assert.NotEqual("", NLWebComm.Send(ref packet, "http://127.0.0.1:" + LoopbackServer.FreePort() + "/", "webcomm.aspx"));
        }

        [Fact]
        public void J26_RemoteMethodRunsOnThePage()
        {
            var method = new AddNumbers();
            method.AddPar("a", 2, typeof(int));
            method.AddPar("b", 40);
            VRemoteMethod back = new DalsanoRemotingClient(host.Url, "remoting.aspx").CallMethod(method, "Add");
            Assert.Null(back.ExceptionMessage);
            Assert.Equal(42, back.Result);
            Assert.Equal("sum 42", back.GetPar("text"));
            Assert.False(back.Parameters.ExistsParameter("a"));
        }

        [Theory]
        [InlineData("remoting.aspx?allow=127.0.0.1", true)]
        [InlineData("remoting.aspx?allow=10.0.0.1%20127.0.0.1", true)]
        [InlineData("remoting.aspx?allow=10.0.0.1", false)]
        [InlineData("remoting.aspx?deny=127.0.0.1", false)]
        public void J26_AllowAndDenyListsDecide(string script, bool answered)
        {
            var method = new AddNumbers();
            method.AddPar("a", 1);
            VRemoteMethod back = new DalsanoRemotingClient(host.Url, script).CallMethod(method, "Add");
            Assert.Equal(answered, back != null && Equals(back.Result, 1));
        }
    }
}
