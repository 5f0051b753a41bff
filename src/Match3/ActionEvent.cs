using System;
using System.Collections.Generic;

namespace Match3 {
    /// <summary>
    /// An event whose listeners run in ascending order; listeners of equal order run in the
    /// order they were added.
    /// </summary>
    public class ActionEvent {
        private List<KeyValuePair<int, Action>> _listeners = new List<KeyValuePair<int, Action>>();

        public void AddListener(Action handler, int order) {
            int pos = _listeners.FindIndex(l => l.Key > order);
            _listeners.Insert(pos < 0 ? _listeners.Count : pos, new KeyValuePair<int, Action>(order, handler));
        }

        public void RemoveListener(Action handler) {
            _listeners.RemoveAll(l => l.Value == handler);
        }

        public void Invoke() {
            foreach(var listener in _listeners.ToArray())
                listener.Value();
        }
    }
}
