using System;
using System.IO;
using IgaworksUnityAOS;
using LansaNo.App;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots the game on its own save folder; the engine, the singletons and the
/// stand-ins' records are static, so they start clean.
/// </summary>
public abstract class TestBase
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "lansano-test", Guid.NewGuid().ToString("N"));

    protected void Boot()
    {
        IgaworksUnityPluginAOS.Calls.Clear();
        Tenjin.Calls.Clear();
        IronSource.Reset();
        Config.IsOnceRun = Config.IsShowGameCampaign = Config.IsCheckVersion = false;
        Host.Boot(SaveFolder);
    }

    protected string SaveJson => File.ReadAllText(Path.Combine(SaveFolder, "save.json"));
}
