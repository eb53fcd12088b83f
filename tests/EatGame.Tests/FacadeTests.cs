using System;
using System.Collections.Generic;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FacadeTests
{
    class RecordCommand : SimpleCommand
    {
        public static List<object> Bodies = new List<object>();

        public override void Execute(INotification notification)
        {
            Bodies.Add(notification.Body);
        }
    }

    class CountingProxy : Proxy
    {
        public int Registered, Removed;

        public CountingProxy(string name, object data) : base(name, data) { }

        public override void OnRegister() { Registered++; }

        public override void OnRemove() { Removed++; }
    }

    class HelloMediator : Mediator
    {
        public List<string> Heard = new List<string>();
        public bool Removed;

        public HelloMediator() : base("HelloMediator") { }

        public override IList<string> ListNotificationInterests() { return new List<string> { "Hello" }; }

        public override void HandleNotification(INotification notification) { Heard.Add((string)notification.Body); }

        public override void OnRemove() { Removed = true; }
    }

    [Fact]
    public void CommandRunsForEachNotificationUntilRemoved()
    {
        AppFacade.Init();
        RecordCommand.Bodies.Clear();
        AppFacade.instance.RegisterCommand("CMD_Test", typeof(RecordCommand));
        AppFacade.instance.SendNotification("CMD_Test", 1);
        AppFacade.instance.SendNotification("CMD_Test", 2);
        AppFacade.instance.RemoveCommand("CMD_Test");
        AppFacade.instance.SendNotification("CMD_Test", 3);
        Assert.Equal(new object[] { 1, 2 }, RecordCommand.Bodies);
    }

    [Fact]
    public void ProxyIsRegisteredRetrievedAndRemoved()
    {
        AppFacade.Init();
        Facade facade = AppFacade.instance;
        CountingProxy proxy = new CountingProxy("ScoreProxy", 42);
        facade.RegisterProxy(proxy);
        Assert.Equal(42, facade.RetrieveProxy("ScoreProxy").Data);
        Assert.Same(proxy, facade.RemoveProxy("ScoreProxy"));
        Assert.Null(facade.RetrieveProxy("ScoreProxy"));
        Assert.Null(facade.RemoveProxy("ScoreProxy"));
        Assert.Equal(1, proxy.Registered);
        Assert.Equal(1, proxy.Removed);
        // A C# proxy is not a Lua one, so the Lua lookup gives null.
        facade.RegisterProxy(proxy);
        Assert.Null(AppFacade.instance.GetProxy("ScoreProxy"));
    }

    [Fact]
    public void MediatorHearsItsInterestsUntilRemoved()
    {
        AppFacade.Init();
        Facade facade = AppFacade.instance;
        HelloMediator mediator = new HelloMediator();
        facade.RegisterMediator(mediator);
        facade.RegisterMediator(new HelloMediator());
        AppFacade.instance.SendNotification("Hello", "a");
        Assert.Same(mediator, facade.RetrieveMediator("HelloMediator"));
        Assert.Same(mediator, facade.RemoveMediator("HelloMediator"));
        AppFacade.instance.SendNotification("Hello", "b");
        Assert.Equal(new[] { "a" }, mediator.Heard);
        Assert.True(mediator.Removed);
    }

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
