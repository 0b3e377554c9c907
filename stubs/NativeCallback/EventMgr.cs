// Stand-in for the maker's NativeCallback library: the bridge by which native code
// (here the stand-ins of the engine and the updater) raises named events that the
// program observes on its own dispatcher.
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace NativeCallback
{
    public class EventMgr
    {
        private static readonly EventMgr s_instance = new EventMgr();
        private readonly Dictionary<string, List<KeyValuePair<Delegate, Dispatcher>>> m_observers =
            new Dictionary<string, List<KeyValuePair<Delegate, Dispatcher>>>();

        public static EventMgr GetInstance()
        {
            return s_instance;
        }

        public void Observe<T>(string sName, Action<T> handler, Dispatcher dispatcher)
        {
            AddObserver(sName, handler, dispatcher);
        }

        public void Observe<T1, T2>(string sName, Action<T1, T2> handler, Dispatcher dispatcher)
        {
            AddObserver(sName, handler, dispatcher);
        }

        // Called by the native side: every observer of the event is called on its dispatcher.
        public void Raise(string sName, params object[] args)
        {
            List<KeyValuePair<Delegate, Dispatcher>> observers;
            lock (m_observers)
            {
                if (!m_observers.TryGetValue(sName, out observers))
                {
                    return;
                }
                observers = new List<KeyValuePair<Delegate, Dispatcher>>(observers);
            }
            foreach (KeyValuePair<Delegate, Dispatcher> observer in observers)
            {
                observer.Value.BeginInvoke(observer.Key, args);
            }
        }

        private void AddObserver(string sName, Delegate handler, Dispatcher dispatcher)
        {
            lock (m_observers)
            {
                List<KeyValuePair<Delegate, Dispatcher>> observers;
                if (!m_observers.TryGetValue(sName, out observers))
                {
                    observers = new List<KeyValuePair<Delegate, Dispatcher>>();
                    m_observers[sName] = observers;
                }
                observers.Add(new KeyValuePair<Delegate, Dispatcher>(handler, dispatcher));
            }
        }
    }
}
