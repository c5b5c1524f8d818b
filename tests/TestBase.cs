using System;
using System.IO;
using IgaworksUnityAOS;
using LansaNo.App;
using LansaNo.App.Manager;
using UnityEngine;
using UnityEngine.UI;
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

    /// <summary>A later launch: one frame in, Top is loaded and its Start is next.</summary>
    protected void BootTop()
    {
        Boot();
        SaveManager.Instance.Config.IsOpning = true;
        Host.Run(1);
    }

    protected string SaveJson => File.ReadAllText(Path.Combine(SaveFolder, "save.json"));

    protected static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    protected static T Popup<T>() where T : Component => UIManager.Instance.GetComponentInChildren<T>(true);

    /// <summary>A prize drawn but not yet accepted, its deadline days from now.</summary>
    protected static SaveManager.NotAcceptedData Prize(int id, double days) => new SaveManager.NotAcceptedData
    {
        Id = id, Code = $"goods_{id}", Name = $"prize {id}", LimitTicks = DateTime.Now.AddDays(days).Ticks,
    };

    /// <summary>A tap on a serialized button of the component.</summary>
    protected static void Click(Component component, string button) => Host.Get<Button>(component, button).onClick.Invoke();
}
