using NUnit.Framework;

public class UIFlowTests : GameTestBase
{
    [Test]
    public void UIWorkflowLoadsAndShowsTheTitleScreen()
    {
        Boot();
        var manager = UIWorkflowScene.Load();
        Assert.That(UIManager._instance, Is.SameAs(manager));
    }
}
