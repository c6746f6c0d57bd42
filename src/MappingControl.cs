using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// What MappingControl needs of the drive: its connector and the mapping tables on it.
  /// </summary>
  interface ISoftMotionService
  {
    /// <summary>
    /// From now on, Connector is the writable connector.
    /// </summary>
    void RequestWritableConnector();
    IConnector Connector { get; }
    int SetMappingTable(String sTableName, uint uiParamBase, DataGridView dgv);
    void UpdateMappingTable(DataGridView dgvInputs, DataGridView dgvOutputs, ref int iNumberInputs, ref int iNumberOutputs);
    void ReadParamsFromMappingTable(int iNumberParams, uint uiParamBase, DataGridView dgv);
    void ReadMappingParamsFromConfig(int iNumberParams, uint uiParamBase, DataGridView dgv);
    void DoAutoMapping();
  }

  /// <summary>
  /// The input and output mapping tables of a drive, and the button that configures them from the
  /// process data of the drive's bus connector.
  /// </summary>
  class MappingControl : UserControl
  {
    private ISoftMotionService m_sms;
    /// <summary>
    /// Set while the tables are filled, so that the cell changes raised by that filling are not
    /// written back to the device.
    /// </summary>
    private bool _bUpdatingData = false;
    private int m_iNumberInputs = 0;
    private int m_iNumberOutputs = 0;
    private readonly DataGridView dgvInputs = new DataGridView { Name = "dgvInputs", Dock = DockStyle.Fill };
    private readonly DataGridView dgvOutputs = new DataGridView { Name = "dgvOutputs", Dock = DockStyle.Fill };
    private readonly Button btnAutoMapping = new Button { Name = "btnAutoMapping", Text = "Auto-configure mapping", AutoSize = true };

    public MappingControl()
    {
      var tl = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2 };
      tl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
      tl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
      tl.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
      tl.RowStyles.Add(new RowStyle(SizeType.AutoSize));
      tl.Controls.Add(dgvInputs, 0, 0);
      tl.Controls.Add(dgvOutputs, 1, 0);
      tl.Controls.Add(btnAutoMapping, 0, 1);
      Controls.Add(tl);
      dgvInputs.CellValueChanged += new DataGridViewCellEventHandler(this._ehCellValueChanged);
      dgvOutputs.CellValueChanged += new DataGridViewCellEventHandler(this._ehCellValueChanged);
      btnAutoMapping.Click += new EventHandler(this._ehAutoMapping);
    }

    public void Initialize(ISoftMotionService sms)
    {
      m_sms = sms;
    }

    public void ReadParams()
    {
      _bUpdatingData = true;
      m_iNumberInputs = m_sms.SetMappingTable(StaticSoftMotionEditor.INPUTS_TABLE, SMConstants.ETC_MAPNUMBEROFINPUTS, dgvInputs);
      m_sms.ReadMappingParamsFromConfig(m_iNumberInputs, SMConstants.ETC_MAPNUMBEROFINPUTS, dgvInputs);
      m_iNumberOutputs = m_sms.SetMappingTable(StaticSoftMotionEditor.OUTPUTS_TABLE, SMConstants.ETC_MAPNUMBEROFOUTPUTS, dgvOutputs);
      m_sms.ReadMappingParamsFromConfig(m_iNumberOutputs, SMConstants.ETC_MAPNUMBEROFOUTPUTS, dgvOutputs);
      _bUpdatingData = false;
    }

    /// <summary>
    /// True when the connector has the input or the output mapping table.
    /// </summary>
    public bool HasMappings()
    {
      IParameterSet ps = m_sms.Connector.HostParameterSet;
      return ps.GetParameter(SMConstants.ETC_MAPNUMBEROFINPUTS) != null || ps.GetParameter(SMConstants.ETC_MAPNUMBEROFOUTPUTS) != null;
    }

    private void _ehCellValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (_bUpdatingData == false)
      {
        m_sms.RequestWritableConnector();
        if (sender == dgvInputs)
        {
          m_sms.ReadParamsFromMappingTable(m_iNumberInputs, SMConstants.ETC_MAPNUMBEROFINPUTS, dgvInputs);
        }
        else
        {
          m_sms.ReadParamsFromMappingTable(m_iNumberOutputs, SMConstants.ETC_MAPNUMBEROFOUTPUTS, dgvOutputs);
        }
      }
    }

    private void _ehAutoMapping(object sender, EventArgs e)
    {
      m_sms.RequestWritableConnector();
      m_sms.DoAutoMapping();
      _bUpdatingData = true;
      m_sms.UpdateMappingTable(dgvInputs, dgvOutputs, ref m_iNumberInputs, ref m_iNumberOutputs);
      _bUpdatingData = false;
    }
  }
}
