using System;

namespace FullSerializer
{
    public interface fsISerializationCallbacks
    {
        void OnBeforeSerialize(Type storageType);
        /// <summary>
        /// data is passed by ref, so the callback can edit or replace the produced fsData.
        /// </summary>
        void OnAfterSerialize(Type storageType, ref fsData data);
        void OnBeforeDeserialize(Type storageType, ref fsData data);
        void OnAfterDeserialize(Type storageType);
    }
}
