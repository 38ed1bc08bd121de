using Xunit;

public class SmokeTest : SceneTest
{
    [Fact]
    public void WarnetLoadsWithItsDesks()
    {
        GameManager gm = LoadWarnet();
        Assert.Equal(2, gm.computers.Count);
    }
}
