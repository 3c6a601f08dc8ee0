using System;
using System.Collections.Generic;
using UnityEngine;

public class LorrevikUtil
{
    /// <summary>
    /// Get content item from rawData load from Server in JSON type
    /// </summary>
    /// <param name="rawData"></param>
    /// <returns></returns>
    public static BookInfo GetBookInfoFromRawData(string rawData)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<BookInfo>(rawData);

        }
        catch (Exception ex)
        {
            Debug.LogError("Error - GetContentItemFromRawData:" + ex.Message);
        }

        return null;
    }
    /// <summary>
    /// Get all pages of a book from rawData load from Server in JSON type
    /// </summary>
    /// <param name="rawData"></param>
    /// <returns></returns>
    public static List<PageInfo> GetPageInfoFromRawData(string rawData)
    {
        try
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<PageInfo>>(rawData);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error - GetAllPagesByContent:" + ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Get FB sharing url by bookUUID
    /// </summary>
    /// <param name="bookUUID"></param>
    /// <returns></returns>
    public static string GetFBSharingUrl(string bookUUID)
    {
        // Needs both IDs to be at least 8 characters; the link uses the first 8 of the book ID and
        // of the device ID.
        string first = bookUUID.Substring(0, 8);


        string second = GetDeviceUUID().Substring(0, 8);

        string url = ServiceManager.BaseSettings.PublicDomain.Value + "/s/" + first + "-" + second;

        Debug.Log(url);

        return url;
    }


    public static string GetDeviceUUID()
    {
        //Setting local device uuid

        string deviceUUID = Settings.Local.DeviceUUID.Value;

        // A stored ID shorter than 36 characters, a full GUID string, is replaced with a new one
        // and saved.
        if (deviceUUID.Trim().Length < 36)
        {
            deviceUUID = System.Guid.NewGuid().ToString().ToLower();
            Settings.Local.DeviceUUID.Value = deviceUUID;
        }

        return deviceUUID;
    }
}
