/*
 * Typed view of a native array. Its elements come back as fresh T wrappers, each holding its own
 * native handle that is disposed separately from the array.
 */
using System;

namespace Swim.Social
{
    public class DataArray<T> : BaseDataArray where T : BaseData, new()
    {
        public DataArray(IntPtr RawHandle) : base(RawHandle)
        { }

        public T GetArrayElementCopy(int ArrayIndex)
        {
            // The new() constraint lets T start with a zero handle, so SetHandle releases nothing
            // before it takes the element pointer.
            T Element = new T();
            Element.SetHandle(Native_CreateArrayElementHandle(this, ArrayIndex));
            return Element;
        }

        public bool CopyElementToArray(T Element)
        {
            bool Success = Native_CopyElementToArray(this, Element);
            return Success;
        }
    }
}
