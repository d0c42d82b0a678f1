/*
 * A level runner for play-mode tests that overrides each lifecycle step of the base runner. Each
 * override only sets a flag recording that the step was reached, so a test can assert which steps
 * ran. The test counts as finished once the first Update has run the base logic.
 */
using GameState.Mocks;
using UnityEngine.TestTools;

public class UnitTestMockLevelRunner : MockLevelRunnerBase, IMonoBehaviourTest
{
    public bool IsTestFinished { get; protected set; }

    public bool SetupWasCalled { get; private set; }
    public bool SetLevelWasCalled { get; private set; }
    public bool StartPlayWasCalled { get; private set; }
    public bool WinWasCalled { get; private set; }
    public bool DieWasCalled { get; private set; }
    public bool LeaveWasCalled { get; private set; }

    protected override void Setup()
    {
        SetupWasCalled = true;
    }

    protected override void SetLevel()
    {
        SetLevelWasCalled = true;
    }

    protected override void StartPlay()
    {
        StartPlayWasCalled = true;
    }

    protected override void WinLevel()
    {
        WinWasCalled = true;
    }

    protected override void Fail(MapBehaviour.DeathType deathType)
    {
        DieWasCalled = true;
    }

    protected override void Leave()
    {
        LeaveWasCalled = true;
    }

    protected override void Update()
    {
        base.Update();
        // Set after base.Update, so any step the base triggers during this frame has already set
        // its flag when the test harness sees the run as finished.
        IsTestFinished = true;
    }
}
