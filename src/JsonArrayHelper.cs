/*
 * Wraps an array in a serializable object with one array field, because JsonUtility works on
 * objects, not bare top-level arrays. Stored JSON must have that wrapper shape to read back.
 */
using UnityEngine;

public class JsonArrayHelper
{
    [System.Serializable]
    class Wrapper<T>
    {
        public T[] array;
    }

    public static T[] getJsonArray<T>(string arrayJson)
    {
        var wrapper = JsonUtility.FromJson<Wrapper<T>>(arrayJson);
        return wrapper.array;
    }

    public static string arrayToJson<T>(T[] array)
    {
        var wrapper = new Wrapper<T>();
        wrapper.array = array;
        return JsonUtility.ToJson(wrapper);
    }
}
