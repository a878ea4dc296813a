// Stand-in for FullSerializer (FullSerializer): hand-written converters for one exact type each (see Internal/DirectConverters).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public abstract class fsDirectConverter
    {
        // The serializer using this converter; members go back through it.
        public fsSerializer Serializer;

        public abstract Type ModelType { get; }

        public virtual object CreateInstance(fsData data, Type storageType) { return fsSerializer.CreateObject(storageType); }

        public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);
        public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

        /// <summary>
        /// This stub's SerializeMember and DeserializeMember take no overrideConverterType
        /// argument, unlike FullSerializer's.
        /// </summary>
        protected fsResult SerializeMember<T>(Dictionary<string, fsData> data, string name, T value)
        {
            fsData member;
            fsResult result = Serializer.TrySerialize(typeof(T), value, out member);
            if (result.Succeeded) data[name] = member;
            return result;
        }

        // value is default(T) when the key is missing (a failure) or its data does not fit.
        protected fsResult DeserializeMember<T>(Dictionary<string, fsData> data, string name, out T value)
        {
            value = default(T);
            fsData member;
            if (!data.TryGetValue(name, out member)) return fsResult.Fail("Missing member \"" + name + "\" for " + ModelType.Name);
            object read = null;
            fsResult result = Serializer.TryDeserialize(member, typeof(T), ref read);
            if (read is T) value = (T)read;
            return result;
        }
    }

    public abstract class fsDirectConverter<TModel> : fsDirectConverter
    {
        public override Type ModelType { get { return typeof(TModel); } }

        public sealed override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.CreateDictionary();
            return DoSerialize((TModel)instance, serialized.AsDictionary);
        }

        public sealed override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            if (!data.IsDictionary) return fsResult.Fail(typeof(TModel).Name + " needs a JSON object, not " + data.Type);
            // When instance is not a TModel, null included, the model here starts as
            // default(TModel). FullSerializer casts instance straight to TModel, which throws for
            // a null instance when TModel is a value type.
            TModel model = instance is TModel ? (TModel)instance : default(TModel);
            fsResult result = DoDeserialize(data.AsDictionary, ref model);
            instance = model;
            return result;
        }

        protected abstract fsResult DoSerialize(TModel model, Dictionary<string, fsData> serialized);
        protected abstract fsResult DoDeserialize(Dictionary<string, fsData> data, ref TModel model);
    }
}
