/*
 * Drives the whole app the way a reader would, through AppTest's helpers. Start or StartAtCover
 * launches the host on the test's own data folder, and Do sends text commands such as tap, swipe,
 * wait, key, type and touch. The checks read Screen, the host's printout of the scene, and Log,
 * the captured console, which TakeLog empties so later checks see only what followed. A second
 * Start in one test reuses the same data folder, which is how saved choices and the one-time guide
 * are checked.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job, acting as a user would.</summary>
public class JobTests : AppTest
{
    /// <summary>
    /// The mask must already read alpha 0 right after Start, with no wait command, so the fade-in
    /// is expected to be over by the time Start returns.
    /// </summary>
    [Fact]
    public void StartEntersTheBookStateBehindAFadeIn()
    {
        Start();
        Assert.Contains("Control Center state Initiator", Log.ToString());
        Assert.Contains("Control Center state Book", Log.ToString());
        Assert.Contains("Mask alpha=0", Screen);
        Assert.DoesNotContain("InitiatorHolder", Screen);
    }

    [Fact]
    public void PageGuideShowsOnTheFirstRunOnly()
    {
        Start();
        Assert.Contains("GuidePageText \"Swipe left or right to turn the pages.\"", Screen);
        Do("tap Got it", "wait 1");
        Assert.DoesNotContain("MyGuideLoader", Screen);
        Assert.Contains("CoverImage", Screen);
        // Starting again over the same data folder must go straight to the cover, so having seen
        // the guide is kept.
        Start();
        Assert.DoesNotContain("MyGuideLoader", Screen);
        Assert.Contains("CoverImage", Screen);
    }

    [Fact]
    public void CoverShowsItsTextsImageAndTitleNarration()
    {
        StartAtCover();
        string screen = Screen;
        Assert.Contains("ReadMyselfButtonText \"Read Myself\"", screen);
        Assert.Contains("GameButtonText \"Game\"", screen);
        Assert.Contains("CoverImage image=cover", screen);
        Assert.Contains("Sound: content_title", Log.ToString());
    }

    [Fact]
    public void CoverOfABookWithoutAudioHidesTheNarratedModes()
    {
        Start();
        // Changed between Start and leaving the guide, so the flag is already false when the cover
        // first shows.
        ControlCenter.Instance.CurrentBook.has_audio = false;
        Do("tap GuidePageButton", "wait 1");
        string screen = Screen;
        Assert.Contains("ReadMyselfButton", screen);
        Assert.DoesNotContain("AutoPlayButton", screen);
        Assert.DoesNotContain("ReadForMeButton", screen);
    }

    [Fact]
    public void ReadMyselfTurnsPagesBySwipe()
    {
        StartAtCover();
        Do("tap Read Myself");
        Assert.DoesNotContain("CoverImage", Screen);
        Assert.Contains("BackButton [button]", Screen);
        // Emptied so the turn_page sound checked next can only come from this swipe.
        TakeLog();
        Do("swipe left");
        Assert.Contains("Sound: turn_page", TakeLog());
        // Read before any wait: mid-turn the background's fill prints as a value starting 0., and
        // after wait 1 the next page is current.
        Assert.Contains("BgImage image=page_1_bg fill=0.", Screen);
        Do("wait 1");
        Assert.Equal("page_2", CurrentPage);
        Do("swipe right", "wait 1.5");
        Assert.Equal("page_1", CurrentPage);
    }

    [Fact]
    public void ReadForMeHighlightsEachItemsWordsInTurn()
    {
        // The timings are written with a dot; a device whose decimal separator is a comma reads them the same.
        var culture = CultureInfo.CurrentCulture;
        // Restored in finally so no later test runs under German formatting, even after a failed
        // assertion.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            StartAtCover();
            // Worked timeline: at 0.8 s the first item's audio plays with Once yellow and upon
            // white; at 1.3 s upon is yellow; by 3.3 s the second item's audio has started and was
            // shows in orange.
            Do("tap Read to Me", "wait 0.8");
            Assert.Contains("Sound: page_1_audio_0", Log.ToString());
            Assert.Contains("<color='yellow'>Once </color><color='white'>upon </color>", Screen);
            Do("wait 0.5");
            Assert.Contains("<color='white'>Once </color><color='yellow'>upon </color>", Screen);
            Do("wait 2.0");
            Assert.Contains("Sound: page_1_audio_1", Log.ToString());
            Assert.Contains("<color='orange'>was </color>", Screen);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AutoPlayReadsAndTurnsToTheEndPage()
    {
        StartAtCover();
        // Marks the reader as having shared, so no share prompt holds the book and auto play can
        // reach the end within 20 seconds.
        Settings.Local.FBShareCount.Value = 1;
        Do("tap Auto Play", "wait 20");
        string log = Log.ToString();
        Assert.True(log.IndexOf("Sound: page_1_audio_1") < log.IndexOf("Sound: page_2_audio_0"));
        Assert.Contains("Sound: last_page", log);
        Assert.Equal("LastPage", CurrentPage);
        Assert.Contains("LastPage alpha=1", Screen);
    }

    [Fact]
    public void EndPageReplaysFromTheCoverAndDoesNotTurnBack()
    {
        ReadToEnd();
        Assert.Contains("Sound: last_page", Log.ToString());
        // A swipe right on the end page is ignored; Replay returns to the cover with the book back
        // on page_1.
        Do("swipe right", "wait 1.5");
        Assert.Equal("LastPage", CurrentPage);
        Do("tap Replay", "wait 1");
        Assert.Contains("CoverImage", Screen);
        Assert.Equal("page_1", CurrentPage);
    }

    [Fact]
    public void EndPageShowsTheActivePromoAppsOfThePromoServer()
    {
        // With no file given, the server uses its own data; two named apps must show and Old
        // Puzzle must not.
        StartPromoServer();
        ReadToEnd();
        string screen = Screen;
        Assert.Contains("Text \"Animal Sounds\"", screen);
        Assert.Contains("Text \"Counting Stars: Learn Numbers ...\"", screen);
        Assert.DoesNotContain("Old Puzzle", screen);
        Do("tap PromoLeft", "tap PromoRight");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.animalsounds", Log.ToString());
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.countingstars", Log.ToString());
    }

    [Fact]
    public void EmailSignUpIgnoresAnEmptyFieldAndKeepsTheAddress()
    {
        ReadToEnd();
        // An empty field must not open any popup; the typed address must still be there after a
        // restart.
        Do("tap EmailSubmitButton");
        Assert.DoesNotContain("PopupMessage", Screen);
        Do("type Email reader@example.com", "tap EmailSubmitButton");
        Assert.Contains("Message \"Thank you for subscribing!\"", Screen);
        Start();
        Assert.Equal("reader@example.com", UserData.Email.Value);
    }

    [Fact]
    public void SharingFromTheCoverAndTheEndPageThanksTheReader()
    {
        StartAtCover();
        Do("tap Share");
        // The link ends in the book id's first eight characters, a hyphen and the device id's
        // first eight; the device id is new in each fresh data folder, so only the part up to the
        // hyphen is fixed.
        Assert.Contains("Facebook share: https://example.com/s/3f2b8c1e-", Log.ToString());
        Assert.Contains("Message \"Thank you for sharing this book!\"", Screen);
        // Closes the thanks and reads to the end page, where after this share no popup waits;
        // sharing there thanks again.
        Do("tap Close", "wait 1", "tap Read Myself", "swipe left", "wait 1.5", "swipe left", "wait 1.5", "swipe left", "wait 1.5");
        Assert.DoesNotContain("PopupMessage", Screen);
        Do("tap Share");
        Assert.Contains("Message \"Thank you for sharing this book!\"", Screen);
    }

    [Fact]
    public void SharePromptHoldsTheBookUntilTheReaderShares()
    {
        // FBShareCount keeps its start value, so after the second turn the share prompt shows and
        // a third swipe leaves page_3 in place until the reader shares and closes.
        StartAtCover();
        Do("tap Read Myself", "swipe left", "wait 1.5", "swipe left", "wait 1.5");
        Assert.Contains("Message \"Do you like this book? Share it with your friends!\"", Screen);
        Do("swipe left", "wait 1.5");
        Assert.Equal("page_3", CurrentPage);
        Do("tap ShareButton", "wait 0.5");
        Assert.Contains("Message \"Thank you for sharing this book!\"", Screen);
        Do("tap Close", "wait 0.5", "swipe left", "wait 1.5");
        Assert.Equal("LastPage", CurrentPage);
    }

    [Fact]
    public void MoreBooksOpensThePublicDomain()
    {
        StartAtCover();
        Do("tap More Books");
        Assert.Contains("Open URL: https://example.com", Log.ToString());
    }

    [Fact]
    public void MiniGameIsEnteredLeftAndRestartedOrExitedAfterAWin()
    {
        StartAtCover();
        // Entering the game removes MainCanvas; BackButton returns to the cover after two seconds.
        Do("tap Game", "wait 1");
        Assert.Contains("WinButton", Screen);
        Assert.DoesNotContain("MainCanvas", Screen);
        Do("tap BackButton", "wait 2");
        Assert.Contains("CoverImage", Screen);
        Do("tap Game", "wait 1", "tap Win");
        Assert.Contains("Title \"You win!\"", Screen);
        TakeLog();
        // Restart must re-enter the Games state, close the end popup and leave exactly one
        // WinButton, so the finished game is not kept beside the new one.
        Do("tap Restart", "wait 2");
        Assert.Contains("Control Center state Games", TakeLog());
        Assert.DoesNotContain("PopupGameEnd", Screen);
        Assert.Equal(1, Count(Screen, "WinButton"));
        Do("tap Win", "tap Exit", "wait 3");
        Assert.DoesNotContain("SwapPieces", Screen);
        Assert.Contains("CoverImage", Screen);
    }

    [Fact]
    public void ChosenLanguageRebuildsTheTextsAndIsKept()
    {
        StartAtCover();
        // Three seconds are given for the texts to be rebuilt; the second Start checks the choice
        // was saved.
        Do("tap SettingsButton", "tap LanguageButton", "wait 1", "tap Español", "wait 3");
        Assert.Contains("ReadMyselfButtonText \"Leer yo solo\"", Screen);
        Start();
        Assert.Contains("ReadMyselfButtonText \"Leer yo solo\"", Screen);
    }

    [Fact]
    public void MenuShowsOnSwipeDownAndHidesOnSwipeUp()
    {
        StartAtCover();
        // isShow is read from the printout of the bools this Animator stub holds.
        Do("swipe down");
        Assert.Contains("Menu animator:isShow=True", Screen);
        Do("swipe up");
        Assert.Contains("Menu animator:isShow=False", Screen);
    }

    [Fact]
    public void BackButtonAndEscapeReturnToTheCover()
    {
        StartAtCover();
        Do("tap Read Myself", "tap BackButton", "wait 1");
        Assert.Contains("CoverImage", Screen);
        TakeLog();
        // Counted in a log emptied just before: one tap on the cover must give exactly one title
        // narration.
        Do("tap CoverButton");
        Assert.Equal(1, Count(TakeLog(), "Sound: content_title"));
        // Escape while reading goes back to the cover without asking to quit.
        Do("tap Read to Me", "key escape", "wait 1");
        Assert.Contains("CoverImage", Screen);
        Assert.False(Engine.QuitRequested);
    }

    [Fact]
    public void AdsShowOnPageOneAndTheEndPage()
    {
        StartAtCover();
        Settings.Local.FBShareCount.Value = 1;
        // One ad is counted on leaving page one, none more on reaching page three, and a second on
        // the end page.
        Do("tap Read Myself", "swipe left", "wait 1.5");
        Assert.Equal(1, Count(Log.ToString(), "Ad shown: True"));
        Do("swipe left", "wait 1.5");
        Assert.Equal(1, Count(Log.ToString(), "Ad shown: True"));
        Do("swipe left", "wait 1.5");
        Assert.Equal(2, Count(Log.ToString(), "Ad shown: True"));
    }

    [Fact]
    public void DeprecatedAppAsksForTheUpdate()
    {
        Settings.AppDeprecated.Value = true;
        Start();
        Assert.Contains("Dialog: Warring | This version is no longer supported.", Log.ToString());
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.picturebook", Log.ToString());
    }

    [Fact]
    public void TouchOnTheBookShowsTheTapEffect()
    {
        StartAtCover();
        // 2000, 2000 lies outside the book and 300, 200 inside; the stub's
        // ScreenPointToLocalPointInRectangle reports a hit only within the rectangle's size.
        Do("touch 2000 2000");
        Assert.DoesNotContain("CFX", Screen);
        Do("touch 300 200");
        Assert.Contains("CFX", Screen);
    }

    [Fact]
    public void SoundAndMusicToggleAndAreKept()
    {
        StartAtCover();
        // Sound off mutes the turn sound and sets AudioListener.volume to 0; a second tap brings
        // it back.
        Do("tap Read Myself", "tap SoundButton", "swipe left", "wait 1.5");
        Assert.DoesNotContain("Sound: turn_page", Log.ToString());
        Assert.Equal(0, AudioListener.volume);
        Do("tap SoundButton", "swipe left");
        Assert.Contains("Sound: turn_page", Log.ToString());
        Do("tap MusicButton");
        // After a restart, music is saved off with volume 0, and sound, toggled twice, is saved
        // on.
        Start();
        Assert.False(Settings.Local.IsMusicOn.Value);
        Assert.Equal(0, Settings.Local.MusicVolume.Value);
        Assert.True(Settings.Local.IsSoundOn.Value);
    }

    [Fact]
    public void ButtonsGetTheSharedAnimator()
    {
        // The stub's Selectable starts as ColorTint, so Animation here can only come from the app,
        // along with the shared ButtonAnimator controller.
        StartAtCover();
        var button = GameObject.Find("AutoPlayButton");
        Assert.Equal("ButtonAnimator", button.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.Equal(Selectable.Transition.Animation, button.GetComponent<Button>().transition);
    }
}
