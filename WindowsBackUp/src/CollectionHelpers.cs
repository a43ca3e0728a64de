using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal static class CollectionHelpers
{
    internal static bool HasItems<T>(List<T> list)
    {
        // A null list throws instead of counting as empty.
        if (list == null) { throw new ArgumentNullException(); }
        return list.Count != 0;
    }

    internal static T FirstItemOrDefault<T>(List<T> list)
    {
        if (list == null) { throw new ArgumentNullException(); }
        if (list.Count > 0)
        {
            return list[0];
        }

        // An empty list gives default(T), which looks the same as a first element equal to
        // default(T).
        return default(T);
    }

    internal static bool HasElements<T>(T[] array)
    {
        // A null array throws instead of counting as empty.
        if (array == null) { throw new ArgumentNullException(); }
        return array.Length != 0;
    }
}
