using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>
  /// Opens the drive editor as the example does, in a window that is shown.
  /// </summary>
  static class Host
  {
    public const int PROJECT = 1;

    /// <summary>
    /// The drive editor on connector 0 of the device, its page shown in a window.
    /// </summary>
    public static SoftMotionDriveEditor Open(Device device, Guid gdApp = default)
    {
      var form = new Form();
      SoftMotionDriveEditor editor = Example.Program.OpenEditor(device, gdApp, form);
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
