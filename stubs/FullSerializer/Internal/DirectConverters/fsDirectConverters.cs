/*
 * Direct converters write AnimationCurve, Bounds, Gradient, LayerMask and Rect to named entries of
 * an fsData dictionary and read them back onto the model, summing the fsResult of each member, as
 * the FullSerializer converters of the same names do.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FullSerializer.Internal.DirectConverters {
    public class AnimationCurve_DirectConverter : fsDirectConverter<AnimationCurve> {
        protected override fsResult DoSerialize(AnimationCurve model, Dictionary<string, fsData> serialized) {
            var result = fsResult.Success;

            result += SerializeMember(serialized, "keys", model.keys);
            result += SerializeMember(serialized, "preWrapMode", model.preWrapMode);
            result += SerializeMember(serialized, "postWrapMode", model.postWrapMode);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref AnimationCurve model) {
            var result = fsResult.Success;

            {
                Keyframe[] value = model.keys;
                result += DeserializeMember(data, "keys", out value);
                model.keys = value;
            }

            {
                WrapMode value = model.preWrapMode;
                result += DeserializeMember(data, "preWrapMode", out value);
                model.preWrapMode = value;
            }

            {
                WrapMode value = model.postWrapMode;
                result += DeserializeMember(data, "postWrapMode", out value);
                model.postWrapMode = value;
            }

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return new AnimationCurve();
        }
    }

    public class Bounds_DirectConverter : fsDirectConverter<Bounds> {
        protected override fsResult DoSerialize(Bounds model, Dictionary<string, fsData> serialized) {
            var result = fsResult.Success;

            result += SerializeMember(serialized, "center", model.center);
            result += SerializeMember(serialized, "size", model.size);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref Bounds model) {
            var result = fsResult.Success;

            {
                Vector3 value = model.center;
                result += DeserializeMember(data, "center", out value);
                model.center = value;
            }

            {
                Vector3 value = model.size;
                result += DeserializeMember(data, "size", out value);
                model.size = value;
            }

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return new Bounds();
        }
    }

    public class Gradient_DirectConverter : fsDirectConverter<Gradient> {
        protected override fsResult DoSerialize(Gradient model, Dictionary<string, fsData> serialized) {
            var result = fsResult.Success;

            result += SerializeMember(serialized, "alphaKeys", model.alphaKeys);
            result += SerializeMember(serialized, "colorKeys", model.colorKeys);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref Gradient model) {
            var result = fsResult.Success;

            {
                GradientAlphaKey[] value = model.alphaKeys;
                result += DeserializeMember(data, "alphaKeys", out value);
                model.alphaKeys = value;
            }

            {
                GradientColorKey[] value = model.colorKeys;
                result += DeserializeMember(data, "colorKeys", out value);
                model.colorKeys = value;
            }

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return new Gradient();
        }
    }

    public class LayerMask_DirectConverter : fsDirectConverter<LayerMask> {
        protected override fsResult DoSerialize(LayerMask model, Dictionary<string, fsData> serialized) {
            var result = fsResult.Success;

            result += SerializeMember(serialized, "value", model.value);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref LayerMask model) {
            var result = fsResult.Success;

            {
                int value = model.value;
                result += DeserializeMember(data, "value", out value);
                model.value = value;
            }

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return new LayerMask();
        }
    }

    public class Rect_DirectConverter : fsDirectConverter<Rect> {
        protected override fsResult DoSerialize(Rect model, Dictionary<string, fsData> serialized) {
            var result = fsResult.Success;

            result += SerializeMember(serialized, "xMin", model.xMin);
            result += SerializeMember(serialized, "yMin", model.yMin);
            result += SerializeMember(serialized, "xMax", model.xMax);
            result += SerializeMember(serialized, "yMax", model.yMax);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref Rect model) {
            var result = fsResult.Success;

            {
                float value = model.xMin;
                result += DeserializeMember(data, "xMin", out value);
                model.xMin = value;
            }

            {
                float value = model.yMin;
                result += DeserializeMember(data, "yMin", out value);
                model.yMin = value;
            }

            {
                float value = model.xMax;
                result += DeserializeMember(data, "xMax", out value);
                model.xMax = value;
            }

            {
                float value = model.yMax;
                result += DeserializeMember(data, "yMax", out value);
                model.yMax = value;
            }

            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return new Rect();
        }
    }
}
