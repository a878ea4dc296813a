// Stand-in for FullSerializer (FullSerializer): turns objects into fsData and back by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace FullSerializer
{
    // What is written, per object: public fields, public auto-properties (public get and set) and members marked
    // [fsProperty] (private too), keyed by the fsProperty name or the member name, base class members first.
    // [fsIgnore], [NonSerialized], static, readonly and const members, delegates and UnityEngine.Object members
    // are left out. A value whose runtime type is not the declared one carries "$type" (inline for objects, else
    // {"$type":..,"$content":..}); an object met twice in one call is written once with "$id" and then as {"$ref":id}.
    public class fsSerializer
    {
        private enum Kind { Scalar, Enum, Array, Collection, Dictionary, Pair, Object }

        private sealed class Member
        {
            public string Key;
            public FieldInfo Field;
            public PropertyInfo Property;
            public Type Type;
            public bool Write = true;   // false when a later member has the same key (the later one is written)
            public bool Reuse;          // the current value may be read and filled in place
            public object Get(object o) { return Field != null ? Field.GetValue(o) : Property.GetValue(o); }
            public void Set(object o, object v) { if (Field != null) Field.SetValue(o, v); else Property.SetValue(o, v); }
        }

        private sealed class Written { public Dictionary<string, fsData> Dict; public string Id; }

        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly object Lock = new object();
        private static readonly Dictionary<Type, List<Member>> MemberCache = new Dictionary<Type, List<Member>>();
        private static readonly Dictionary<Type, Kind> KindCache = new Dictionary<Type, Kind>();
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private static List<Type> _converterTypes;
        private static HashSet<Type> _convertedTypes;

        private readonly Dictionary<Type, fsDirectConverter> _direct = new Dictionary<Type, fsDirectConverter>();
        private readonly List<string> _path = new List<string>();
        private int _writeDepth, _readDepth;
        private Dictionary<object, Written> _written;
        private int _nextId;
        private Dictionary<string, object> _read;

        public fsSerializer()
        {
            LoadConverterTypes();
            foreach (Type t in _converterTypes)
            {
                var c = (fsDirectConverter)Activator.CreateInstance(t);
                c.Serializer = this;
                _direct[c.ModelType] = c;
            }
        }

        // Every concrete fsDirectConverter in this library (Internal/DirectConverters).
        private static void LoadConverterTypes()
        {
            lock (Lock)
            {
                if (_converterTypes != null) return;
                var types = new List<Type>();
                var models = new HashSet<Type>();
                foreach (Type t in typeof(fsDirectConverter).Assembly.GetTypes())
                {
                    if (t.IsAbstract || !typeof(fsDirectConverter).IsAssignableFrom(t) || t.GetConstructor(Type.EmptyTypes) == null) continue;
                    types.Add(t);
                    models.Add(((fsDirectConverter)Activator.CreateInstance(t)).ModelType);
                }
                _convertedTypes = models;
                _converterTypes = types;
            }
        }

        public fsResult TrySerialize<T>(T instance, out fsData data) { return TrySerialize(typeof(T), instance, out data); }

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            if (_writeDepth == 0) { _written = new Dictionary<object, Written>(ReferenceEqualityComparer.Instance); _nextId = 0; _path.Clear(); }
            _writeDepth++;
            try { return Write(storageType ?? typeof(object), instance, out data); }
            finally { if (--_writeDepth == 0) _written = null; }
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object o = instance;
            fsResult result = TryDeserialize(data, typeof(T), ref o);
            instance = o is T ? (T)o : default(T);
            return result;
        }

        // A non-null result of the right type is filled in place; otherwise a new instance is made.
        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            if (data == null) return fsResult.Fail("No data to deserialize (null fsData) for " + storageType);
            if (_readDepth == 0) { _read = new Dictionary<string, object>(); _path.Clear(); }
            _readDepth++;
            try { return Read(data, storageType ?? typeof(object), ref result); }
            finally { if (--_readDepth == 0) _read = null; }
        }

        private fsResult Fail(string message)
        {
            return fsResult.Fail(_path.Count == 0 ? message : string.Join("/", _path) + ": " + message);
        }

        // ---------------------------------------------------------------- writing

        private fsResult Write(Type storage, object value, out fsData data)
        {
            data = fsData.Null;
            storage = Nullable.GetUnderlyingType(storage) ?? storage;
            if (value == null) return fsResult.Success;
            Type type = value is Type ? typeof(Type) : value.GetType();
            fsDirectConverter direct;
            _direct.TryGetValue(type, out direct);
            if (direct == null && IsSkipped(type)) return fsResult.Success;
            if (_path.Count > 400) return Fail("nesting too deep (a cycle through values?) at " + type);

            bool tagged = type != storage;
            if (direct != null)
            {
                fsResult r = direct.TrySerialize(value, out data, type);
                return tagged ? Wrap(type, ref data, r) : r;
            }
            Kind kind = KindOf(type);
            if (kind == Kind.Object) return WriteObject(storage, type, value, tagged, out data);

            fsResult result = fsResult.Success;
            switch (kind)
            {
                case Kind.Scalar: data = WriteScalar(value); break;
                case Kind.Enum: data = new fsData(value.ToString()); break;
                case Kind.Pair:
                {
                    Type[] args = type.GetGenericArguments();
                    var dict = fsData.CreateDictionary();
                    fsData k, v;
                    result += Write(args[0], type.GetProperty("Key").GetValue(value), out k);
                    result += Write(args[1], type.GetProperty("Value").GetValue(value), out v);
                    dict.AsDictionary["Key"] = k;
                    dict.AsDictionary["Value"] = v;
                    data = dict;
                    break;
                }
                case Kind.Dictionary: result = WriteDictionary(type, (IDictionary)value, out data); break;
                default:
                {
                    var array = value as Array;
                    if (array != null && array.Rank > 1) { data = WriteGrid(array, type.GetElementType(), new int[array.Rank], 0, ref result); break; }
                    Type elem = ElementType(type);
                    var list = new List<fsData>();
                    int i = 0;
                    foreach (object item in (IEnumerable)value)
                    {
                        fsData d;
                        _path.Add("[" + i++ + "]");
                        result += Write(elem, item, out d);
                        _path.RemoveAt(_path.Count - 1);
                        list.Add(d);
                    }
                    data = new fsData(list);
                    break;
                }
            }
            return tagged ? Wrap(type, ref data, result) : result;
        }

        // A multi-dimensional array as nested lists, first index outermost.
        private fsData WriteGrid(Array array, Type elem, int[] index, int dim, ref fsResult result)
        {
            var list = new List<fsData>();
            for (int i = 0; i < array.GetLength(dim); i++)
            {
                index[dim] = i;
                if (dim < array.Rank - 1) { list.Add(WriteGrid(array, elem, index, dim + 1, ref result)); continue; }
                fsData d;
                result += Write(elem, array.GetValue(index), out d);
                list.Add(d);
            }
            return new fsData(list);
        }

        private static fsResult Wrap(Type type, ref fsData data, fsResult result)
        {
            var dict = fsData.CreateDictionary();
            dict.AsDictionary["$type"] = new fsData(TypeName(type));
            dict.AsDictionary["$content"] = data;
            data = dict;
            return result;
        }

        private fsResult WriteObject(Type storage, Type type, object value, bool tagged, out fsData data)
        {
            Written seen;
            if (!type.IsValueType && _written.TryGetValue(value, out seen))
            {
                if (seen.Id == null)
                {
                    seen.Id = (++_nextId).ToString(Inv);
                    seen.Dict["$id"] = new fsData(seen.Id);
                }
                data = fsData.CreateDictionary();
                data.AsDictionary["$ref"] = new fsData(seen.Id);
                return fsResult.Success;
            }
            data = fsData.CreateDictionary();
            Dictionary<string, fsData> dict = data.AsDictionary;
            if (tagged) dict["$type"] = new fsData(TypeName(type));
            if (!type.IsValueType) _written[value] = new Written { Dict = dict };
            // Only fsISerializationCallbacks is called in this stub. FullSerializer also calls
            // Unity's ISerializationCallbackReceiver methods on objects that implement it.
            var callbacks = value as fsISerializationCallbacks;
            if (callbacks != null) callbacks.OnBeforeSerialize(storage);
            var version = type.GetCustomAttribute<fsObjectAttribute>(true);
            if (version != null && version.VersionString != null) dict["$version"] = new fsData(version.VersionString);

            fsResult result = fsResult.Success;
            foreach (Member m in MembersOf(type))
            {
                if (!m.Write) continue;
                fsData d;
                _path.Add(m.Key);
                result += Write(m.Type, m.Get(value), out d);
                _path.RemoveAt(_path.Count - 1);
                dict[m.Key] = d;
            }
            if (callbacks != null) callbacks.OnAfterSerialize(storage, ref data);
            return result;
        }

        // String and enum keys make a JSON object; other keys a list of {"Key":..,"Value":..}.
        private fsResult WriteDictionary(Type type, IDictionary value, out fsData data)
        {
            Type[] kv = DictionaryTypes(type);
            bool byName = kv[0] == typeof(string) || kv[0].IsEnum;
            fsResult result = fsResult.Success;
            var list = new List<fsData>();
            var obj = new Dictionary<string, fsData>(StringComparer.Ordinal);
            foreach (DictionaryEntry e in value)
            {
                fsData v;
                _path.Add("[" + e.Key + "]");
                result += Write(kv[1], e.Value, out v);
                if (byName) obj[e.Key.ToString()] = v;
                else
                {
                    fsData k;
                    result += Write(kv[0], e.Key, out k);
                    var pair = fsData.CreateDictionary();
                    pair.AsDictionary["Key"] = k;
                    pair.AsDictionary["Value"] = v;
                    list.Add(pair);
                }
                _path.RemoveAt(_path.Count - 1);
            }
            data = byName ? new fsData(obj) : new fsData(list);
            return result;
        }

        private static fsData WriteScalar(object v)
        {
            switch (v)
            {
                case string s: return new fsData(s);
                case bool b: return new fsData(b);
                case char c: return new fsData(c.ToString());
                // the shortest decimal text of the float, so 0.1f is written 0.1
                case float f: return new fsData(float.IsFinite(f) ? double.Parse(f.ToString("R", Inv), Inv) : f);
                case double d: return new fsData(d);
                case decimal m: return new fsData(m.ToString(Inv));
                case ulong u: return u <= long.MaxValue ? new fsData((long)u) : new fsData(u.ToString(Inv));
                case DateTime dt: return new fsData(dt.ToString("o", Inv));
                case DateTimeOffset dto: return new fsData(dto.ToString("o", Inv));
                case TimeSpan ts: return new fsData(ts.ToString("c", Inv));
                case Guid g: return new fsData(g.ToString());
                case Type t: return new fsData(TypeName(t));
                default: return new fsData(Convert.ToInt64(v, Inv));
            }
        }

        // ---------------------------------------------------------------- reading

        private fsResult Read(fsData data, Type storage, ref object result)
        {
            Type underlying = Nullable.GetUnderlyingType(storage);
            if (data.IsNull)
            {
                if (storage.IsValueType && underlying == null && !IsSkipped(storage)) return Fail("null where a " + storage.Name + " is expected");
                result = null;
                return fsResult.Success;
            }
            storage = underlying ?? storage;
            Type type = storage;
            if (data.IsDictionary)
            {
                var dict = data.AsDictionary;
                fsData special;
                if (dict.TryGetValue("$ref", out special))
                {
                    object target;
                    if (!_read.TryGetValue(IdOf(special), out target)) return Fail("unknown $ref " + fsJsonPrinter.CompressedJson(special));
                    if (!storage.IsInstanceOfType(target)) return Fail("$ref " + IdOf(special) + " is a " + target.GetType() + ", not a " + storage);
                    result = target;
                    return fsResult.Success;
                }
                if (dict.TryGetValue("$type", out special))
                {
                    if (!special.IsString) return Fail("$type must be a string");
                    type = ResolveType(special.AsString);
                    if (type == null) return Fail("unknown $type \"" + special.AsString + "\"");
                    if (!storage.IsAssignableFrom(type)) return Fail("$type " + type + " does not fit the declared " + storage);
                    if (dict.TryGetValue("$content", out special))
                    {
                        if (result != null && result.GetType() != type) result = null;
                        if (special.IsNull) { result = null; return fsResult.Success; }
                        return ReadAs(special, type, ref result);
                    }
                }
            }
            if (result != null && result.GetType() != type) result = null;
            return ReadAs(data, type, ref result);
        }

        private fsResult ReadAs(fsData data, Type type, ref object result)
        {
            fsDirectConverter direct;
            if (_direct.TryGetValue(type, out direct))
            {
                if (result == null) result = direct.CreateInstance(data, type);
                return direct.TryDeserialize(data, ref result, type);
            }
            if (IsSkipped(type)) { result = null; return fsResult.Success; }
            if (type == typeof(object)) return ReadLoose(data, ref result);
            switch (KindOf(type))
            {
                case Kind.Scalar: return ReadScalar(data, type, ref result);
                case Kind.Enum: return ReadEnum(data, type, ref result);
                case Kind.Pair:
                {
                    if (!data.IsDictionary) return Mismatch(type, data);
                    Type[] args = type.GetGenericArguments();
                    fsData k, v;
                    object key = null, val = null;
                    fsResult r = fsResult.Success;
                    if (data.AsDictionary.TryGetValue("Key", out k)) r += Read(k, args[0], ref key);
                    if (data.AsDictionary.TryGetValue("Value", out v)) r += Read(v, args[1], ref val);
                    if (key == null && args[0].IsValueType) key = Activator.CreateInstance(args[0]);
                    if (val == null && args[1].IsValueType) val = Activator.CreateInstance(args[1]);
                    result = Activator.CreateInstance(type, key, val);
                    return r;
                }
                case Kind.Dictionary: return ReadDictionary(data, type, ref result);
                case Kind.Array:
                case Kind.Collection: return ReadCollection(data, type, ref result);
                default: return ReadObject(data, type, ref result);
            }
        }

        private fsResult ReadObject(fsData data, Type type, ref object result)
        {
            if (!data.IsDictionary) return Mismatch(type, data);
            if (type.IsAbstract || type.IsInterface) return Fail(type + " is abstract; the data needs \"$type\"");
            object obj = result != null && result.GetType() == type ? result : CreateObject(type);
            fsData id;
            if (data.AsDictionary.TryGetValue("$id", out id)) _read[IdOf(id)] = obj;
            var callbacks = obj as fsISerializationCallbacks;
            if (callbacks != null)
            {
                callbacks.OnBeforeDeserialize(type, ref data);
                if (!data.IsDictionary) return Mismatch(type, data);
            }
            var dict = data.AsDictionary;
            fsResult r = fsResult.Success;
            foreach (Member m in MembersOf(type))
            {
                fsData d;
                if (!dict.TryGetValue(m.Key, out d)) continue;
                object value = m.Reuse ? m.Get(obj) : null;
                _path.Add(m.Key);
                r += Read(d, m.Type, ref value);
                _path.RemoveAt(_path.Count - 1);
                if (value != null || !m.Type.IsValueType || Nullable.GetUnderlyingType(m.Type) != null) m.Set(obj, value);
            }
            if (callbacks != null) callbacks.OnAfterDeserialize(type);
            result = obj;
            return r;
        }

        private fsResult ReadCollection(fsData data, Type type, ref object result)
        {
            if (!data.IsList) return Mismatch(type, data);
            if (type.IsArray && type.GetArrayRank() > 1) return ReadGrid(data, type, ref result);
            List<fsData> items = data.AsList;
            Type elem = ElementType(type);
            fsResult r = fsResult.Success;
            var values = new object[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                _path.Add("[" + i + "]");
                r += Read(items[i], elem, ref values[i]);
                _path.RemoveAt(_path.Count - 1);
                if (values[i] == null && elem.IsValueType && Nullable.GetUnderlyingType(elem) == null) values[i] = Activator.CreateInstance(elem);
            }
            if (type.IsArray)
            {
                Array array = Array.CreateInstance(elem, values.Length);
                for (int i = 0; i < values.Length; i++) array.SetValue(values[i], i);
                result = array;
                return r;
            }
            Type make = type;
            if (type.IsInterface || type.IsAbstract)
            {
                make = typeof(List<>).MakeGenericType(elem);
                if (!type.IsAssignableFrom(make)) make = typeof(HashSet<>).MakeGenericType(elem);
                if (!type.IsAssignableFrom(make)) return Fail("cannot make a " + type + "; the data needs \"$type\"");
            }
            object collection = Activator.CreateInstance(make);
            MethodInfo add = make.GetMethod("Add", new[] { elem }) ?? make.GetMethod("Enqueue", new[] { elem });
            bool push = false;
            if (add == null && (add = make.GetMethod("Push", new[] { elem })) != null) push = true;  // Stack: written top first
            if (add == null) add = typeof(ICollection<>).MakeGenericType(elem).GetMethod("Add");
            for (int i = 0; i < values.Length; i++) add.Invoke(collection, new[] { values[push ? values.Length - 1 - i : i] });
            result = collection;
            return r;
        }

        private fsResult ReadGrid(fsData data, Type type, ref object result)
        {
            var lengths = new int[type.GetArrayRank()];
            fsData row = data;
            for (int k = 0; k < lengths.Length && row.IsList && row.AsList.Count > 0; k++)
            {
                lengths[k] = row.AsList.Count;
                row = row.AsList[0];
            }
            Array array = Array.CreateInstance(type.GetElementType(), lengths);
            fsResult r = ReadGridRows(data, array, new int[lengths.Length], 0);
            result = array;
            return r;
        }

        private fsResult ReadGridRows(fsData data, Array array, int[] index, int dim)
        {
            if (!data.IsList || data.AsList.Count != array.GetLength(dim)) return Fail("a " + array.GetType().Name + " needs nested lists of equal lengths");
            fsResult r = fsResult.Success;
            Type elem = array.GetType().GetElementType();
            for (int i = 0; i < array.GetLength(dim); i++)
            {
                index[dim] = i;
                if (dim < array.Rank - 1) { r += ReadGridRows(data.AsList[i], array, index, dim + 1); continue; }
                object value = null;
                r += Read(data.AsList[i], elem, ref value);
                if (value != null) array.SetValue(value, index);
            }
            return r;
        }

        private fsResult ReadDictionary(fsData data, Type type, ref object result)
        {
            Type[] kv = DictionaryTypes(type);
            Type make = type.IsInterface || type.IsAbstract ? typeof(Dictionary<,>).MakeGenericType(kv) : type;
            if (!type.IsAssignableFrom(make)) return Fail("cannot make a " + type);
            var dict = (IDictionary)Activator.CreateInstance(make);
            fsResult r = fsResult.Success;
            if (data.IsDictionary)
            {
                foreach (var pair in data.AsDictionary)
                {
                    object key = null, value = null;
                    _path.Add("[" + pair.Key + "]");
                    fsResult kr = ReadKey(pair.Key, kv[0], ref key);
                    r += kr;
                    r += Read(pair.Value, kv[1], ref value);
                    _path.RemoveAt(_path.Count - 1);
                    if (kr.Succeeded) dict[key] = value;
                }
            }
            else if (data.IsList)
            {
                int i = 0;
                foreach (fsData item in data.AsList)
                {
                    _path.Add("[" + i++ + "]");
                    fsData k, v;
                    object key = null, value = null;
                    if (!item.IsDictionary || !item.AsDictionary.TryGetValue("Key", out k)) r += Fail("a dictionary entry needs {\"Key\":..,\"Value\":..}");
                    else
                    {
                        fsResult kr = Read(k, kv[0], ref key);
                        r += kr;
                        if (item.AsDictionary.TryGetValue("Value", out v)) r += Read(v, kv[1], ref value);
                        if (kr.Succeeded && key != null) dict[key] = value;
                    }
                    _path.RemoveAt(_path.Count - 1);
                }
            }
            else return Mismatch(type, data);
            result = dict;
            return r;
        }

        private fsResult ReadKey(string text, Type keyType, ref object key)
        {
            if (keyType == typeof(string) || keyType == typeof(object)) { key = text; return fsResult.Success; }
            if (keyType.IsEnum) return ReadEnum(new fsData(text), keyType, ref key);
            try { key = Convert.ChangeType(text, keyType, Inv); return fsResult.Success; }
            catch (Exception) { return Fail("the key \"" + text + "\" is not a " + keyType.Name); }
        }

        // An object slot without "$type": plain JSON values only.
        private fsResult ReadLoose(fsData data, ref object result)
        {
            switch (data.Type)
            {
                case fsDataType.Boolean: result = data.AsBool; return fsResult.Success;
                case fsDataType.String: result = data.AsString; return fsResult.Success;
                case fsDataType.Double: result = data.AsDouble; return fsResult.Success;
                case fsDataType.Int64:
                    long l = data.AsInt64;
                    result = l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    return fsResult.Success;
                case fsDataType.Object:
                    if (data.AsDictionary.Count == 0) { result = new object(); return fsResult.Success; }
                    goto default;
                default: return Fail("an object slot needs {\"$type\":..,\"$content\":..}, not a bare " + data.Type);
            }
        }

        private fsResult ReadEnum(fsData data, Type type, ref object result)
        {
            if (data.IsInt64) { result = Enum.ToObject(type, data.AsInt64); return fsResult.Success; }
            if (!data.IsString) return Mismatch(type, data);
            object value;
            if (!Enum.TryParse(type, data.AsString, false, out value)) return Fail("\"" + data.AsString + "\" is not a name of " + type.Name);
            result = value;
            return fsResult.Success;
        }

        private fsResult ReadScalar(fsData data, Type type, ref object result)
        {
            try
            {
                if (type == typeof(string)) { if (!data.IsString) return Mismatch(type, data); result = data.AsString; }
                else if (type == typeof(bool)) { if (!data.IsBool) return Mismatch(type, data); result = data.AsBool; }
                else if (type == typeof(char)) { if (!data.IsString || data.AsString.Length != 1) return Mismatch(type, data); result = data.AsString[0]; }
                else if (type == typeof(float) || type == typeof(double))
                {
                    double d;
                    if (data.IsDouble) d = data.AsDouble;
                    else if (data.IsInt64) d = data.AsInt64;
                    else if (data.IsString && (data.AsString == "NaN" || data.AsString.EndsWith("Infinity"))) d = double.Parse(data.AsString.Replace("Infinity", "∞"), Inv);
                    else return Mismatch(type, data);
                    result = type == typeof(float) ? (object)(float)d : d;
                }
                else if (type == typeof(decimal))
                {
                    if (data.IsString) result = decimal.Parse(data.AsString, NumberStyles.Float, Inv);
                    else if (data.IsInt64) result = (decimal)data.AsInt64;
                    else if (data.IsDouble) result = (decimal)data.AsDouble;
                    else return Mismatch(type, data);
                }
                else if (type.IsPrimitive)   // integers
                {
                    if (data.IsInt64) result = Convert.ChangeType(data.AsInt64, type, Inv);
                    else if (data.IsDouble && Math.Floor(data.AsDouble) == data.AsDouble) result = Convert.ChangeType(data.AsDouble, type, Inv);
                    else if (data.IsString && type == typeof(ulong)) result = ulong.Parse(data.AsString, Inv);
                    else return Mismatch(type, data);
                }
                else
                {
                    if (!data.IsString) return Mismatch(type, data);
                    string s = data.AsString;
                    if (type == typeof(DateTime)) result = DateTime.Parse(s, Inv, DateTimeStyles.RoundtripKind);
                    else if (type == typeof(DateTimeOffset)) result = DateTimeOffset.Parse(s, Inv, DateTimeStyles.RoundtripKind);
                    else if (type == typeof(TimeSpan)) result = TimeSpan.Parse(s, Inv);
                    else if (type == typeof(Guid)) result = Guid.Parse(s);
                    else
                    {
                        Type t = ResolveType(s);
                        if (t == null) return Fail("unknown type \"" + s + "\"");
                        result = t;
                    }
                }
                return fsResult.Success;
            }
            catch (Exception e) when (e is OverflowException || e is FormatException)
            {
                return Fail(fsJsonPrinter.CompressedJson(data) + " does not fit a " + type.Name + " (" + e.Message + ")");
            }
        }

        private fsResult Mismatch(Type type, fsData data)
        {
            string text = fsJsonPrinter.CompressedJson(data);
            if (text.Length > 60) text = text.Substring(0, 60) + "...";
            return Fail("expected " + type.Name + " but the data is " + data.Type + " " + text);
        }

        private static string IdOf(fsData id) { return id.IsInt64 ? id.AsInt64.ToString(Inv) : id.IsString ? id.AsString : fsJsonPrinter.CompressedJson(id); }

        // ---------------------------------------------------------------- types

        // The parameterless constructor (private ones too), else an instance with no constructor run.
        internal static object CreateObject(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return RuntimeHelpers.GetUninitializedObject(type);
            try { return ctor.Invoke(null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        private static bool IsSkipped(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr)) return true;
            if (!typeof(UnityEngine.Object).IsAssignableFrom(t)) return false;
            LoadConverterTypes();
            return !_convertedTypes.Contains(t);
        }

        private static Kind KindOf(Type t)
        {
            lock (Lock)
            {
                Kind k;
                if (KindCache.TryGetValue(t, out k)) return k;
                if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(DateTimeOffset)
                    || t == typeof(TimeSpan) || t == typeof(Guid) || typeof(Type).IsAssignableFrom(t)) k = Kind.Scalar;
                else if (t.IsEnum) k = Kind.Enum;
                else if (t.IsArray) k = Kind.Array;
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(KeyValuePair<,>)) k = Kind.Pair;
                else if (typeof(IDictionary).IsAssignableFrom(t) && DictionaryTypes(t) != null) k = Kind.Dictionary;
                else if (t.IsInterface && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>)) k = Kind.Dictionary;
                else if (ElementType(t) != typeof(object) && (typeof(ICollection).IsAssignableFrom(t)
                         || (t.IsInterface && typeof(IEnumerable).IsAssignableFrom(t))
                         || GenericInterface(t, typeof(ICollection<>)) != null)) k = Kind.Collection;
                else if (typeof(IList).IsAssignableFrom(t)) k = Kind.Collection;
                else k = Kind.Object;
                KindCache[t] = k;
                return k;
            }
        }

        private static Type GenericInterface(Type t, Type definition)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == definition) return t;
            foreach (Type i in t.GetInterfaces())
                if (i.IsGenericType && i.GetGenericTypeDefinition() == definition) return i;
            return null;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            Type e = GenericInterface(t, typeof(IEnumerable<>));
            return e != null ? e.GetGenericArguments()[0] : typeof(object);
        }

        private static Type[] DictionaryTypes(Type t)
        {
            Type d = GenericInterface(t, typeof(IDictionary<,>));
            return d == null ? null : d.GetGenericArguments();
        }

        private static List<Member> MembersOf(Type type)
        {
            lock (Lock)
            {
                List<Member> list;
                if (MemberCache.TryGetValue(type, out list)) return list;
                list = new List<Member>();
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
                var listedProperties = new HashSet<string>();
                foreach (Type level in chain)
                {
                    foreach (FieldInfo f in level.GetFields(Declared))
                    {
                        if (f.IsLiteral || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute))
                            || f.IsDefined(typeof(fsIgnoreAttribute)) || IsSkipped(f.FieldType)) continue;
                        var attr = f.GetCustomAttribute<fsPropertyAttribute>();
                        // A non-public field marked only with Unity's [SerializeField] is left out
                        // here. FullSerializer's default config also treats SerializeField as a
                        // reason to serialize a field.
                        if (attr == null && !f.IsPublic) continue;
                        list.Add(new Member { Key = string.IsNullOrEmpty(attr?.Name) ? f.Name : attr.Name, Field = f, Type = f.FieldType, Reuse = true });
                    }
                    foreach (PropertyInfo p in level.GetProperties(Declared))
                    {
                        MethodInfo get = p.GetGetMethod(true), set = p.GetSetMethod(true);
                        if (get == null || set == null || p.GetIndexParameters().Length > 0
                            || p.IsDefined(typeof(fsIgnoreAttribute)) || IsSkipped(p.PropertyType)) continue;
                        var attr = p.GetCustomAttribute<fsPropertyAttribute>();
                        bool auto = level.GetField("<" + p.Name + ">k__BackingField", Declared) != null;
                        if (attr == null && !(auto && get.IsPublic && set.IsPublic)) continue;
                        if (get.GetBaseDefinition() != get && listedProperties.Contains(p.Name)) continue;   // an override of a listed one
                        listedProperties.Add(p.Name);
                        list.Add(new Member { Key = string.IsNullOrEmpty(attr?.Name) ? p.Name : attr.Name, Property = p, Type = p.PropertyType, Reuse = auto });
                    }
                }
                for (int i = 0; i < list.Count; i++)
                    for (int j = i + 1; j < list.Count; j++)
                        if (list[i].Key == list[j].Key) list[i].Write = false;
                MemberCache[type] = list;
                return list;
            }
        }

        // Full name without assembly; generic arguments as Name`1[[Arg]], arrays as Name[].
        private static string TypeName(Type t)
        {
            // Generic arguments are written here without assembly names. FullSerializer writes
            // Type.FullName for "$type", which puts assembly-qualified names inside the brackets
            // of a generic type.
            if (t.IsArray) return TypeName(t.GetElementType()) + "[" + new string(',', t.GetArrayRank() - 1) + "]";
            if (t.IsGenericType && !t.IsGenericTypeDefinition)
            {
                var args = new List<string>();
                foreach (Type a in t.GetGenericArguments()) args.Add("[" + TypeName(a) + "]");
                return t.GetGenericTypeDefinition().FullName + "[" + string.Join(",", args) + "]";
            }
            return t.FullName ?? t.Name;
        }

        // Looks in every loaded assembly (the game's Assembly-CSharp too).
        private static Type ResolveType(string name)
        {
            name = name.Trim();
            lock (Lock)
            {
                Type t;
                if (TypeCache.TryGetValue(name, out t)) return t;
            }
            Type found = FindType(name);
            if (found != null) lock (Lock) TypeCache[name] = found;
            return found;
        }

        private static Type FindType(string name)
        {
            if (name.EndsWith("]"))
            {
                int open = name.LastIndexOf('[');
                string inside = name.Substring(open + 1, name.Length - open - 2);
                if (inside.Trim(',').Length == 0)
                {
                    Type e = ResolveType(name.Substring(0, open));
                    return e == null ? null : inside.Length == 0 ? e.MakeArrayType() : e.MakeArrayType(inside.Length + 1);
                }
                int first = name.IndexOf('[');
                Type definition = ResolveType(name.Substring(0, first));
                if (definition == null) return null;
                var args = new List<Type>();
                int depth = 0, start = -1;
                string list = name.Substring(first + 1, name.Length - first - 2);
                for (int i = 0; i < list.Length; i++)
                {
                    if (list[i] == '[' && depth++ == 0) start = i + 1;
                    else if (list[i] == ']' && --depth == 0)
                    {
                        Type a = ResolveType(list.Substring(start, i - start));
                        if (a == null) return null;
                        args.Add(a);
                    }
                }
                try { return definition.MakeGenericType(args.ToArray()); }
                catch (ArgumentException) { return null; }
            }
            Type t = Type.GetType(name, false);
            if (t != null) return t;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = a.GetType(name, false)) != null) return t;
            try { return Assembly.Load("Assembly-CSharp").GetType(name, false); }
            catch (Exception) { return null; }
        }
    }
}
