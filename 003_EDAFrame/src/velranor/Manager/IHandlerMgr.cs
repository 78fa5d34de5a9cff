/*
 * Keeps one shared registry that routes messages by string key to a single callback per key.
 * Handlers are collected with AddHandler and then initialised together by Init. A handler added
 * after Init is not initialised until Init runs again, and that rerun calls InitHandler on every
 * handler in the list again. SendHandler and SendHttpHandler look up a key and invoke its
 * callback. Socket messages and HTTP results use separate key tables, so the same key string can
 * be bound in both.
 */
using velranor.Interface;
using velranor.Servers;
using System;
using System.Collections.Generic;

namespace velranor.Manager
{
    public class IHandlerMgr : Singleton<IHandlerMgr>
    {
        private List<IHandler> _HandlerList = new List<IHandler>();
        private Dictionary<string, Action<object, Client>> _HandlerDic =
            new Dictionary<string, Action<object, Client>>();

        private Dictionary<string, Action<object, int, string>> _HttpHandlerDic =
            new Dictionary<string, Action<object, int, string>>();


        public void Init()
        {
            foreach (var f in _HandlerList)
            {
                f.InitHandler();
            }
        }

        public void AddHandler(IHandler handler)
        {
            _HandlerList.Add(handler);
        }


        /// <summary>
        /// Dictionary.Add throws ArgumentException for a key that is already bound, so a key cannot
        /// be rebound or shared.
        /// </summary>
        public void RegisterHandler(string key, Action<object, Client> handler)
        {
            _HandlerDic.Add(key, handler);
        }

        /// <summary>
        /// Same one-callback-per-key rule as RegisterHandler, but in the HTTP table.
        /// </summary>
        public void RegisterHttpHandler(string key, Action<object, int, string> handler)
        {
            _HttpHandlerDic.Add(key, handler);
        }

        /// <summary>
        /// 发送http消息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="o"></param>
        /// <param name="resultCode"></param>
        public void SendHttpHandler(string key, object o, int resultCode, string keyId = "")
        {
            // An unbound key is dropped silently. The callback receives keyId, which is empty when
            // the caller passes none.
            if (!_HttpHandlerDic.TryGetValue(key, out Action<object, int, string> handler))
            {
                return;
            }
            handler(o, resultCode, keyId);
        }
        /// <summary>
        /// 发送远程消息
        /// </summary>
        /// <param name="key"></param>
        /// <param name="o"></param>
        /// <param name="client"></param>
        public void SendHandler(string key, object o, Client client)
        {
            if (!_HandlerDic.TryGetValue(key, out Action<object, Client> handler))
            {
                return;
            }
            handler(o, client);
        }
    }
}
