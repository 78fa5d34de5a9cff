/*
 * Checks the singleton handler and view managers. A handler registers its socket and HTTP keys
 * only when Init runs, and sends to unknown keys are dropped. A form runs as a view on its own UI
 * thread and receives SendView events there until its listener is removed. DelView closes the
 * view, which ends that thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using velranor.Interface;
using velranor.Manager;
using velranor.Servers;
using Xunit;

namespace EDAFrame.Tests
{
    // IHandlerMgr and IViewMgr are singletons: each key here is used by one test only.
    public class ManagerTests
    {
        class TestHandler : IHandler
        {
            public List<string> Log = new List<string>();

            public void InitHandler()
            {
                // Registered from InitHandler, so these keys exist only after mgr.Init has run.
                IHandlerMgr.getInstance().RegisterHandler("edaframetests_socket", (o, c) => Log.Add("socket " + o));
                IHandlerMgr.getInstance().RegisterHttpHandler("edaframetests_http", (o, code, id) => Log.Add("http " + o + " " + code + " " + id));
            }
        }

        class TestView : Form, IView
        {
            public List<object[]> Got = new List<object[]>();
            public int UiThread;

            public void RegisterListen() { IViewMgr.getInstance().RegisterListen("edaframetests_view", OnView); }
            public void RemoveListen() { IViewMgr.getInstance().RemoveListen("edaframetests_view", OnView); }
            public void OpenView() { Show(); }
            /// <summary>
            /// ExitThread ends the message loop started by Application.Run, which lets the UI
            /// thread finish and ui.Join succeed.
            /// </summary>
            public void CloseView() { Close(); Application.ExitThread(); }
            public void SetLang() { }

            void OnView(object[] args)
            {
                Got.Add(args);
                UiThread = Thread.CurrentThread.ManagedThreadId;
            }
        }

        [Fact]
        public void HandlersRegisterOnInitAndGetTheirKeys()
        {
            var mgr = IHandlerMgr.getInstance();
            var handler = new TestHandler();
            mgr.AddHandler(handler);
            // Sent before Init registered the key, so it is never logged.
            mgr.SendHandler("edaframetests_socket", "early", new Client());
            mgr.Init();
            mgr.SendHandler("edaframetests_socket", "a", new Client());
            mgr.SendHttpHandler("edaframetests_http", "b", 200, "k1");
            mgr.SendHandler("edaframetests_unknown", "c", new Client());
            mgr.SendHttpHandler("edaframetests_unknown", "d", 500);
            // Only the two sends made after Init to registered keys are logged; the unknown keys
            // neither log nor throw.
            Assert.Equal(new[] { "socket a", "http b 200 k1" }, handler.Log);
        }

        [Fact]
        public void ViewsGetEventsOnTheirUiThreadUntilRemoved()
        {
            var mgr = IViewMgr.getInstance();
            TestView view = null;
            var ready = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                view = new TestView();
                mgr.AddView(view);
                ready.Set();
                Application.Run();
            });
            ui.Start();
            Assert.True(ready.WaitOne(20000));
            // ready is set after AddView, and the form is already visible by then.
            Assert.True(view.Visible);
            bool lambdaCalled = false;
            mgr.RegisterListen("edaframetests_view", args => lambdaCalled = true);

            mgr.SendView("edaframetests_view", 1, "a");
            mgr.SendView("edaframetests_view");
            // Got is read straight after SendView with no wait, so SendView returns only after the
            // view's handler has run on the UI thread.
            Assert.Equal(new object[] { 1, "a" }, view.Got[0]);
            // SendView with no extra arguments passes null, not an empty array.
            Assert.Null(view.Got[1]);
            Assert.Equal(ui.ManagedThreadId, view.UiThread);
            // The lambda registered here under the same key is never called.
            Assert.False(lambdaCalled);

            view.RemoveListen();
            mgr.SendView("edaframetests_view", 2);
            // Still 2: the send after RemoveListen reaches no one.
            Assert.Equal(2, view.Got.Count);
            // DelView runs on the UI thread through Invoke, and the thread ends once the view
            // closes.
            view.Invoke(new Action(() => mgr.DelView(view)));
            Assert.True(ui.Join(20000));
        }
    }
}
