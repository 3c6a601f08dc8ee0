/*
 * Checks the rules under the reading jobs, calling app members such as ShowAdsByPageIndex,
 * GetPromoData, the PageLoader coroutines and LorrevikUtil directly beside command-driven runs.
 * AppTest still gives each test a fresh data folder and resets the engine afterwards.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests : AppTest
{
    /// <summary>
    /// A swipe right on page_1 and a 150-long swipe left turn nothing, and two swipes before a turn
    /// ends give one turn. On LastPage neither direction moves the book or plays turn_page.
    /// </summary>
    [Fact]
    public void PageTurningKeepsToItsBounds()
    {
        StartAtCover();
        Settings.Local.FBShareCount.Value = 1;
        Do("tap Read Myself", "swipe right", "swipe left 150", "wait 1.5");
        Assert.Equal("page_1", CurrentPage);
        Assert.DoesNotContain("Sound: turn_page", TakeLog());
        Do("swipe left", "swipe left", "wait 1.5");
        Assert.Equal("page_2", CurrentPage);
        Assert.Equal(1, Count(TakeLog(), "Sound: turn_page"));
        Do("swipe left", "wait 1.5", "swipe left", "wait 1.5");
        Assert.Equal("LastPage", CurrentPage);
        TakeLog();
        Do("swipe right", "wait 1.5", "swipe left", "wait 1.5");
        Assert.Equal("LastPage", CurrentPage);
        Assert.DoesNotContain("Sound: turn_page", TakeLog());
    }

    [Fact]
    public void AdsBelongToPageOneAndTheLastPageAndAreRememberedOnceShown()
    {
        // Answer is what the ads service is set to report. Page 1 follows it until an ad has
        // shown, then stays true after Answer turns false; pages 2 and 3 of 3 are refused.
        var ads = ServiceManager.IAdsManager.Instance;
        Assert.False(BookManager.ShowAdsByPageIndex(2, 3));
        ads.Answer = false;
        Assert.False(BookManager.ShowAdsByPageIndex(1, 3));
        ads.Answer = true;
        Assert.True(BookManager.ShowAdsByPageIndex(1, 3));
        ads.Answer = false;
        Assert.True(BookManager.ShowAdsByPageIndex(1, 3));
        Assert.False(BookManager.ShowAdsByPageIndex(3, 3));
        Assert.Equal(3, Count(Log.ToString(), "Ad shown"));
    }

    [Fact]
    public void PromoListDropsUnfitEntriesPicksTwoAndIsCachedForTheSyncInterval()
    {
        // Doubled braces survive string.Format as single ones, so each entry is a JSON object
        // whose IconUrl keeps a literal {port}.
        string entry = "{{\"Name\": \"{0}\", \"PackageName\": \"{1}\", \"IconUrl\": \"http://127.0.0.1:{{port}}/icon_stars.png\", \"AndroidPromoUrl\": \"{2}\", \"Active\": {3}}}";
        // Three fit entries, then an inactive one, one with no promo URL and one with the app's
        // own package, all to be dropped.
        var entries = new[]
        {
            string.Format(entry, "A", "com.example.a", "https://a", "true"),
            string.Format(entry, "B", "com.example.b", "https://b", "true"),
            string.Format(entry, "C", "com.example.c", "https://c", "true"),
            string.Format(entry, "Inactive", "com.example.d", "https://d", "false"),
            string.Format(entry, "Incomplete", "com.example.e", "", "true"),
            string.Format(entry, "Own", "com.example.picturebook", "https://f", "true")
        };
        string file = Path.Combine(Directory.CreateDirectory(Data).FullName, "promo.json");
        File.WriteAllText(file, "{\"results\": [" + string.Join(",", entries) + "]}");
        StartPromoServer(file);
        ReadToEnd();

        var loader = (LastPageLoader)UnityEngine.Object.FindObjectOfType(typeof(LastPageLoader));
        // Asked twenty times; each answer must be two different names from A, B and C.
        for (int i = 0; i < 20; i++)
        {
            var names = loader.GetPromoData().Cast<Hashtable>().Select(item => (string)item["Name"]).ToList();
            Assert.Equal(2, names.Distinct().Count());
            Assert.Subset(new[] { "A", "B", "C" }.ToHashSet(), names.ToHashSet());
        }
        // lstData-count marks a load. A focus soon after must not reload; moving the stored load
        // time back 3601 seconds, just past 3600, makes the next focus reload.
        Assert.Equal(1, Count(Log.ToString(), "lstData-count"));
        Do("focus");
        Assert.Equal(1, Count(Log.ToString(), "lstData-count"));
        ExtendedPlayerPrefs.SetInt("key_loadAppPromoDataLastTime", Util.GetCurrentSecondTime() - 3601);
        Do("focus");
        Assert.Equal(2, Count(Log.ToString(), "lstData-count"));
    }

    [Fact]
    public void PageReadingFollowsWhatThePageHolds()
    {
        StartAtCover();
        Settings.Local.FBShareCount.Value = 1;
        Do("tap Read to Me");
        var loader = BookManager.Instance.CurrentPageLoader;
        var text = loader.NarrationPlaceHolder.GetChild(0).Find("Text").GetComponent<Text>();
        // Each line of the timing file gives a word's start and end seconds in its first two
        // tab-separated fields.
        var spans = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Book/page_1_text_0.txt"))
            .Select(line => line.Split('\t').Take(2).Select(float.Parse).ToArray()).ToList();
        int checkedFrames = 0;
        for (int frame = 0; frame < 180; frame++)
        {
            Engine.Frame();
            // The word was chosen before this frame moved the playback on.
            float time = loader.MyAudioSource.time - Engine.Step;
            // Frames count only while the audio plays inside a word's span. The yellow part of the
            // text, split at </color>, must be that word on more than 60 frames.
            if (!loader.MyAudioSource.isPlaying || !spans.Any(span => span[0] < time && time < span[1])) continue;
            int word = text.text.Split("</color>").ToList().FindIndex(part => part.Contains("yellow"));
            Assert.True(spans[word][0] < time && time < spans[word][1]);
            checkedFrames++;
        }
        Assert.True(checkedFrames > 60);

        Do("wait 3", "swipe left", "wait 4");
        Assert.Contains("Sound: page_2_audio_0", Log.ToString());
        Do("swipe left", "wait 4");
        Assert.Equal("page_3", CurrentPage);
        Assert.DoesNotContain("<color=", Screen);

        // A page made straight from the pool prefab and told it has one item: reading item 0 must
        // play no sound and add no narration child.
        var empty = UnityEngine.Object.Instantiate(PrefabPool.Instance.Page).GetComponent<PageLoader>();
        empty.ItemCount = 1;
        empty.StartCoroutine(empty.IEInit());
        TakeLog();
        empty.StartCoroutine(empty.IERead(0));
        Do("wait 1");
        Assert.DoesNotContain("Sound:", TakeLog());
        Assert.Equal(0, empty.NarrationPlaceHolder.childCount);
    }

    [Fact]
    public void ShareLinkTakesTheBookAndDeviceIdsAndBadJsonGivesNull()
    {
        // A value too short for a device id is replaced by a 36-character one, the length of a
        // hyphenated GUID. The URL is the book id's first eight characters, a hyphen and the
        // device id's first eight, and it repeats on a second call.
        Settings.Local.DeviceUUID.Value = "too-short";
        string url = LorrevikUtil.GetFBSharingUrl("0123456789abcdef");
        string device = Settings.Local.DeviceUUID.Value;
        Assert.Equal(36, device.Length);
        Assert.Equal("https://example.com/s/01234567-" + device.Substring(0, 8), url);
        Assert.Equal(url, LorrevikUtil.GetFBSharingUrl("0123456789abcdef"));
        // Malformed JSON gives null rather than an exception.
        Assert.Null(LorrevikUtil.GetBookInfoFromRawData("{ not json"));
        Assert.Null(LorrevikUtil.GetPageInfoFromRawData("[{\"key\": "));
    }

    [Fact]
    public void NarrationAndStatesGoBackWhereTheyCameFrom()
    {
        StartAtCover();
        Do("tap Read Myself");
        // With LastState ReadForMe, setting End must bring the state back to ReadForMe within 0.1
        // s.
        NarrationManager.Instance.LastState = NarrationManager.NarrationState.ReadForMe;
        NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.End;
        Do("wait 0.1");
        Assert.Equal(NarrationManager.NarrationState.ReadForMe, NarrationManager.Instance.CurrentState);
        // Escape in the game returns to the Book state and the cover; escape on the cover then
        // asks to quit.
        Do("tap BackButton", "wait 1", "tap Game", "wait 1", "key escape", "wait 2");
        Assert.Equal(ControlCenter.ControlCenterState.Book, ControlCenter.Instance.CurrentState);
        Assert.Contains("CoverImage", Screen);
        Do("key escape");
        Assert.True(Engine.QuitRequested);
    }
}
