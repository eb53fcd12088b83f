/*
 * Exercises the Lua layer with xUnit facts. Each fact resets the player and brings up AppFacade
 * with its LuaEngine over an XLuaEnv. It then runs Lua code with DoString and checks the effects
 * on the C# side, or reads Lua globals back through DoString. The facts cover facade commands,
 * proxies and mediators made from Lua tables, script loading and calls, timed ticking,
 * LuaBehaviour start-up, C# failures surfacing as Lua errors, and the SDK handlers reached from
 * Lua. GlobalData and the environment are shared, so a fact that changes them restores them in a
 * finally block.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using PureSingle;
using UnityEngine;
using Xunit;

public class LuaTests
{
    // Counts the ticks LuaEngine.Update gives the Lua state; everything else is the XLuaEnv's own.
    class TickCountingEnv : XLuaEnv, ILuaEnv
    {
        /// <summary>
        /// Rises once for each tick that reaches this environment through the ILuaEnv interface.
        /// </summary>
        public int m_nTicks;

        /// <summary>
        /// Re-implementing ILuaEnv.Tick explicitly routes calls made through the interface here, so
        /// the count rises before the inherited Tick runs.
        /// </summary>
        void ILuaEnv.Tick() { m_nTicks++; Tick(); }
    }

    // As LuaGameMain joins them: AssetMgr is the UIAssetMgr, the facade, then its Lua engine.
    static LuaEngine StartLua(ILuaEnv env = null)
    {
        Player.Reset();
        // Fails early if no AssetMgr instance exists after the reset.
        Assert.NotNull(AssetMgr.instance);
        AppFacade.Init();
        // The env argument lets a fact inject its own ILuaEnv, such as the tick counter; without
        // one a plain XLuaEnv is used.
        AppFacade.instance.m_LuaEngine.Init(env ?? new XLuaEnv());
        return AppFacade.instance.m_LuaEngine;
    }

    [Fact]
    public void LuaCommandRunsUntilRemoved()
    {
        LuaEngine engine = StartLua();
        // Two handlers are registered under one command name. The expected text holds only the
        // first handler's output, so a second registration for a name already taken adds nothing.
        engine.DoString(@"
            heard = ''
            CS.AppFacade.instance:RegisterLuaCommand('CMD_Lua', function(n) heard = heard .. n.Name .. '=' .. tostring(n.Body) .. ';' end)
            CS.AppFacade.instance:RegisterLuaCommand('CMD_Lua', function(n) heard = heard .. 'second;' end)");
        AppFacade.instance.SendNotification("CMD_Lua", 5);
        // After removal, the send with body 6 must leave no trace in heard.
        AppFacade.instance.RemoveLuaCommand("CMD_Lua");
        AppFacade.instance.SendNotification("CMD_Lua", 6);
        Assert.Equal("CMD_Lua=5;", engine.DoString("return heard")[0]);
    }

    [Fact]
    public void LuaProxyIsTheTableUntilRemoved()
    {
        LuaEngine engine = StartLua();
        // DoString returns every Lua result in an object array; the single table is element 0.
        ILuaTable table = (ILuaTable)engine.DoString("return { score = 7 }")[0];
        AppFacade.instance.RegisterProxy(table, "ScoreProxy");
        Assert.Same(table, AppFacade.instance.GetProxy("ScoreProxy"));
        // Lua integers arrive on the C# side as long, hence 7L.
        Assert.Equal(7L, table.Get<long>("score"));
        AppFacade.instance.RemoveProxy("ScoreProxy");
        Assert.Null(AppFacade.instance.GetProxy("ScoreProxy"));
        // Removing the proxy disposes the table, so reading it afterwards throws.
        Assert.Throws<ObjectDisposedException>(() => table.Get<long>("score"));
    }

    [Fact]
    public void LuaMediatorOwnsItsWindowFromRegisterToRemove()
    {
        LuaEngine engine = StartLua();
        GameObject root = new GameObject("Canvas");
        // The mediator's window is created under this root; the Start hook below reports the
        // parent's name.
        UIMgr.instance.Init(root);
        ILuaTable cls = (ILuaTable)engine.DoString(@"
            TipsMediator = {}
            TipsMediator.__index = TipsMediator
            function TipsMediator.UIResPath() return 'Prefabs/UI/UI_Tips' end
            function TipsMediator:new() return setmetatable({}, self) end
            function TipsMediator:Name() return 'TipsMediator' end
            function TipsMediator:Start() started = self.gameObject.name .. '@' .. self.transform.parent.name end
            function TipsMediator:ListNotificationInterests() return 'Tips_Show', 'Tips_Hide' end
            function TipsMediator:HandleNotification(n) heard = (heard or '') .. n.Name .. ':' .. tostring(n.Body) .. ';' end
            function TipsMediator:OnRemove() removed = self.gameObject.name end
            return TipsMediator")[0];

        // Registration creates the UIResPath prefab under Canvas as UI_Tips, with no clone suffix.
        // It runs the table's Start at once, before any frame step.
        AppFacade.instance.RegisterMediator(cls);
        Transform window = root.transform.Find("UI_Tips");
        Assert.NotNull(window);
        Assert.Equal("UI_Tips@Canvas", engine.DoString("return started")[0]);
        AppFacade.instance.SendNotification("Tips_Show", "hello");
        AppFacade.instance.SendNotification("Tips_Hide");
        // Both names listed by ListNotificationInterests are delivered in send order; a send
        // without a body passes nil, which tostring prints as nil.
        Assert.Equal("Tips_Show:hello;Tips_Hide:nil;", engine.DoString("return heard")[0]);
        // The facade wraps the Lua table in a LuaMediator and finds it again by that same table.
        Assert.IsType<LuaMediator>(AppFacade.instance.RetrieveMediator(cls));

        Assert.NotNull(AppFacade.instance.RemoveMediator(cls));
        // OnRemove runs inside RemoveMediator, while the window still exists.
        Assert.Equal("UI_Tips", engine.DoString("return removed")[0]);
        // Unity destroys objects at the end of a frame, so the window still compares non-null
        // until the next Step; afterwards Unity's overloaded == reports it as null.
        Assert.True(window != null);
        Player.Step();
        Assert.True(window == null);
        Assert.Null(AppFacade.instance.RetrieveMediator(cls));

        // Unknown table: only an error line. A missing window: logged and thrown to the caller.
        Assert.Contains("[Error]", GameTestBase.Capture(() => UIMgr.instance.Remove(cls)));
        // A table whose UIResPath names a prefab that doesn't load, for the second case of the
        // comment above.
        ILuaTable bad = (ILuaTable)engine.DoString("return { UIResPath = function() return 'Prefabs/UI/NoSuchWindow' end }")[0];
        int errors = Player.ErrorCount;
        // ErrorCount is read before the call, so the assert checks for exactly one logged error
        // from the failed registration.
        Assert.ThrowsAny<Exception>(() => AppFacade.instance.RegisterMediator(bad));
        Assert.Equal(errors + 1, Player.ErrorCount);
    }

    [Fact]
    public void LuaEngineRunsStringsFilesLoadersAndCalls()
    {
        TickCountingEnv env = new TickCountingEnv();
        LuaEngine engine = StartLua(env);
        // Multiple returns arrive in order, numbers as long.
        Assert.Equal(new object[] { 3L, "x" }, engine.DoString("return 1 + 2, 'x'"));

        // A unique temp folder keeps repeated runs from sharing script files.
        string dir = Path.Combine(Path.GetTempPath(), "luatests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "util"));
        try
        {
            File.WriteAllText(Path.Combine(dir, "greet.lua"), "greeting = 'hi'");
            File.WriteAllText(Path.Combine(dir, "util", "mathx.lua"), "return { twice = function(x) return 2 * x end }");
            engine.AddSearchPath(dir);
            // DoFile takes the name without its extension and finds greet.lua through the added
            // search path.
            engine.DoFile("greet");
            Assert.Equal("hi", engine.DoString("return greeting")[0]);
            // require maps the dotted name to util/mathx.lua under the same search path; twice(4)
            // gives 8.
            Assert.Equal(8L, engine.DoString("return require('util.mathx').twice(4)")[0]);
            Assert.Throws<FileNotFoundException>(() => engine.DoFile("nowhere"));
        }
        finally
        {
            // The folder is deleted recursively even when an assert fails.
            Directory.Delete(dir, true);
        }
        // The loader returns script bytes for the one name it knows and null for every other name.
        engine.AddLoader(name => name == "virtual" ? Encoding.UTF8.GetBytes("return { v = 5 }") : null);
        Assert.Equal(5L, engine.DoString("return require('virtual').v")[0]);

        ILuaTable counter = (ILuaTable)engine.DoString(@"
            function add(a, b) return a + b end
            function fail() error('boom') end
            Counter = { n = 0 }
            function Counter:Add(k) self.n = self.n + k return self.n end
            return Counter")[0];
        // Results come back as an array; a global function that doesn't exist yields null rather
        // than an exception.
        Assert.Equal(new object[] { 5L }, engine.CallGlobleFunc("add", 2, 3));
        Assert.Null(engine.CallGlobleFunc("missing"));
        // Each call passes the table as self, so n builds up across calls: 0 + 2 = 2, then 2 + 1 =
        // 3, then 3 + 4 = 7. The class can be named by its global name, by the table, or through a
        // function fetched with GetFunction.
        Assert.Equal(2L, engine.CallClassFunc("Counter", "Add", 2)[0]);
        Assert.Equal(3L, engine.CallClassFunc(counter, "Add", 1)[0]);
        Assert.Equal(7L, engine.CallClassFunc(counter, engine.GetFunction(counter, "Add"), 4)[0]);
        Assert.Null(engine.CallClassFunc(counter, "Missing"));
        int errors = Player.ErrorCount;
        // A Lua error in the called function is caught: the call returns null, one error is
        // counted, and the captured log carries the Lua message.
        string log = GameTestBase.Capture(() => Assert.Null(engine.CallGlobleFunc("fail")));
        Assert.Equal(errors + 1, Player.ErrorCount);
        Assert.Contains("boom", log);
        // CheckTop confirms the Lua stack is back to its balanced height after the failed call.
        Assert.True(engine.CheckTop());

        // A full collection runs the finalizer of an unreachable table.
        engine.DoString("collectgarbage('stop') setmetatable({}, { __gc = function() collected = true end })");
        // With the automatic collector stopped, the __gc finalizer can't have run yet, so
        // collected is still nil.
        Assert.Null(engine.DoString("return collected")[0]);
        // LuaGC forces the full collection that runs the finalizer.
        engine.LuaGC();
        Assert.Equal(true, engine.DoString("return collected")[0]);

        // Update ticks the Lua state at most once per second of Time.time.
        Player.RunFor(1.05f);
        Player.Step();
        // Time is now past 1.05 s, so the first Update ticks. The second Update in the same frame
        // doesn't, and neither does the one after a single Step, since less than a second has
        // passed.
        engine.Update();
        engine.Update();
        Player.Step();
        engine.Update();
        Assert.Equal(1, env.m_nTicks);
        // Another 1.05 s clears the one-second gap again, so the count reaches 2.
        Player.RunFor(1.05f);
        Player.Step();
        engine.Update();
        Assert.Equal(2, env.m_nTicks);
    }

    [Fact]
    public void LuaBehaviourStartsItsTableWithItsObject()
    {
        LuaEngine engine = StartLua();
        ILuaTable cls = (ILuaTable)engine.DoString(@"
            local Fish = {}
            function Fish:Start() seen = self.gameObject.name .. ':' .. tostring(self.transform == self.gameObject.transform) end
            return Fish")[0];
        GameObject go = new GameObject("Fish");
        // Binding alone runs nothing; Start fires on the next frame step, with gameObject and
        // transform set on the table.
        go.AddComponent<LuaBehaviour>().BindLuaClass(cls);
        Assert.Null(engine.DoString("return seen")[0]);
        Player.Step();
        // The true part shows that self.transform is the same Transform as
        // self.gameObject.transform.
        Assert.Equal("Fish:true", engine.DoString("return seen")[0]);
    }

    [Fact]
    public void LuaReachesUILoadingWrapperAndItsErrorsArePcallable()
    {
        LuaEngine engine = StartLua();
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // The Lua call reaches the C# static through the wrapper and puts the loading UI under the
        // Canvas object's transform.
        engine.DoString("CS.UILoading.LoadNewScene('GameStart')");
        UILoading loading = UnityEngine.Object.FindObjectOfType<UILoading>();
        Assert.NotNull(loading);
        Assert.Same(canvas.transform, loading.transform.parent);
        Assert.NotNull(loading.transform.Find("loading/PercentText"));

        // No Canvas: the C# exception becomes a Lua error; so does a bad value for a wrapper setter.
        Player.Reset();
        // After the reset no Canvas exists. pcall turns both C# failures into false plus a message
        // instead of aborting the DoString.
        object[] r = engine.DoString(@"
            local ok1, e1 = pcall(CS.UILoading.LoadNewScene, 'GameStart')
            local ok2, e2 = pcall(function() CS.SDKEventHandle.instance.m_onLoginSuccess = 5 end)
            return ok1, e1, ok2, e2");
        Assert.Equal(false, r[0]);
        Assert.Contains("NullReferenceException", (string)r[1]);
        Assert.Equal(false, r[2]);
        Assert.Contains("c# exception", (string)r[3]);
        // Both errors leave the stack balanced and the engine usable, as the next DoString shows.
        Assert.True(engine.CheckTop());
        Assert.Equal(2L, engine.DoString("return 1 + 1")[0]);
    }

    [Fact]
    public void SdkLoginFromLuaReachesLuaCallbacks()
    {
        LuaEngine engine = StartLua();
        // The GUID and the account variable are saved here and put back in finally, because
        // GlobalData is a shared singleton.
        int oldGuid = PureSingleton<GlobalData>.instance.m_nGUID;
        PureSingleton<GlobalData>.instance.m_nGUID = 0;
        string account = Environment.GetEnvironmentVariable("QUICKSDK_ACCOUNT");
        try
        {
            // The account comes from the QUICKSDK_ACCOUNT environment variable; with one set,
            // onLogin succeeds.
            Environment.SetEnvironmentVariable("QUICKSDK_ACCOUNT", "alice");
            engine.DoString(@"
                local sdk = CS.SDKEventHandle.instance
                heard = ''
                sdk.m_onLoginSuccess = function() heard = heard .. 'ok;' end
                sdk.m_onLoginFailed = function(e) heard = heard .. e.errMsg .. ';' end
                sdk:onLogin()");
            int guid = PureSingleton<GlobalData>.instance.m_nGUID;
            Assert.NotEqual(0, guid);
            // The stored GUID matches the SDK's userId in its decimal form.
            Assert.Equal(quicksdk.QuickSDK.getInstance().userId(), guid.ToString());

            Environment.SetEnvironmentVariable("QUICKSDK_ACCOUNT", null);
            // With no account, the failure callback appends the error's errMsg; heard then holds
            // both logins' traces in order.
            engine.DoString("CS.SDKEventHandle.instance:onLogin()");
            Assert.Equal("ok;no account signed in;", engine.DoString("return heard")[0]);
            engine.DoString("CS.SDKEventHandle.instance:onLogout()");
            // Logout clears the GUID back to 0.
            Assert.Equal(0, PureSingleton<GlobalData>.instance.m_nGUID);
        }
        finally
        {
            Environment.SetEnvironmentVariable("QUICKSDK_ACCOUNT", account);
            PureSingleton<GlobalData>.instance.m_nGUID = oldGuid;
        }
    }

    [Fact]
    public void SdkPaymentFromLuaIsUnpaidAndExitQuits()
    {
        LuaEngine engine = StartLua();
        // A payment started from Lua is logged as unpaid and reported as failed.
        string log = GameTestBase.Capture(() => engine.DoString("CS.SDKEventHandle.instance:onPay()"));
        Assert.Contains(": unpaid", log);
        Assert.Contains("SDK pay failed: EAT", log);
        // The quit flag is private and static on Player, so it is read by reflection.
        FieldInfo quit = typeof(Player).GetField("s_Quit", BindingFlags.NonPublic | BindingFlags.Static);
        engine.DoString("CS.SDKEventHandle.instance:onExit()");
        Assert.Equal(true, quit.GetValue(null));
        Player.Reset();
    }
}
