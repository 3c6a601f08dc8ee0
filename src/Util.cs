using System;
using System.Collections.Generic;
using UnityEngine;

public class Util
{
    public static bool IsListNullOrEmpty<T>(List<T> list)
    {
        return list == null || list.Count == 0;
    }

    /// <summary>
    /// Parses an enum value by its name, e.g. "story"; an unknown name throws.
    /// </summary>
    public static T ConvertStringToEnum<T>(string value)
    {
        return (T)Enum.Parse(typeof(T), value);
    }

    public static Sprite ConvertTextureToSprite(Texture2D texture)
    {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Unix time in whole seconds.
    /// </summary>
    public static int GetCurrentSecondTime()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static string GetPackageName()
    {
        return Application.identifier;
    }
}
