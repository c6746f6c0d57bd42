// Stand-in for the IDE (ElreVia): its online manager, with a PLC stand-in per application that
// holds variables by path and raises the watches of a variable when its value changes.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online
{
  public enum VarRefState
  {
    Normal,
    Suspended,
    Released
  }

  public delegate void OnlineVarRefEventHandler(IOnlineVarRef varRef);

  public interface IOnlineVarRef
  {
    object Value { get; }
    VarRefState State { get; }
    object PreparedValue { get; set; }
    event OnlineVarRefEventHandler Changed;
    void SuspendMonitoring();
    void ResumeMonitoring();
    void Release();
  }

  public interface IOnlineApplication
  {
    void WriteVariables(IOnlineVarRef[] varRefs);
  }

  public interface IOnlineManager
  {
    IOnlineVarRef CreateWatch(IVarRef varRef);
    IOnlineApplication GetApplication(Guid gdApplication);
  }

  /// <summary>
  /// The PLC of one application: its variables by path.
  /// </summary>
  public class Plc : IOnlineApplication
  {
    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
    private readonly List<Watch> m_watches = new List<Watch>();

    /// <summary>
    /// The number of watches on the PLC's variables that were not released.
    /// </summary>
    public int WatchCount { get { return m_watches.Count; } }

    public bool Has(string sPath)
    {
      return m_values.ContainsKey(sPath);
    }

    public object this[string sPath]
    {
      get { return m_values[sPath]; }
      set
      {
        bool bChanged = !Has(sPath) || !Equals(m_values[sPath], value);
        m_values[sPath] = value;
        if (bChanged)
        {
          foreach (Watch w in m_watches.Where(w => w.Path == sPath).ToList())
          {
            w.OnValueChanged();
          }
        }
      }
    }

    public void WriteVariables(IOnlineVarRef[] varRefs)
    {
      foreach (Watch w in varRefs.Cast<Watch>())
      {
        this[w.Path] = w.PreparedValue;
      }
    }

    internal Watch CreateWatch(string sPath)
    {
      var w = new Watch(this, sPath);
      m_watches.Add(w);
      return w;
    }

    internal void Remove(Watch w)
    {
      m_watches.Remove(w);
    }
  }

  internal class Watch : IOnlineVarRef
  {
    private readonly Plc m_plc;

    public Watch(Plc plc, string sPath)
    {
      m_plc = plc;
      Path = sPath;
    }

    public string Path { get; }
    public object Value { get { return m_plc[Path]; } }
    public VarRefState State { get; private set; }
    public object PreparedValue { get; set; }
    public event OnlineVarRefEventHandler Changed;

    internal void OnValueChanged()
    {
      if (State == VarRefState.Normal)
      {
        Changed?.Invoke(this);
      }
    }

    public void SuspendMonitoring()
    {
      if (State == VarRefState.Normal)
      {
        State = VarRefState.Suspended;
      }
    }

    public void ResumeMonitoring()
    {
      if (State == VarRefState.Suspended)
      {
        State = VarRefState.Normal;
      }
    }

    public void Release()
    {
      State = VarRefState.Released;
      m_plc.Remove(this);
    }
  }

  public class OnlineManager : IOnlineManager
  {
    private readonly Dictionary<Guid, Plc> m_plcs = new Dictionary<Guid, Plc>();

    /// <summary>
    /// The PLC of the application, made on first use.
    /// </summary>
    public Plc GetPlc(Guid gdApplication)
    {
      if (!m_plcs.TryGetValue(gdApplication, out Plc plc))
      {
        m_plcs[gdApplication] = plc = new Plc();
      }
      return plc;
    }

    public IOnlineApplication GetApplication(Guid gdApplication)
    {
      return GetPlc(gdApplication);
    }

    public IOnlineVarRef CreateWatch(IVarRef varRef)
    {
      var vr = (VarRef)varRef;
      return GetPlc(vr.ApplicationGuid).CreateWatch(vr.Path);
    }
  }
}
