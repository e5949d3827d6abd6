using System.IO;
using UnityEngine;

/// <summary>
/// 本地数据存储
/// </summary>
public static class DataManager
{
    public static string GetKey(string key, string defaultValue)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        return PlayerPrefs.GetString(key, defaultValue);
#else
        return PlayerPrefs.GetString(key, defaultValue);
#endif
    }

    public static int GetKey(string key, int defaultValue)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        return PlayerPrefs.GetInt(key, defaultValue);
#else
        return PlayerPrefs.GetInt(key, defaultValue);
#endif
    }

    public static float GetKey(string key, float defaultValue)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        return PlayerPrefs.GetFloat(key, defaultValue);
#else
        return PlayerPrefs.GetFloat(key, defaultValue);
#endif
    }

    public static bool GetKey(string key, bool defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1 ? true : false;
    }

    public static void SetKey(string key, string value)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        PlayerPrefs.SetString(key, value);
#else
        PlayerPrefs.SetString(key, value);
#endif
    }

    public static void SetKey(string key, int value)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        PlayerPrefs.SetInt(key, value);
#else
        PlayerPrefs.SetInt(key, value);
#endif
    }

    public static void SetKey(string key, float value)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        PlayerPrefs.SetFloat(key, value);
#else
        PlayerPrefs.SetFloat(key, value);
#endif
    }

    public static void SetKey(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        PlayerPrefs.DeleteKey(key);
#else
        PlayerPrefs.DeleteKey(key);
#endif
    }

    public static void DeleteAllKeys()
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        PlayerPrefs.DeleteAll();
#else
        PlayerPrefs.DeleteAll();
#endif
    }

    // 全部恢复出厂设置
    public static void DeleteAllData()
    {
        DeleteAllKeys();
    }

    class SimpleFile : IDataFile
    {
        string path;
        string mode;

        public SimpleFile(string path, string mode)
        {
            this.path = path;
            this.mode = mode;
        }

        public byte[] readData()
        {
            if (mode == "r" || mode == "rw")
            {
                return File.ReadAllBytes(path);
            }
            return null;
        }

        public void writeData(byte[] data)
        {
            if (mode == "w" || mode == "rw")
            {
                File.WriteAllBytes(path, data);
            }
        }
    }

    public static IDataFile OpenFile(string fn, string mode)
    {
#if UNITY_WEBGL || UNITY_IOS || UNITY_WECHAT
        return new SimpleFile(Path.Combine(Application.persistentDataPath, fn), mode);
#else
        return new SimpleFile(Path.Combine(Application.persistentDataPath, fn), mode);
#endif
    }
}
