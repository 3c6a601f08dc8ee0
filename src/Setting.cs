using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One persisted setting: Value reads the player prefs under Key, or the default while none is
/// stored, and every write is stored at once.
/// </summary>
public class Setting<T>
{
    private readonly T _defaultValue;

    public Setting(string key, T defaultValue)
    {
        Key = key;
        _defaultValue = defaultValue;
    }

    public string Key { get; private set; }

    public T Value
    {
        get
        {
            if (!PlayerPrefs.HasKey(Key)) return _defaultValue;
            return (T)Convert.ChangeType(ExtendedPlayerPrefs.GetString(Key, string.Empty), typeof(T), CultureInfo.InvariantCulture);
        }
        set
        {
            ExtendedPlayerPrefs.SetString(Key, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
