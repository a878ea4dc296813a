// Stand-in for FullSerializer (FullSerializer): one JSON value (null, bool, number, string, list or object).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public sealed class fsData
    {
        // null, bool, double, long, string, List<fsData> or Dictionary<string, fsData>.
        private object _value;

        public fsData() { }
        public fsData(bool value) { _value = value; }
        public fsData(double value) { _value = value; }
        public fsData(long value) { _value = value; }
        public fsData(string value) { _value = value; }
        public fsData(List<fsData> list) { _value = list; }
        public fsData(Dictionary<string, fsData> dict) { _value = dict; }

        /// <summary>
        /// Null, True and False build a new fsData on every read in this stub. In FullSerializer
        /// they are static readonly fields, so each one is a single shared instance.
        /// </summary>
        public static fsData Null { get { return new fsData(); } }
        public static fsData True { get { return new fsData(true); } }
        public static fsData False { get { return new fsData(false); } }

        /// <summary>
        /// Keys here are always compared ordinally, so they are case-sensitive. FullSerializer
        /// builds this dictionary with a culture-sensitive comparer, which ignores case when
        /// fsGlobalConfig.IsCaseSensitive is off.
        /// </summary>
        public static fsData CreateDictionary() { return new fsData(new Dictionary<string, fsData>(StringComparer.Ordinal)); }

        public fsDataType Type
        {
            get
            {
                if (_value == null) return fsDataType.Null;
                if (_value is bool) return fsDataType.Boolean;
                if (_value is double) return fsDataType.Double;
                if (_value is long) return fsDataType.Int64;
                if (_value is string) return fsDataType.String;
                if (_value is List<fsData>) return fsDataType.Array;
                return fsDataType.Object;
            }
        }

        public bool IsNull { get { return _value == null; } }
        public bool IsBool { get { return _value is bool; } }
        public bool IsDouble { get { return _value is double; } }
        public bool IsInt64 { get { return _value is long; } }
        public bool IsString { get { return _value is string; } }
        public bool IsList { get { return _value is List<fsData>; } }
        public bool IsDictionary { get { return _value is Dictionary<string, fsData>; } }

        public bool AsBool { get { return As<bool>(); } }
        public double AsDouble { get { return As<double>(); } }
        public long AsInt64 { get { return As<long>(); } }
        public string AsString { get { return As<string>(); } }
        public List<fsData> AsList { get { return As<List<fsData>>(); } }
        public Dictionary<string, fsData> AsDictionary { get { return As<Dictionary<string, fsData>>(); } }

        private T As<T>()
        {
            if (_value is T) return (T)_value;
            throw new InvalidCastException("fsData holds " + Type + ", not " + typeof(T).Name);
        }

        public override string ToString() { return fsJsonPrinter.CompressedJson(this); }
    }
}
