/*
 * Exercises NetworkManager's protobuf SerializeMsg and ParseMsg on message classes that ILRuntime
 * interprets from the TestScripts scripts. The helpers create LYNet.Msg types by short name and
 * read or write their private fields through the interpreted type's reflection view. They unwrap
 * either a raw ILTypeInstance or its CLR adaptor. Tests cover full round trips, malformed bytes,
 * RecvData's head length, empty payloads, the extension object and Unix-time conversion.
 */
using System;
using System.Collections;
using System.Linq;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using LYNet;
using Xunit;

public class NetworkTests : EngineTest
{
    /// <summary>
    /// One process-wide singleton shared by every test here.
    /// </summary>
    readonly NetworkManager net = TSingleton<NetworkManager>.Instance;

    public NetworkTests()
    {
        // The script domain must be started with TestScripts before New can create any message
        // type.
        ScriptClient.Startup("TestScripts");
    }

    static ILTypeInstance New(string n) => (ILTypeInstance)ScriptClient.NewObject("LYNet.Msg." + n);

    /// <summary>
    /// Nested message fields come back as CLR adaptors, so the wrapped ILInstance is taken;
    /// anything that is neither throws InvalidCastException.
    /// </summary>
    static ILTypeInstance Il(object o) => o as ILTypeInstance ?? ((CrossBindingAdaptorType)o).ILInstance;

    static object Get(object o, string n) => Il(o).Type.ReflectionType.GetField(n).GetValue(Il(o));

    static void Set(object o, string n, object v) => Il(o).Type.ReflectionType.GetField(n).SetValue(Il(o), v);

    /// <summary>
    /// "hi" and -7 differ from the defaults ("" and 0), so a parse that silently does nothing fails
    /// the assertions.
    /// </summary>
    ILTypeInstance Filled()
    {
        ILTypeInstance m = New("All");
        Set(m, "_s", "hi");
        Set(m, "_i", -7);
        return m;
    }

    [Fact]
    public void SerializedMessageParsesBack()
    {
        ILTypeInstance r = New("All");
        net.ParseMsg(r.CLRInstance, net.SerializeMsg(Filled().CLRInstance));

        Assert.Equal("hi", Get(r, "_s"));
        Assert.Equal(-7, Get(r, "_i"));
    }

    [Fact]
    public void EveryFieldKindRoundTrips()
    {
        ILTypeInstance m = Filled(), sub = New("Sub"), r = New("All");
        Set(sub, "_id", 5);
        Set(m, "_sub", sub);
        Set(m, "_l", 1L << 40);
        Set(m, "_u", 4000000000u);
        Set(m, "_ul", ulong.MaxValue);
        Set(m, "_b", true);
        Set(m, "_f", 1.5f);
        Set(m, "_d", 2.25);
        Set(m, "_raw", new byte[] { 0, 255, 3 });
        Set(m, "_camp", 2);
        object[][] lists =
        {
            new object[] { "_li", 1, 2 }, new object[] { "_ll", 3L }, new object[] { "_lu", 4u },
            new object[] { "_lul", 5ul }, new object[] { "_lb", true, false }, new object[] { "_lf", 0.5f },
            new object[] { "_ld", 0.25 }, new object[] { "_ls", "a", "" },
            new object[] { "_lraw", new byte[] { 1, 2 }, new byte[] { 3 } },
        };
        foreach (object[] l in lists)
            foreach (object v in l[1..])
                ((IList)Get(m, (string)l[0])).Add(v);
        ((IList)Get(r, "_li")).Add(9);
        // The presets "x" and {9} are expected to be overwritten by the sender's values, "" and
        // {0, 255, 3}.
        Set(r, "_e", "x");
        Set(r, "_raw", new byte[] { 9 });

        net.ParseMsg(r.CLRInstance, net.SerializeMsg(m.CLRInstance));

        Assert.Equal(5, Get(Get(r, "_sub"), "_id"));
        // _none is never set on the sender, so the receiver's field stays null.
        Assert.Null(Get(r, "_none"));
        Assert.Equal("hi", Get(r, "_s"));
        Assert.Equal("", Get(r, "_e"));
        Assert.Equal(-7, Get(r, "_i"));
        Assert.Equal(1L << 40, Get(r, "_l"));
        Assert.Equal(4000000000u, Get(r, "_u"));
        Assert.Equal(ulong.MaxValue, Get(r, "_ul"));
        Assert.Equal(true, Get(r, "_b"));
        Assert.Equal(1.5f, Get(r, "_f"));
        Assert.Equal(2.25, Get(r, "_d"));
        Assert.Equal(new byte[] { 0, 255, 3 }, Get(r, "_raw"));
        Assert.Equal(2, Get(r, "_camp"));
        Assert.Equal(new object[] { 9, 1, 2 }, ((IList)Get(r, "_li")).Cast<object>());
        // lists[1..] skips _li, which was already checked with its preset 9 in front.
        foreach (object[] l in lists[1..])
            Assert.Equal(l[1..], ((IList)Get(r, (string)l[0])).Cast<object>());
    }

    [Theory]
    [InlineData("junk")]
    [InlineData("cut")]
    [InlineData("other")]
    public void MalformedBytesLeaveObjectAsItWas(string kind)
    {
        byte[] ok = net.SerializeMsg(Filled().CLRInstance);
        // Three bad inputs: three junk bytes, a valid message missing its last byte, and valid
        // bytes of the different type Sub.
        byte[] data = kind == "junk" ? new byte[] { 1, 2, 3 }
            : kind == "cut" ? ok[..^1] : net.SerializeMsg(New("Sub").CLRInstance);
        ILTypeInstance r = New("All");
        Set(r, "_i", 3);

        net.ParseMsg(r.CLRInstance, data);

        // _i keeps its preset 3, so a failed parse leaves the target as it was.
        Assert.Equal(3, Get(r, "_i"));
    }

    [Fact]
    public void RecvDataReadsOnlyHeadLen()
    {
        byte[] ok = net.SerializeMsg(Filled().CLRInstance);
        ILTypeInstance r = New("All"), cut = New("All");

        // The buffer carries two extra trailing bytes, and head.len limits the parse to the real
        // payload; the second call claims one byte too few, so that parse fails and _i keeps its
        // default 0.
        net.ParseMsg(new RecvData { user = r.CLRInstance, data = [.. ok, 7, 7], head = { len = (uint)ok.Length } });
        net.ParseMsg(new RecvData { user = cut.CLRInstance, data = ok, head = { len = (uint)ok.Length - 1 } });

        Assert.Equal(-7, Get(r, "_i"));
        Assert.Equal(0, Get(cut, "_i"));
    }

    [Fact]
    public void EmptyPayloadParsesAsDefaults()
    {
        ILTypeInstance r = New("All"), q = New("All");
        Set(r, "_i", 3);
        Set(q, "_i", 3);

        // Unlike malformed bytes, an empty payload is a valid empty message, so the preset 3 is
        // reset to 0; the RecvData form uses the default head length 0.
        net.ParseMsg(r.CLRInstance, new byte[0]);
        net.ParseMsg(new RecvData { user = q.CLRInstance, data = new byte[0] });

        Assert.Equal(0, Get(r, "_i"));
        Assert.Equal(0, Get(q, "_i"));
    }

    [Fact]
    public void AdaptorPassesCreateIfMissingAndExtensionIsNotWritten()
    {
        ILTypeInstance m = Filled(), r = New("All");
        // The adaptor behind an interpreted IExtensible forwards createIfMissing: false gives
        // null, and true creates an extension object.
        ProtoBuf.IExtensible a = (ProtoBuf.IExtensible)m.CLRInstance;

        Assert.Null(a.GetExtensionObject(false));
        Assert.NotNull(a.GetExtensionObject(true));
        net.ParseMsg(r.CLRInstance, net.SerializeMsg(a));
        Assert.Equal("hi", Get(r, "_s"));
        // The created extension object is not serialized, so the receiver's field stays null.
        Assert.Null(Get(r, "extensionObject"));
    }

    [Fact]
    public void ConvertIntDateTimeIsLocalTimeOfTheInstant()
    {
        // TZ is saved and pinned to a fixed zone, and ClearCachedData makes TimeZoneInfo.Local
        // reread it. The finally block restores TZ and clears the cache again, so later tests see
        // the machine's zone.
        string tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
        TimeZoneInfo.ClearCachedData();
        try
        {
            Assert.Equal(new DateTime(2024, 7, 1, 14, 0, 0), net.ConvertIntDateTime(1719835200));
            Assert.Equal(new DateTime(2024, 1, 1, 13, 0, 0), net.ConvertIntDateTime(1704110400));
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }
}
