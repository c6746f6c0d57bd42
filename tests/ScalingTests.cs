/*
 * Tests the scaling and mapping page of the SoftMotion drive editor by opening it on a device,
 * working its radio buttons, check boxes and numeric fields, and reading the stored parameter
 * strings back from the device. Each test opens its own editor on its own device, so no state is
 * shared between tests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace Tests
{
  public class ScalingTests
  {
    /// <summary>
    /// Parameter ids of the full scaling panel, in the order that the expected values in
    /// PageOpensWithRotaryScalingOfTheDrive are listed.
    /// </summary>
    static readonly uint[] FULL =
    {
      DeviceParameter.SCALINGINCS, DeviceParameter.SCALINGMOTORTURNS1, DeviceParameter.SCALINGMOTORTURNS2,
      DeviceParameter.SCALINGGEAROUTPUT1, DeviceParameter.SCALINGGEAROUTPUT2, DeviceParameter.SCALINGUNITS
    };

    /// <summary>
    /// Builds an axis with a fresh id and appends the extra parameters to its first connector
    /// before the editor opens, so the page starts from them.
    /// </summary>
    static Device Axis1(params Parameter[] extra)
    {
      Device axis = Example.Program.CreateAxis(Guid.NewGuid());
      foreach (Parameter p in extra)
      {
        axis.DeviceConnectors[0].Parameters.Add(p);
      }
      return axis;
    }

    [Fact]
    public void PageOpensWithRotaryScalingOfTheDrive()
    {
      SoftMotionDriveEditor editor = Host.Open(Axis1());

      Assert.Equal("Scaling/Mapping", editor.Pages[0].PageName);
      Assert.True(editor.Find<RadioButton>("rbRotary").Checked);
      Assert.True(editor.Find<Control>("m_scalingSettingsFull").Visible);
      Assert.False(editor.Find<Control>("m_scalingSettingsLinear").Visible);
      Assert.False(editor.Find<Control>("m_scalingSettingsDrive").Visible);
      // The defaults read as 4096 increments, one motor turn, a 1:1 gear and 360 units.
      Assert.Equal(new decimal[] { 4096, 1, 1, 1, 1, 360 }, FULL.Select(id => editor.Field("m_scalingSettingsFull", id).Value));
      Assert.True(editor.Find<Control>("gbMapping").Visible);
    }

    [Fact]
    public void PageShowsThePanelThatFitsTheDrive()
    {
      SoftMotionDriveEditor linear = Host.Open(Axis1());
      linear.Find<RadioButton>("rbLinear").PerformClick();
      Assert.True(linear.Find<Control>("m_scalingSettingsLinear").Visible);

      // With scaling done in the drive, only the drive panel shows, yet it still offers the
      // increment count.
      SoftMotionDriveEditor inDrive = Host.Open(Axis1(new Parameter(DeviceParameter.SCALINGSETTINGSINDRIVE, "TRUE")));
      Assert.True(inDrive.Find<Control>("m_scalingSettingsDrive").Visible);
      Assert.False(inDrive.Find<Control>("m_scalingSettingsFull").Visible);
      Assert.Equal(4096, inDrive.Field("m_scalingSettingsDrive", DeviceParameter.SCALINGINCS).Value);

      // no scaling parameters and no mapping tables: neither group
      SoftMotionDriveEditor bare = Host.Open(new Device(Guid.Empty, new Connector(0, 0, new ParameterSet())));
      // A device with an empty parameter set gets neither the scaling group nor the mapping group.
      Assert.False(bare.Find<Control>("gbScaling").Visible);
      Assert.False(bare.Find<Control>("gbMapping").Visible);
    }

    [Fact]
    public void ClickingLinearStoresTheMotorTypeAndSwitchesThePanel()
    {
      Device axis = Axis1();
      SoftMotionDriveEditor editor = Host.Open(axis);

      editor.Find<RadioButton>("rbLinear").PerformClick();

      Assert.Equal("TRUE", axis.Value(DeviceParameter.ISLINEARMOTOR));
      Assert.True(editor.Find<Control>("m_scalingSettingsLinear").Visible);
      Assert.False(editor.Find<Control>("m_scalingSettingsFull").Visible);

      // a device that can't be modified keeps its motor type and scaling
      ((ConnectorEditorFrame)editor.GetConnectorEditorFrame()).ReadOnly = true;
      // With the frame read-only, neither the click nor the edit below reaches the device, so the
      // motor type stays linear and units stay at the 360 default.
      editor.Find<RadioButton>("rbRotary").PerformClick();
      editor.Field("m_scalingSettingsLinear", DeviceParameter.SCALINGUNITS).Value = 720;
      Assert.Equal("TRUE", axis.Value(DeviceParameter.ISLINEARMOTOR));
      Assert.Equal("360", axis.Value(DeviceParameter.SCALINGUNITS));
    }

    [Fact]
    public void WithoutTheMotorTypeParameterThePageKeepsTheChoice()
    {
      SoftMotionDriveEditor editor = Host.Open(new Device(Guid.Empty, new Connector(0, 0, new ParameterSet
      {
        new Parameter(DeviceParameter.SCALINGINCS, "1000"),
        new Parameter(DeviceParameter.SCALINGUNITS, "1"),
        new Parameter(DeviceParameter.INVERTDIRECTION, "FALSE"),
      })));
      // The scaling group is hidden here, but the linear panel still shows the 1000 increments
      // from the device.
      Assert.False(editor.Find<Control>("gbScaling").Visible);

      editor.Find<RadioButton>("rbLinear").PerformClick();

      Assert.True(editor.Find<Control>("m_scalingSettingsLinear").Visible);
      Assert.Equal(1000, editor.Field("m_scalingSettingsLinear", DeviceParameter.SCALINGINCS).Value);
    }

    [Fact]
    public void EditedScalingValuesAreStored()
    {
      Device axis = Axis1();
      SoftMotionDriveEditor editor = Host.Open(axis);

      editor.Field("m_scalingSettingsFull", DeviceParameter.SCALINGGEAROUTPUT2).Value = 3;
      editor.Find<CheckBox>("cbInvertDirection").Checked = true;
      // Numbers are stored as plain strings and the check box as "TRUE".
      Assert.Equal("3", axis.Value(DeviceParameter.SCALINGGEAROUTPUT2));
      Assert.Equal("TRUE", axis.Value(DeviceParameter.INVERTDIRECTION));

      editor.Find<RadioButton>("rbLinear").PerformClick();
      editor.Field("m_scalingSettingsLinear", DeviceParameter.SCALINGUNITS).Value = 720;
      Assert.Equal("720", axis.Value(DeviceParameter.SCALINGUNITS));
    }

    [Fact]
    public void ScalingInDriveStoresTheRatioAfterEachEdit()
    {
      Device axis = Axis1(new Parameter(DeviceParameter.SCALINGSETTINGSINDRIVE, "TRUE"),
        new Parameter(DeviceParameter.RATIOTECHUNITSNUM, "0"), new Parameter(DeviceParameter.RATIOTECHUNITSDENOM, "0"));
      SoftMotionDriveEditor editor = Host.Open(axis);
      Control drivePanel = editor.Find<Control>("m_scalingSettingsDrive");

      // 4096 is already the shown value, so the detour through 2048 makes the final assignment a
      // real change.
      editor.Field("m_scalingSettingsDrive", DeviceParameter.SCALINGINCS).Value = 2048;
      editor.Field("m_scalingSettingsDrive", DeviceParameter.SCALINGINCS).Value = 4096;
      // 45/512 is 360 units over 4096 increments reduced by their common factor 8.
      Assert.Equal("45", axis.Value(DeviceParameter.RATIOTECHUNITSNUM));
      Assert.Equal("512", axis.Value(DeviceParameter.RATIOTECHUNITSDENOM));

      ((CheckBox)drivePanel.Controls.Find("cbInvertDirection", true)[0]).Checked = true;
      // Inverting the direction flips only the sign of the numerator and leaves the denominator at
      // 512.
      Assert.Equal("-45", axis.Value(DeviceParameter.RATIOTECHUNITSNUM));
      Assert.Equal("512", axis.Value(DeviceParameter.RATIOTECHUNITSDENOM));
    }
  }
}
