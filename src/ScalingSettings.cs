using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// A scaling panel: rows of two values that stand for the same movement ("a &lt;=&gt; b") and the
  /// invert direction flag, each field editing one parameter of the connector that the
  /// GetConnectorT delegate gives.
  /// </summary>
  class ScalingSettings : UserControl
  {
    private GetConnectorT m_getConnector;
    /// <summary>
    /// Set while ReadParams fills the fields, so that the change events raised by that filling are
    /// not written back to the device.
    /// </summary>
    private bool _bUpdatingData = false;
    private readonly Dictionary<NumericUpDown, uint> m_fields = new Dictionary<NumericUpDown, uint>();
    private readonly CheckBox cbInvertDirection;

    protected ScalingSettings(params Tuple<uint, string, uint, string>[] rows)
    {
      var tl = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 5 };
      foreach (var row in rows)
      {
        tl.Controls.Add(CreateField(row.Item1));
        tl.Controls.Add(new Label { Text = row.Item2, AutoSize = true, Anchor = AnchorStyles.Left });
        tl.Controls.Add(new Label { Text = "<=>", AutoSize = true, Anchor = AnchorStyles.Left });
        tl.Controls.Add(CreateField(row.Item3));
        tl.Controls.Add(new Label { Text = row.Item4, AutoSize = true, Anchor = AnchorStyles.Left });
      }
      cbInvertDirection = new CheckBox { Name = "cbInvertDirection", Text = "Invert direction", AutoSize = true };
      cbInvertDirection.CheckedChanged += new EventHandler(this._ehDataChanged);
      tl.Controls.Add(cbInvertDirection);
      tl.SetColumnSpan(cbInvertDirection, 5);
      Controls.Add(tl);
    }

    private NumericUpDown CreateField(uint uiParam)
    {
      var nud = new NumericUpDown { Name = "nud_" + uiParam, Minimum = long.MinValue, Maximum = long.MaxValue, Width = 110 };
      nud.ValueChanged += new EventHandler(this._ehDataChanged);
      m_fields.Add(nud, uiParam);
      return nud;
    }

    public void Initialize(GetConnectorT getConnector)
    {
      m_getConnector = getConnector;
    }

    /// <summary>
    /// True when the connector has every parameter that the panel edits.
    /// </summary>
    public bool RequiredParametersPresent()
    {
      IConnector con = m_getConnector(false);
      return con != null && m_fields.Values.Concat(new[] { DeviceParameter.INVERTDIRECTION })
        .All(uiParam => con.HostParameterSet.GetParameter(uiParam) != null);
    }

    public void ReadParams()
    {
      ParamAccessor pa = new ParamAccessor(m_getConnector(false).HostParameterSet);
      _bUpdatingData = true;
      foreach (KeyValuePair<NumericUpDown, uint> field in m_fields)
      {
        field.Key.Value = ParamAccessor.ToLong(pa.GetValue(field.Value));
      }
      cbInvertDirection.Checked = ParamAccessor.ToBool(pa.GetValue(DeviceParameter.INVERTDIRECTION));
      _bUpdatingData = false;
    }

    private void _ehDataChanged(object sender, EventArgs e)
    {
      if (_bUpdatingData == false && m_getConnector(true) is IConnector con)
      {
        ParamAccessor pa = new ParamAccessor(con.HostParameterSet);
        if (sender == cbInvertDirection)
        {
          pa.SetBool(DeviceParameter.INVERTDIRECTION, cbInvertDirection.Checked);
        }
        else
        {
          pa.SetLong(m_fields[(NumericUpDown)sender], (long)((NumericUpDown)sender).Value);
        }
        OnDataStored(pa);
      }
    }

    /// <summary>
    /// Called after an edit was stored, with the writable parameters.
    /// </summary>
    protected virtual void OnDataStored(ParamAccessor pa)
    {
    }
  }

  /// <summary>
  /// Rotary scaling: increments per motor turns, motor turns per gear output turns, gear output
  /// turns per units in application.
  /// </summary>
  class ScalingSettings_Full : ScalingSettings
  {
    public ScalingSettings_Full()
      : base(Tuple.Create(DeviceParameter.SCALINGINCS, "increments", DeviceParameter.SCALINGMOTORTURNS1, "motor turns"),
        Tuple.Create(DeviceParameter.SCALINGMOTORTURNS2, "motor turns", DeviceParameter.SCALINGGEAROUTPUT1, "gear output turns"),
        Tuple.Create(DeviceParameter.SCALINGGEAROUTPUT2, "gear output turns", DeviceParameter.SCALINGUNITS, "units in application"))
    {
    }
  }

  /// <summary>
  /// Linear scaling: increments per units in application.
  /// </summary>
  class ScalingSettings_Linear : ScalingSettings
  {
    public ScalingSettings_Linear()
      : base(Tuple.Create(DeviceParameter.SCALINGINCS, "increments", DeviceParameter.SCALINGUNITS, "units in application"))
    {
    }
  }

  /// <summary>
  /// Scaling done by the drive: the fields of the rotary scaling, and after each edit the ratio of
  /// technical units that the drive is given.
  /// </summary>
  class ScalingSettings_ScalingInDrive : ScalingSettings_Full
  {
    protected override void OnDataStored(ParamAccessor pa)
    {
      DeviceParameter.CreateRatioTechUnitsDrive(ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGINCS)),
        ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGMOTORTURNS1)), ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGMOTORTURNS2)),
        ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGGEAROUTPUT1)), ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGGEAROUTPUT2)),
        ParamAccessor.ToLong(pa.GetValue(DeviceParameter.SCALINGUNITS)), ParamAccessor.ToBool(pa.GetValue(DeviceParameter.INVERTDIRECTION)),
        Convert.ToDouble(pa.GetValue(DeviceParameter.POSITIONPERIOD), CultureInfo.InvariantCulture),
        ParamAccessor.ToBool(pa.GetValue(DeviceParameter.MODULODONEBYDRIVE)),
        out long lNum, out long lDenom);
      pa.SetLong(DeviceParameter.RATIOTECHUNITSNUM, lNum);
      pa.SetLong(DeviceParameter.RATIOTECHUNITSDENOM, lDenom);
    }
  }
}
