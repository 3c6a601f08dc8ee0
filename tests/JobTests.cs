using Xunit;

/// <summary>One short test a job, acting as a user would.</summary>
public class JobTests : AppTest
{
    [Fact]
    public void StartReachesTheCoverInTheDefaultLanguage()
    {
        StartAtCover();
        Assert.Equal(ControlCenter.ControlCenterState.Book, ControlCenter.Instance.CurrentState);
        string screen = Screen;
        Assert.Contains("AutoPlayButtonText \"Auto Play\"", screen);
        Assert.Contains("ReadForMeButtonText \"Read to Me\"", screen);
        Assert.Contains("ReadMyselfButtonText \"Read Myself\"", screen);
        Assert.Contains("Mask alpha=0", screen);
    }
}
