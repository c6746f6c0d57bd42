// Stand-in for the IDE (ElreVia): its device object interfaces and a plain in-memory device model
// with the editor frame that hosts a connector editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace PELTELOR.ElreVia.DeviceObject
{
  public interface IParameter
  {
    object Value { get; set; }
    bool IsWritable { get; }
    /// <summary>
    /// A named member of a structured parameter, such as "Index" of a PDO entry; null where absent.
    /// </summary>
    object this[string sMember] { get; set; }
  }

  public interface IParameterSet
  {
    /// <summary>
    /// The parameter with that id, or null.
    /// </summary>
    IParameter GetParameter(uint uiId);
  }

  public interface IConnector
  {
    int ModuleType { get; }
    IParameterSet HostParameterSet { get; }
  }

  public interface IDeviceObject
  {
    IEnumerable<IConnector> Connectors { get; }
  }

  public interface IDeviceObject2 : IDeviceObject
  {
  }

  /// <summary>
  /// A device in a slot: the device itself is the wrapped one.
  /// </summary>
  public interface ISlotDeviceObject : IDeviceObject2
  {
    IDeviceObject GetDeviceObject();
  }

  public interface IGenericInterfaceExtensionProvider
  {
    bool IsFunctionAvailable(string sFunction);
    XmlDocument CallFunction(string sFunction, XmlDocument input);
  }

  public interface IEditorPage
  {
    Control Control { get; }
    Icon Icon { get; }
    string PageName { get; }
    string PageIdentifier { get; }
  }

  /// <summary>
  /// An editor of a device's connector, shown by the IDE in a connector editor frame.
  /// </summary>
  public interface IConnectorEditor
  {
    IEditorPage[] Pages { get; }
    /// <summary>
    /// Called by the frame after the device changed.
    /// </summary>
    void Reload();
  }

  public interface IConnectorEditorFrame
  {
    IConnector GetConnector(int nConnectorId, bool bToModify);
    IDeviceObject GetAssociatedDeviceObject(bool bToModify);
    Guid ApplicationGuid { get; }
  }

  public class Parameter : IParameter
  {
    private readonly Dictionary<string, object> m_members = new Dictionary<string, object>();
    private object m_value;

    public Parameter(uint uiId, object value = null, bool bWritable = true)
    {
      Id = uiId;
      m_value = value;
      IsWritable = bWritable;
    }

    public uint Id { get; }
    public bool IsWritable { get; }
    public event EventHandler Changed;

    public object Value
    {
      get { return m_value; }
      set
      {
        if (!Equals(m_value, value))
        {
          m_value = value;
          Changed?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    public object this[string sMember]
    {
      get { return m_members.TryGetValue(sMember, out object o) ? o : null; }
      set
      {
        if (!Equals(this[sMember], value))
        {
          m_members[sMember] = value;
          Changed?.Invoke(this, EventArgs.Empty);
        }
      }
    }
  }

  public class ParameterSet : IParameterSet, IEnumerable<Parameter>
  {
    private readonly Dictionary<uint, Parameter> m_params = new Dictionary<uint, Parameter>();

    public void Add(Parameter p)
    {
      m_params[p.Id] = p;
    }

    public IParameter GetParameter(uint uiId)
    {
      return m_params.TryGetValue(uiId, out Parameter p) ? p : null;
    }

    public IEnumerator<Parameter> GetEnumerator()
    {
      return m_params.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }

  public class Connector : IConnector
  {
    public Connector(int nConnectorId, int nModuleType, ParameterSet parameters)
    {
      ConnectorId = nConnectorId;
      ModuleType = nModuleType;
      Parameters = parameters;
    }

    public int ConnectorId { get; }
    public int ModuleType { get; }
    public ParameterSet Parameters { get; }
    public IParameterSet HostParameterSet { get { return Parameters; } }
  }

  /// <summary>
  /// A device with its connectors; it answers the extension function GetBusTask with its bus task.
  /// </summary>
  public class Device : IDeviceObject2, IGenericInterfaceExtensionProvider
  {
    private readonly Guid m_gdBusTask;

    public Device(Guid gdBusTask, params Connector[] connectors)
    {
      m_gdBusTask = gdBusTask;
      DeviceConnectors = connectors;
    }

    public Connector[] DeviceConnectors { get; }
    public IEnumerable<IConnector> Connectors { get { return DeviceConnectors; } }

    public bool IsFunctionAvailable(string sFunction)
    {
      return sFunction == "GetBusTask";
    }

    public XmlDocument CallFunction(string sFunction, XmlDocument input)
    {
      if (!IsFunctionAvailable(sFunction))
      {
        throw new NotSupportedException(sFunction);
      }
      var doc = new XmlDocument();
      doc.AppendChild(doc.CreateElement("Output")).InnerText = XmlConvert.ToString(m_gdBusTask);
      return doc;
    }
  }

  /// <summary>
  /// The slot that holds a device; the bus task is asked of the device inside.
  /// </summary>
  public class SlotDevice : ISlotDeviceObject
  {
    private readonly Device m_device;

    public SlotDevice(Device device)
    {
      m_device = device;
    }

    public IEnumerable<IConnector> Connectors { get { return m_device.Connectors; } }

    public IDeviceObject GetDeviceObject()
    {
      return m_device;
    }
  }

  /// <summary>
  /// The frame around a connector editor: it gives the editor the device and its connectors, and
  /// calls the editor's Reload after any parameter of the device changed.
  /// </summary>
  public class ConnectorEditorFrame : IConnectorEditorFrame
  {
    private readonly Device m_device;

    public ConnectorEditorFrame(Device device, Guid gdApplication)
    {
      m_device = device;
      ApplicationGuid = gdApplication;
      foreach (Parameter p in device.DeviceConnectors.SelectMany(con => con.Parameters))
      {
        p.Changed += (sender, e) => Editor?.Reload();
      }
    }

    public IConnectorEditor Editor { get; set; }
    public Guid ApplicationGuid { get; }
    /// <summary>
    /// When set, the device can't be modified: no connector is given to modify.
    /// </summary>
    public bool ReadOnly { get; set; }

    public IConnector GetConnector(int nConnectorId, bool bToModify)
    {
      if (bToModify && ReadOnly)
      {
        return null;
      }
      return m_device.DeviceConnectors.FirstOrDefault(con => con.ConnectorId == nConnectorId);
    }

    public IDeviceObject GetAssociatedDeviceObject(bool bToModify)
    {
      return m_device;
    }
  }
}
