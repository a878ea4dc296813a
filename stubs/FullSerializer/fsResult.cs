// Stand-in for FullSerializer (FullSerializer): the outcome of a (de)serialization, failed or not, with its messages.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public struct fsResult
    {
        /// <summary>
        /// Because the stored flag marks failure, default(fsResult) counts as a success here.
        /// FullSerializer stores a success flag instead, so its default value is a failure.
        /// </summary>
        private bool _failed;
        private List<string> _messages;

        public static fsResult Success { get { return new fsResult(); } }
        public static fsResult Fail(string error) { return new fsResult { _failed = true, _messages = new List<string> { error } }; }

        // Failure is sticky; messages of both sides are kept in order.
        public fsResult Merge(fsResult other)
        {
            _failed |= other._failed;
            if (other._messages != null && other._messages.Count > 0)
            {
                var all = new List<string>();
                if (_messages != null) all.AddRange(_messages);
                all.AddRange(other._messages);
                _messages = all;
            }
            return this;
        }

        public static fsResult operator +(fsResult a, fsResult b) { return a.Merge(b); }

        public bool Succeeded { get { return !_failed; } }
        public bool Failed { get { return _failed; } }
        public bool HasWarnings { get { return _messages != null && _messages.Count > 0; } }
        public string FormattedMessages { get { return _messages == null ? "" : string.Join(",\n", _messages); } }
        public Exception AsException { get { return new Exception((_failed ? "fsResult failed: " : "fsResult has warnings: ") + FormattedMessages); } }

        public void AssertSuccessWithoutWarnings() { if (_failed || HasWarnings) throw AsException; }
    }
}
