/*
 * Exercises OCH's online helpers against the in-memory PLC: creating watches for named members of
 * an axis instance, formatting callbacks fired on creation and on value change, writes that reach
 * the PLC without leaving extra watches, and suspend, resume and release. The second test pins the
 * text formatters for communication state, axis state and hex display, including wrong-type and
 * suspended cases.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace Tests
{
  public class OCHTests
  {
    static readonly Guid APP = Guid.NewGuid();
    static readonly string AXIS = Commissioning.InstancePath("Axis1");

    /// <summary>
    /// A drive context without a device.
    /// </summary>
    class NoDevice : ISMDeviceContext
    {
      public IConnector GetConnector(bool bToModify) { return null; }
      public IDeviceObject GetDevice(bool bToModify) { return null; }
      public Guid GetAppGuid() { return APP; }
      public IConnectorEditorFrame GetConnectorEditorFrame() { return null; }
    }

    /// <summary>
    /// Sets "v" before watching it, because reading a watch's value looks the path up and an unset
    /// path would throw; each call overwrites "v", so earlier watches on it read the newest value.
    /// </summary>
    static IOnlineVarRef Watch(object value)
    {
      Example.Program.Online.GetPlc(APP)["v"] = value;
      return Example.Program.Online.CreateWatch(new VarRef(APP, "v"));
    }

    [Fact]
    public void WatchesDeliverFormattedValuesAndWritesReachThePlc()
    {
      Example.Program.LoadPlugIn();
      Plc plc = Example.Program.Online.GetPlc(APP);
      plc[AXIS + ".wCommunicationState"] = (ushort)100;
      plc[AXIS + ".nAxisState"] = (short)3;
      var shown = new List<string>();
      SoftMotionDriveEditor editor = Host.Open(Example.Program.CreateAxis(Guid.Empty), APP);

      // "unknown" has no PLC variable, so only two watches are expected, and each handler is
      // expected to run once at creation, which fills shown before any value changes.
      IList<IOnlineVarRef> watches = OCH.CreateWatches(new[]
      {
        Tuple.Create<string, OnlineVarRefEventHandler>("wCommunicationState", vr => shown.Add(OCH.TranslateCommunicationState(vr))),
        Tuple.Create<string, OnlineVarRefEventHandler>("nAxisState", vr => shown.Add(OCH.StateFilter(OCH.TranslateAxisState)(vr))),
        Tuple.Create<string, OnlineVarRefEventHandler>("unknown", vr => shown.Add("unknown")),
      }, editor, AXIS);
      Assert.Equal(2, watches.Count);
      Assert.Equal(new[] { "operational (100)", "standstill" }, shown);

      // Changing the value raises the watch's Changed event, adding "error (1000)".
      plc[AXIS + ".wCommunicationState"] = (ushort)1000;
      int iWatches = plc.WatchCount;
      // WriteValue gives true for a known member and false for an unknown one. The unchanged
      // WatchCount shows the write leaves no watch registered, and writing 5 fires the nAxisState
      // watch, adding "continuous motion".
      Assert.True(OCH.WriteValue("nAxisState", APP, AXIS, (short)5));
      Assert.False(OCH.WriteValue("unknown", APP, AXIS, (short)5));
      Assert.Equal((short)5, plc[AXIS + ".nAxisState"]);
      Assert.Equal(iWatches, plc.WatchCount);
      Assert.Equal(new[] { "operational (100)", "standstill", "error (1000)", "continuous motion" }, shown);

      // A suspended watch reports nothing (shown stays at 4), a resumed one reports 7 as "homing",
      // and a released one is removed from the PLC, so 2 goes unreported.
      OCH.SuspendWatches(watches);
      plc[AXIS + ".nAxisState"] = (short)4;
      Assert.Equal(4, shown.Count);
      OCH.ResumeWatches(watches);
      plc[AXIS + ".nAxisState"] = (short)7;
      Assert.Equal("homing", shown[4]);
      OCH.ReleaseWatches(watches);
      plc[AXIS + ".nAxisState"] = (short)2;
      Assert.Equal(5, shown.Count);

      Assert.Empty(OCH.CreateWatches(new[] { Tuple.Create<string, OnlineVarRefEventHandler>("nAxisState", vr => { }) }, new NoDevice(), AXIS));
      editor = Host.Open(Example.Program.CreateAxis(Guid.Empty), Guid.Empty);
      // A drive context without a device, or an editor opened with an empty application guid, both
      // give an empty list.
      Assert.Empty(OCH.CreateWatches(new[] { Tuple.Create<string, OnlineVarRefEventHandler>("nAxisState", vr => { }) }, editor, AXIS));
    }

    [Fact]
    public void FormattersTranslateStatesAndValues()
    {
      Example.Program.LoadPlugIn();
      // Known ushort codes map to text plus the number, an unknown code gives "<unknown text>
      // (50)", and an int instead of a ushort gives "".
      Assert.Equal("not initialized (65535)", OCH.TranslateCommunicationState(Watch((ushort)0xFFFF)));
      Assert.Equal("synchronizing (89)", OCH.TranslateCommunicationState(Watch((ushort)89)));
      Assert.Equal("operational (100)", OCH.TranslateCommunicationState(Watch((ushort)100)));
      Assert.Equal("<unknown text> (50)", OCH.TranslateCommunicationState(Watch((ushort)50)));
      Assert.Equal("", OCH.TranslateCommunicationState(Watch(100)));

      // A short maps to a state name or "<invalid>", a string passes through unchanged, and an int
      // gives "<invalid type>".
      Assert.Equal("standstill", OCH.TranslateAxisState(Watch((short)3)));
      Assert.Equal("<invalid>", OCH.TranslateAxisState(Watch((short)9)));
      Assert.Equal("moving", OCH.TranslateAxisState(Watch("moving")));
      Assert.Equal("<invalid type>", OCH.TranslateAxisState(Watch(3)));

      // The unsigned value is shown in decimal, followed by 8 hex digits in IEC notation.
      Assert.Equal("255 [16#000000FF]", OCH.VarRefValToStrAndHex(Watch(255u)));
      IOnlineVarRef suspended = Watch(255u);
      suspended.SuspendMonitoring();
      Assert.Equal("<Suspended>", OCH.StateFilter(OCH.VarRefValToStr)(suspended));
    }
  }
}
