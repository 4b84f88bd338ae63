/*
 * Commit rewinds _next to zero and calls Done; each Done advances _next and runs that step, and a
 * step moves the chain on only by calling Done itself. Fail stores the error and sets _next past
 * every step, so later Done calls do nothing. It then calls the handler given to HandleDl, such as
 * RethrowAw.
 */
using System;
using System.Collections;

namespace Awaiter
{
    //  a chain of steps run in order; an asynchronous step calls Done when it is through, or Fail
    public class Await
    {
        public object Result;
        public object Error;
        public string Message;
        private readonly ArrayList _steps = new ArrayList();
        private int _next;
        private Action<Await> _handler;

        public Await AddAw<T1, T2>(Action<Await, T1, T2> fn, T1 arg1, T2 arg2) {
            _steps.Add(delegate(Await aw) { fn(aw, arg1, arg2); });
            return this;
        }
        public Await AddDx(Action<Await> fn) {
            // The wrapped step calls Done from inside itself, so each such step in a row runs one
            // call deeper than the one before.
            _steps.Add(delegate(Await aw) { fn(aw); aw.Done(); });
            return this;
        }
        public Await HandleDl(string message, Action<Await> handler) {
            Message = message;
            _handler = handler;
            return this;
        }
        public void Commit() {
            _next = 0;
            Done();
        }
        public void Done() {
            if (_next < _steps.Count) ((Action<Await>)_steps[_next++])(this);
        }
        public void Fail(object error) {
            Error = error;
            _next = _steps.Count;
            if (_handler != null) _handler(this);
        }
        public static void RethrowAw(Await aw) {
            throw new Exception(aw.Message + ": " + aw.Error);
        }
    }
}
