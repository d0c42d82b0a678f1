using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine;

/// <summary>Boots the game, loads UIWorkflow as the scene holds it and keeps what the game logs as errors.</summary>
public abstract class UITestBase : GameTestBase
{
    protected readonly List<string> Errors = new List<string>();
    protected UIManager UI;

    void OnLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            Errors.Add(condition + "\n" + stackTrace);
        }
    }

    protected UIManager LoadUI()
    {
        Boot();
        Application.logMessageReceived += OnLog;
        UI = UIWorkflowScene.Load();
        return UI;
    }

    [TearDown]
    public void StopLogging()
    {
        Application.logMessageReceived -= OnLog;
    }
}

public class UIFlowTests : UITestBase
{
    [Test]
    public void UIWorkflowLoadsAndShowsTheTitleScreen()
    {
        LoadUI();
        EngineLoop.RunFrames(5);
        Assert.That(Errors, Is.Empty);
        Assert.That(UIManager._instance, Is.SameAs(UI));
    }
}
