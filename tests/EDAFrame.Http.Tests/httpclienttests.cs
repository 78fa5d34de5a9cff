/*
 * Drives the singleton HttpClient against the shared service fixture. A session is set up, POSTs
 * and a GET reach the handlers registered by key, and callbacks and connection failures are
 * reported. A rejected session leads to a new one and a NeedRelogin event. Because every test
 * shares the one client, each constructor points its URLs back at the fixture.
 */
using System;
using System.Collections.Concurrent;
using EDA_Frame.HttpClient;
using Xunit;

namespace EDAFrame.Http.Tests
{
    [Collection("service")]
    public class HttpClientTests
    {
        readonly ServiceFixture service;
        readonly HttpClient client = HttpClient.getInstance();

        public HttpClientTests(ServiceFixture service)
        {
            this.service = service;
            service.Listen("SetKey", "Echo", "StatEcho", "Query", "NeedRelogin");
            for (int i = 0; i < client.usrList.Length; i++)
            {
                // Keeps each URL's path and takes the scheme, host and port from Address, which
                // ends in '/', hence TrimStart; this also restores the apipcbDing entry that a
                // failure test points at a closed port.
                client.usrList[i] = service.Address + new Uri(client.usrList[i]).AbsolutePath.TrimStart('/');
            }
            client.InitHttpClientInfo("1001", "2", "1.0", "3.2 beta");
        }

        [Fact]
        public void SessionThenEncryptedRequestsReachTheirHandlersDecrypted()
        {
            client.InitSession();
            Assert.Equal(0, service.Reply("SetKey").Item2);

            // The key id, k6 here, comes back as the third item of the handler's reply, alongside
            // the JSON body.
            client.SendHttp(HttpServiceUrlEnum.apibase, "Echo", new { Text = "héllo" }, "k6", 6);
            client.SendHttp(HttpServiceUrlEnum.apistat, "StatEcho", new { Count = 3 }, "k3", 3);
            client.SendGetHttp(HttpServiceUrlEnum.apipcbDing, "Query", "board=a%20b&layers=4", "kget");

            Assert.Equal(Tuple.Create<object, int, string>("{\"Text\":\"héllo\"}", 0, "k6"), service.Reply("Echo"));
            Assert.Equal(Tuple.Create<object, int, string>("{\"Count\":3}", 0, "k3"), service.Reply("StatEcho"));
            // The GET query becomes a JSON object of string values, with %20 decoded to a space.
            Assert.Equal(Tuple.Create<object, int, string>("{\"board\":\"a b\",\"layers\":\"4\"}", 0, "kget"), service.Reply("Query"));
        }

        [Fact]
        public void GetRepliesReachTheGivenCallbackAndFailuresTheHandler()
        {
            var got = new BlockingCollection<Tuple<string, string, int, string>>();
            client.SendGetHttp(HttpServiceUrlEnum.apipcbDing, "Query", "layers=2", "kcb", (a, r, c, k) => got.Add(Tuple.Create(a, r, c, k)));
            Tuple<string, string, int, string> reply;
            Assert.True(got.TryTake(out reply, 30000));
            Assert.Equal(Tuple.Create("Query", "{\"layers\":\"2\"}", 0, "kcb"), reply);

            // FreePort returns a port whose listener was just stopped, so the request finds
            // nothing to connect to.
            client.usrList[(int)HttpServiceUrlEnum.apipcbDing] = string.Format("http://127.0.0.1:{0}/pcb/", ServiceFixture.FreePort());
            client.SendGetHttp(HttpServiceUrlEnum.apipcbDing, "Query", null, "kdown");
            Tuple<object, int, string> failed = service.Reply("Query");
            // A failed request still reaches the handler of its action, with result code 1 and its
            // key id.
            Assert.Equal(1, failed.Item2);
            Assert.Equal("kdown", failed.Item3);
        }

        [Fact]
        public void RejectedRequestIsRetriedThenANewSessionRaisesNeedRelogin()
        {
            client.SetSession("expired");
            client.SendHttp(HttpServiceUrlEnum.apibase, "Echo", new { Text = "lost" }, "klost", 0);

            // The rejected session ends in a new session id, carried in the NeedRelogin result,
            // and then a fresh SetKey exchange.
            Tuple<object, int, string> relogin = service.Reply("NeedRelogin");
            Assert.Equal(0, relogin.Item2);
            Assert.NotEqual("expired", client.SessionId);
            Assert.Contains(client.SessionId, (string)relogin.Item1);
            Assert.Equal(0, service.Reply("SetKey").Item2);
        }
    }
}
