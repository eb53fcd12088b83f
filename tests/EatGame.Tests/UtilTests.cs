/*
 * Tests the game's utility classes by direct calls, with no scene or network. The facts cover
 * DataBuffer's binary writer and reader, serialization-based cloning, and LocalDataMgr over
 * PlayerPrefs. They also cover ThreadHelper's hand-off from a worker thread to the caller, the
 * JSON config helpers, MathUtil angles, StringBuilderCache, and reflection copying. The small row,
 * helper and holder types declared here serve as inputs. Some of the code under test keeps static
 * or singleton state, such as HeroHelper.instance and the builder cache, so each fact's
 * expectations depend on the calls made earlier within it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

public class UtilTests
{
    /// <summary>
    /// [Serializable] is what lets DataBuffer.Clone copy this type; HeroRow lacks it and is
    /// refused.
    /// </summary>
    [Serializable]
    public class Row
    {
        public int id;
        public string name;
        public float speed;
        public List<int> list = new List<int>();
    }

    public class HeroRow
    {
        public int id;
        public string name;
        public float speed;
        public bool boss;
    }

    /// <summary>
    /// Adds no members; the instance and the loading used below come from ICfgHelper, typed by
    /// HeroHelper and HeroRow.
    /// </summary>
    public class HeroHelper : ICfgHelper<HeroHelper, HeroRow>
    {
    }

    /// <summary>
    /// Adds no members; GetCfg and IsContains come from IConfig.
    /// </summary>
    public class HeroConfig : IConfig
    {
    }

    [Fact]
    public void DataBufferReadsBackWhatItWrote()
    {
        DataBuffer buff = new DataBuffer();
        buff.AllocBuffer(40);
        buff.WriteInt64(-5L);
        buff.WriteInt32(1234567);
        buff.WriteInt16(-2);
        buff.WriteInt8(200);
        buff.WriteBool(true);
        buff.WriteFloat(2.5f);
        buff.WriteASCIIString("ab");
        buff.WriteUTF8String("xy");
        buff.WriteBytes(new byte[] { 7, 8, 9 }, 2);
        // 8 + 4 + 2 + 1 + 1 + 4 + 2 + 2 + 2 = 26. Each string adds its two bytes, and WriteBytes
        // writes only 2 of the 3 given bytes.
        Assert.Equal(8 + 4 + 2 + 1 + 1 + 4 + 2 + 2 + 2, buff.GetPos());

        DataBuffer read = new DataBuffer();
        // The reader attaches to the writer's backing array, including the unwritten rest of the
        // 40 allocated bytes.
        read.Attach(buff.GetBuffer());
        Assert.Equal(-5L, read.ReadInt64());
        Assert.Equal(1234567, read.ReadInt32());
        Assert.Equal(-2, read.ReadInt16());
        // 200 is written as one byte and reads back as 200, not as a negative number.
        Assert.Equal(200, read.ReadInt8());
        Assert.True(read.ReadBool());
        Assert.Equal(2.5f, read.ReadFloat());
        Assert.Equal("ab", read.ReadASCIIString(2));
        Assert.Equal("xy", read.ReadUTF8String(2));
        Assert.Equal(new byte[] { 7, 8 }, read.ReadBytes(2));
        // After the 26 written bytes, Skip(2) moves to 28, and the unwritten bytes there read as
        // 0.
        read.Skip(2);
        Assert.Equal(0, read.ReadUInt16());
    }

    [Fact]
    public void DataBufferOverflowThrowsAndKeepsPosition()
    {
        DataBuffer buff = new DataBuffer();
        buff.AllocBuffer(6);
        buff.WriteInt32(1);
        // At position 4 of 6, neither a 4-byte nor an 8-byte write fits, so both throw and the
        // position stays at 4. A 2-byte write then fills the buffer exactly, and a 1-byte write
        // overflows.
        Assert.Throws<Exception>(() => buff.WriteInt32(2));
        Assert.Throws<Exception>(() => buff.WriteInt64(2));
        Assert.Equal(4, buff.GetPos());
        buff.WriteInt16(3);
        Assert.Throws<Exception>(() => buff.WriteInt8(1));

        DataBuffer read = new DataBuffer();
        read.Attach(new byte[] { 1, 0, 0 });
        // Three bytes can't supply four, and the failed reads don't move the position. The next
        // two bytes still read as 1, low byte first, which leaves 1 byte, too few for a float.
        Assert.Throws<Exception>(() => read.ReadInt32());
        Assert.Throws<Exception>(() => read.ReadBytes(4));
        Assert.Equal(1, read.ReadUInt16());
        Assert.Throws<Exception>(() => read.ReadFloat());
    }

    [Fact]
    public void DataBufferCloneCopiesDeep()
    {
        Row row = new Row { id = 3, name = "shark" };
        row.list.Add(5);
        Row copy = (Row)DataBuffer.Clone(row);
        // The copy's list is a separate object: adding 6 to it leaves the original with one
        // element.
        copy.list.Add(6);
        Assert.Equal("shark", copy.name);
        Assert.Single(row.list);
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => DataBuffer.Clone(new HeroRow()));
    }

    [Fact]
    public void LocalDataMgrKeepsKeysAndWipesOnVersionChange()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("Other", "x");
        // The stored version is Base64 encoded. A stored 1 differs from the manager's version 2,
        // so constructing the manager wipes every PlayerPrefs key and then records 2.
        PlayerPrefs.SetString("LocalDataMgr_Ver", Base64.Encode("1"));
        LocalDataMgr mgr = new LocalDataMgr();
        Assert.False(PlayerPrefs.HasKey("Other"));
        Assert.Equal("2", mgr.GetString("LocalDataMgr_Ver"));

        mgr.SetString("PlayerName", "小鱼");
        // Values are encoded before PlayerPrefs stores them, so the raw stored string differs from
        // the text given.
        Assert.NotEqual("小鱼", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("小鱼", mgr.GetString("PlayerName"));
        // A missing key gives the empty string, or the given default unchanged even when that
        // isn't Base64.
        Assert.Equal("", mgr.GetString("Missing"));
        Assert.Equal("not base64!", mgr.GetString("Missing", "not base64!"));
        mgr.SetObject("Hero", new Dictionary<string, int> { { "level", 3 } });
        Assert.Equal(3, mgr.GetObject<Dictionary<string, int>>("Hero")["level"]);

        // Same version: nothing is wiped.
        new LocalDataMgr();
        // The second manager found version 2 already stored, so the value set earlier survives.
        Assert.Equal("小鱼", mgr.GetString("PlayerName"));
    }

    [Fact]
    public void ThreadHelperRunsWorkAndHandsResultToDoWork()
    {
        ThreadHelper helper = new ThreadHelper();
        List<object> done = new List<object>();
        int workerThread = 0;
        // The work delegate runs on another thread, and its return value, 21 * 2 = 42, reaches the
        // done callback only through DoWork.
        helper.CreateWork(data => { workerThread = Thread.CurrentThread.ManagedThreadId; return (int)data * 2; }, result => done.Add(result), 21);
        for (int i = 0; i < 500 && done.Count == 0; i++)
        {
            Thread.Sleep(10);
            // DoWork, called on the test thread, delivers finished results; the loop waits about
            // five seconds at most.
            helper.DoWork();
        }
        Assert.Equal(new object[] { 42 }, done);
        Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, workerThread);
        // A result is delivered once, so another DoWork adds nothing.
        helper.DoWork();
        Assert.Single(done);

        // A handler that throws still ends, with its exception as the data.
        helper.CreateWork(data => throw new InvalidOperationException("no fish"), result => done.Add(result));
        for (int i = 0; i < 500 && done.Count == 1; i++)
        {
            Thread.Sleep(10);
            helper.DoWork();
        }
        // The thrown exception itself arrives as the result object.
        Assert.Equal("no fish", Assert.IsType<InvalidOperationException>(done[1]).Message);
    }

    [Fact]
    public void CfgHelperLoadsRowsAndMergesOnReload()
    {
        // The first load gives rows 1 and 2, and the second replaces row 2 while keeping row 1.
        // The third passes a JSON array, and the checks below show it adds and removes no row.
        HeroHelper.instance.ReLoad(JsonMapper.ToObject("{\"1\":{\"id\":1,\"name\":\"shark\",\"speed\":1.5,\"boss\":true},\"2\":{\"id\":2,\"name\":\"squid\",\"speed\":2,\"boss\":false}}"));
        HeroHelper.instance.ReLoad(JsonMapper.ToObject("{\"2\":{\"id\":2,\"name\":\"whale\",\"speed\":3,\"boss\":false}}"));
        HeroHelper.instance.ReLoad(JsonMapper.ToObject("[1,2]"));
        Assert.Equal(1.5f, HeroHelper.instance.GetCfg("1").speed);
        Assert.True(HeroHelper.instance.GetCfg("1").boss);
        Assert.Equal("whale", HeroHelper.instance.GetCfg("2").name);
        // An unknown key gives null, and Contains is false for it.
        Assert.Null(HeroHelper.instance.GetCfg("3"));
        Assert.False(HeroHelper.instance.Contains("3"));
        Assert.Equal(2, HeroHelper.instance.GetAllCfg().Count);

        // A missing key is logged and leaves the field as it was.
        HeroRow partial = JsonUtil.ToObject<HeroRow>(JsonMapper.ToObject("{\"id\":7}"));
        Assert.Equal(7, partial.id);
        Assert.Null(partial.name);
    }

    [Fact]
    public void ConfigGetCfgMapsOneEntry()
    {
        JsonData table = JsonMapper.ToObject("{\"5\":{\"id\":5,\"name\":\"hetun\",\"speed\":0.5,\"boss\":false}}");
        HeroConfig cfg = new HeroConfig();
        Assert.True(cfg.IsContains("5", table));
        // GetCfg maps only the entry under the given key; another key returns null.
        HeroRow row = (HeroRow)cfg.GetCfg<HeroRow>("5", table);
        Assert.Equal("hetun", row.name);
        Assert.Null(cfg.GetCfg<HeroRow>("6", table));
    }

    [Fact]
    public void MathUtilAnglesAreSignedAndFullCircle()
    {
        // VectorAngle is signed: turning counterclockwise from right gives +90, clockwise gives
        // -90, compared to 3 decimals.
        Assert.Equal(90f, MathUtil.VectorAngle(Vector2.right, new Vector2(0, 1)), 3);
        Assert.Equal(-90f, MathUtil.VectorAngle(Vector2.right, new Vector2(0, -1)), 3);
        // Angle_360 covers the full circle, so the downward vector gives 270 instead of -90.
        Assert.Equal(90f, MathUtil.Angle_360(Vector3.right, Vector3.up), 3);
        Assert.Equal(270f, MathUtil.Angle_360(Vector3.right, new Vector3(0, -1, 0)), 3);
    }

    [Fact]
    public void StringBuilderCacheReusesSmallBuilders()
    {
        var sb = StringBuilderCache.Acquire();
        sb.Append("fish");
        // GetStringAndRelease returns the text and puts the builder back into the cache.
        Assert.Equal("fish", StringBuilderCache.GetStringAndRelease(sb));
        var again = StringBuilderCache.Acquire(16);
        // The cached builder is handed out again, emptied.
        Assert.Same(sb, again);
        Assert.Equal(0, again.Length);
        // While that builder is out, the cache has no other builder to give, so this request gets
        // a new one.
        Assert.NotSame(sb, StringBuilderCache.Acquire(16));
        StringBuilderCache.Release(again);
        // A request for 1024 capacity isn't served from the cache, even after a builder has just
        // been released into it.
        Assert.NotSame(again, StringBuilderCache.Acquire(1024));
        var big = new System.Text.StringBuilder(1024);
        StringBuilderCache.Release(big);
        // A released builder created with 1024 capacity isn't handed out for a small request.
        Assert.NotSame(big, StringBuilderCache.Acquire(16));
    }

    public class Holder
    {
        public int m_nValue;
        private string m_strName;
        public List<int> List { get; set; }
        /// <summary>
        /// A getter-only property, with no setter for the copy to use.
        /// </summary>
        public int ReadOnly { get { return 7; } }

        public string Name { get { return m_strName; } }
        /// <summary>
        /// m_strName is private and set only here, so the copy's Name shows whether private fields
        /// are copied.
        /// </summary>
        public void SetName(string name) { m_strName = name; }
    }

    public class SubHolder : Holder
    {
    }

    public struct Spot
    {
        public int m_nX;
    }

    [Fact]
    public void DeepCopyUtilCopiesFieldsAndWritableProperties()
    {
        Holder original = new Holder { m_nValue = 4, List = new List<int> { 1 } };
        original.SetName("shark");
        Holder copy = DeepCopyUtil.ReflectionCopy(original);
        Assert.Equal(4, copy.m_nValue);
        Assert.Equal("shark", copy.Name);
        // Reference members are shared rather than cloned: the copy points to the same list.
        Assert.Same(original.List, copy.List);
        // A null source returns default.
        Assert.Equal(default(Holder), DeepCopyUtil.ReflectionCopy<Holder>(null));

        // A base class's private field, and a struct's field.
        SubHolder sub = new SubHolder();
        sub.SetName("squid");
        // The private field declared in Holder is copied through a SubHolder too.
        Assert.Equal("squid", DeepCopyUtil.ReflectionCopy(sub).Name);
        // A struct is copied field by field as well.
        Assert.Equal(3, DeepCopyUtil.ReflectionCopy(new Spot { m_nX = 3 }).m_nX);
    }
}
