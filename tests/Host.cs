using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>
  /// Does the IDE's part for the tests: loads the stand-in's services and opens the drive editor.
  /// </summary>
  static class Host
  {
    public const int PROJECT = 1;
    public static ObjectManager Objects;
    public static LanguageModelManager LanguageModels;
    public static OnlineManager Online;

    public static void Load()
    {
      APEnvironment.OnlineMgr = Online = new OnlineManager();
      APEnvironment.LanguageModelMgr = LanguageModels = new LanguageModelManager(Online);
      APEnvironment.ObjectMgr = Objects = new ObjectManager();
    }

    /// <summary>
    /// The drive editor on connector 0 of the device, its page shown in a window.
    /// </summary>
    public static SoftMotionDriveEditor Open(Device device, Guid gdApp = default)
    {
      var frame = new ConnectorEditorFrame(device, gdApp);
      var editor = new SoftMotionDriveEditor(frame, 0);
      frame.Editor = editor;
      var form = new Form();
      form.Controls.Add(editor.Pages[0].Control);
      form.Show();
      return editor;
    }

    public static T Find<T>(this SoftMotionDriveEditor editor, string sName) where T : Control
    {
      return (T)editor.Pages[0].Control.Controls.Find(sName, true)[0];
    }

    /// <summary>
    /// The field of the parameter in the named scaling panel.
    /// </summary>
    public static NumericUpDown Field(this SoftMotionDriveEditor editor, string sPanel, uint uiParam)
    {
      return (NumericUpDown)editor.Find<Control>(sPanel).Controls.Find("nud_" + uiParam, true)[0];
    }

    public static object Value(this Device device, uint uiParam)
    {
      return device.DeviceConnectors[0].HostParameterSet.GetParameter(uiParam).Value;
    }
  }
}
