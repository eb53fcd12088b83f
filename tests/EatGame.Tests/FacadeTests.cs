/*
 * Checks the log lines AppFacade writes when a notification has no observer, and when a LuaCommand
 * is run without a Lua callback. The assembly attribute runs all test classes one at a time,
 * because they share singletons and the frame loop.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FacadeTests
{
    [Fact]
    public void UnobservedNotificationIsReportedAsError()
    {
        AppFacade.Init();
        Assert.Contains("Can't Find Observers, notification: Nobody_Listens", GameTestBase.Capture(() => AppFacade.instance.SendNotification("Nobody_Listens")));
    }

    [Fact]
    public void LuaCommandWithoutCallbackIsDropped()
    {
        AppFacade.Init();
        AppFacade.instance.RegisterCommand("CMD_NoLua", typeof(LuaCommand));
        Assert.Contains("Can't Find LuaCommand", GameTestBase.Capture(() => AppFacade.instance.SendNotification("CMD_NoLua")));
    }
}
