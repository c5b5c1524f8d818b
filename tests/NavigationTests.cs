using System.Linq;
using IgaworksUnityAOS;
using Xunit;

public class NavigationTests : TestBase
{
    [Fact]
    public void Launch_FirstRunGoesToFirstEasyStage_LaterRunsToTop()
    {
        Boot();
        // Stage order 12..1: the first EASY entry is stage 4, not the first entry.
        Host.Stages.Order.Reverse();
        Host.Run(3);
        Assert.Equal("Stage4", Host.Scene);
        Assert.Contains("\"IsOpning\":true", SaveJson);
        Assert.Equal(new[] { "InitPlugin", "Common.startApplication", "Common.startSession" }, IgaworksUnityPluginAOS.Calls.Take(3));
        foreach (var name in new[] { "0-000-0", "3-001-0" })
        {
            Assert.Contains($"Adbrix.firstTimeExperience {name}", IgaworksUnityPluginAOS.Calls);
            Assert.Contains($"Adbrix.retention {name}", IgaworksUnityPluginAOS.Calls);
        }
        Assert.Contains(Tenjin.Calls, c => c.StartsWith("Connect"));

        Boot();
        Host.Run(3);
        Assert.Equal("Top", Host.Scene);
        Assert.DoesNotContain(IgaworksUnityPluginAOS.Calls, c => c.Contains("0-000-0"));
    }
}
