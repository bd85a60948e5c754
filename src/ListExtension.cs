/*
 * Adds Pop to List: it removes and returns the last element, or default(T) when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ListExtension {

    public static T Pop<T>(this List<T> list) {
        if (list.Count > 0) {
            T obj = list [list.Count - 1];
            list.RemoveAt (list.Count - 1);
            return obj;
        } else {
            return default(T);
        }
    }

}
