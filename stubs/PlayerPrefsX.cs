// Stand-in for the PlayerPrefsX script: bool arrays saved through PlayerPrefs, one '1' or '0' a value.
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
    {
        string saved = PlayerPrefs.GetString(key);
        if (saved.Length == 0)
        {
            bool[] values = new bool[defaultSize];
            for (int i = 0; i < defaultSize; i++) values[i] = defaultValue;
            return values;
        }
        return System.Array.ConvertAll(saved.ToCharArray(), c => c == '1');
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        PlayerPrefs.SetString(key, string.Concat(System.Array.ConvertAll(values, v => v ? '1' : '0')));
    }
}
