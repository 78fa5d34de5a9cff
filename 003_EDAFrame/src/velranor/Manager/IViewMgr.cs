/*
 * Implements a singleton event bus for WinForms views, where each string key maps to a list of
 * callbacks. Views register their own listeners through AddView. SendView then delivers arguments
 * to every listener whose owning object is a ContainerControl with a created handle. Delivery uses
 * Control.Invoke, so each callback runs on that control's UI thread. The caller blocks until each
 * callback finishes. Every delivery is logged unless the key is one of the unlogged keys.
 */
using velranor.Interface;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace velranor.Manager
{
    public class IViewMgr : Singleton<IViewMgr>
    {
        public IViewMgr()
        {
            // For these keys the data line is not logged, though a call with no arguments is still
            // logged.
            unloggedKeys.Add("GlobalMouse_Down");
            unloggedKeys.Add("GlobalMouse_UP");
        }
        private Dictionary<string, List<Action<object[]>>> _ViewDic = new Dictionary<string, List<Action<object[]>>>();

        private List<string> unloggedKeys = new List<string>();
        //界面注册监听并打开
        public void AddView(IView view)
        {
            // Listeners are registered before OpenView, so events raised while the view opens
            // already reach it.
            view.RegisterListen();
            view.OpenView();
        }
        //界面移除事件
        public void DelView(IView view)
        {
            view.RemoveListen();
            view.CloseView();
        }

        public void RegisterListen(string key, Action<object[]> callback)
        {
            // The first listener for a key creates that key's list. Later ones append, so the same
            // callback added twice is invoked twice.
            _ViewDic.TryGetValue(key, out List<Action<object[]>> action);
            if (action == null)
            {
                action = new List<Action<object[]>>();
                _ViewDic.Add(key, action);
            }
            action.Add(callback);
        }

        public void RemoveListen(string key, Action<object[]> callback)
        {
            _ViewDic.TryGetValue(key, out List<Action<object[]>> action);
            if (action == null)
                RemoveAllListen(key);
            else
            {
                // The search runs from the end and removes only the most recently added matching
                // callback, one per call.
                for (int i = action.Count - 1; i >= 0; i--)
                {
                    if (action[i] == callback)
                    {
                        action.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        private void RemoveAllListen(string key)
        {
            if (_ViewDic.TryGetValue(key, out List<Action<object[]>> action))
            {
                _ViewDic.Remove(key);
            }
        }

        //发送事件
        public void SendView(string key, params object[] args)
        {
            if (_ViewDic == null)
            {
                return;
            }
            if (key == null)
            {
                return;
            }
            if (!_ViewDic.TryGetValue(key, out List<Action<object[]>> actionList))
            {
                return;
            }
            if (actionList == null)
            {
                return;
            }
            if (actionList.Count == 0)
            {
                return;
            }
            for (int i = 0; i < actionList.Count; i++)
            {
                Action<object[]> action = actionList[i];
                if (action == null)
                {
                    continue;
                }
                // Only callbacks whose target is a ContainerControl are delivered. Static methods
                // and non-control targets are skipped, and their control name is also used in the
                // log.
                ContainerControl containerControl = (action.Target as ContainerControl);
                if (containerControl == null)
                {
                    continue;
                }

                string dataStr = string.Empty;
                if (args == null || args.Length == 0)
                    APPDebug.Log("发送到" + containerControl.Name + "界面:" + key + ",data:无数据");
                else
                {
                    foreach (var f in args)
                    {
                        if (f == null)
                            continue;
                        // Null arguments are left out. For example, args (1, null, "a") produce
                        // ",1,a".
                        dataStr += "," + f.ToString();
                    }
                    if (dataStr == string.Empty)
                    {
                        APPDebug.Log("发送到" + containerControl.Name + "界面:" + key + ",data:无数据");
                    }
                    // When unloggedKeys is null the callback is skipped entirely, not just the logging.
                    if (unloggedKeys == null)
                    {
                        continue;
                    }

                    if (!unloggedKeys.Contains(key))
                    {
                        APPDebug.Log("发送到" + containerControl.Name + "界面:" + key + ",data:" + dataStr);
                    }

                }
                // A control whose window handle does not exist yet, or no longer exists, gets
                // nothing, because Invoke needs a handle.
                if (containerControl.IsHandleCreated)
                {
                    if (args == null || args.Length == 0)
                    {
                        // Invoke spreads its object array over the callback's single parameter.
                        // With no arguments the callback receives null, and otherwise it receives
                        // the args array itself.
                        containerControl.Invoke(action, new object[] { null });
                    }
                    else if (args.Length > 0)
                    {
                        containerControl.Invoke(action, new object[] { args });
                    }
                }
            }
        }
    }
}
