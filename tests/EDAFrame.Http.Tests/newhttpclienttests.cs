/*
 * Checks the singleton NewHttpClient, whose service address comes from EDA_NEW_API_ADDRESS; each
 * test sets that variable, and Dispose clears it. Against the reachable fixture, the session
 * callback gets code 0, and the POST and GET bodies reach the handlers named by key as JSON.
 * Against a closed port, both the callback and the handler get code 1.
 */
using System;
using System.Collections.Concurrent;
using EDA_Frame.NewHttpClient;
using Xunit;

namespace EDAFrame.Http.Tests
{
    [Collection("service")]
    public class NewHttpClientTests : IDisposable
    {
        readonly ServiceFixture service;
        readonly NewHttpClient client = NewHttpClient.getInstance();
        /// <summary>
        /// Codes from the session callback; TryTake with a 30 second timeout waits for them to
        /// arrive.
        /// </summary>
        readonly BlockingCollection<int> initCodes = new BlockingCollection<int>();

        public NewHttpClientTests(ServiceFixture service)
        {
            this.service = service;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EDA_NEW_API_ADDRESS", null);
        }

        [Fact]
        public void SessionReplyReachesItsCallbackPostAndGetRepliesTheHandlerOfTheirKey()
        {
            Environment.SetEnvironmentVariable("EDA_NEW_API_ADDRESS", service.Address);
            service.Listen("Board", "Layers");

            client.InitSession((actionId, result, code, keyId) => initCodes.Add(code));
            client.SendPostHttp("pcb/", new { Name = "main" }, "Board", null);
            client.SendGetHttp("pcb/Layers", "count=4", "Layers", null);

            int initCode;
            Assert.True(initCodes.TryTake(out initCode, 30000));
            Assert.Equal(0, initCode);
            // The reply's third item is the request path, pcb/ here, not the handler key.
            Assert.Equal(Tuple.Create<object, int, string>("{\"Name\":\"main\"}", 0, "pcb/"), service.Reply("Board"));
            // count=4 becomes {"count":"4"}, with the value kept as a string.
            Assert.Equal(Tuple.Create<object, int, string>("{\"count\":\"4\"}", 0, "pcb/Layers"), service.Reply("Layers"));
        }

        [Fact]
        public void ClosedPortGivesResultCodeOneToCallbackAndHandler()
        {
            Environment.SetEnvironmentVariable("EDA_NEW_API_ADDRESS", string.Format("http://127.0.0.1:{0}/", ServiceFixture.FreePort()));
            service.Listen("Down");

            client.InitSession((actionId, result, code, keyId) => initCodes.Add(code));
            client.SendPostHttp("pcb/", new { Name = "main" }, "Down", null);

            int initCode;
            Assert.True(initCodes.TryTake(out initCode, 30000));
            Assert.Equal(1, initCode);
            Assert.Equal(1, service.Reply("Down").Item2);
        }
    }
}
