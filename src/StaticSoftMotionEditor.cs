using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// The mapping tables of a drive's connector. A table at base B keeps its entry count in
  /// parameter B and entry i (from 0) in parameter B + 1 + i, with the members Index, SubIndex and
  /// Size. SercosIII drives use the same ids as EtherCAT drives.
  /// </summary>
  class StaticSoftMotionEditor
  {
    internal static readonly string INPUTS_TABLE = "Inputs";
    internal static readonly string OUTPUTS_TABLE = "Outputs";
    private static readonly string[] COLUMNS =
    {
      SMConstants.ETC_PARAMETER_ENTRY_INDEX, SMConstants.ETC_PARAMETER_ENTRY_SUBINDEX, SMConstants.ETC_PARAMETER_ENTRY_SIZE
    };

    /// <summary>
    /// Sets the grid up for the table, one row per entry, and returns the entry count (0 where the
    /// table is absent).
    /// </summary>
    public int SetMappingTable(IConnector con, string sTableName, uint uiParamBase, DataGridView dgv)
    {
      if (dgv.Columns.Count == 0)
      {
        dgv.AllowUserToAddRows = false;
        dgv.RowHeadersWidth = 70;
        dgv.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        foreach (string sColumn in COLUMNS)
        {
          dgv.Columns.Add(sColumn, sColumn);
        }
      }
      dgv.TopLeftHeaderCell.Value = sTableName;
      int iNumberParams = (int)ParamAccessor.ToLong(new ParamAccessor(con.HostParameterSet).GetValue(uiParamBase));
      dgv.RowCount = iNumberParams;
      return iNumberParams;
    }

    /// <summary>
    /// Shows both tables anew, with their entry counts.
    /// </summary>
    public void UpdateMappingTable(IConnector con, DataGridView dgvInputs, DataGridView dgvOutputs, ref int iNumberInputs, ref int iNumberOutputs)
    {
      iNumberInputs = SetMappingTable(con, INPUTS_TABLE, SMConstants.ETC_MAPNUMBEROFINPUTS, dgvInputs);
      ReadMappingParamsFromConfig(con, iNumberInputs, SMConstants.ETC_MAPNUMBEROFINPUTS, dgvInputs);
      iNumberOutputs = SetMappingTable(con, OUTPUTS_TABLE, SMConstants.ETC_MAPNUMBEROFOUTPUTS, dgvOutputs);
      ReadMappingParamsFromConfig(con, iNumberOutputs, SMConstants.ETC_MAPNUMBEROFOUTPUTS, dgvOutputs);
    }

    /// <summary>
    /// Stores the rows of the grid into the table's entries.
    /// </summary>
    public void ReadParamsFromMappingTable(IConnector con, int iNumberParams, uint uiParamBase, DataGridView dgv)
    {
      for (int i = 0; i < iNumberParams; i++)
      {
        IParameter entry = con.HostParameterSet.GetParameter(uiParamBase + 1 + (uint)i);
        for (int c = 0; c < COLUMNS.Length; c++)
        {
          entry[COLUMNS[c]] = dgv.Rows[i].Cells[c].Value;
        }
      }
    }

    /// <summary>
    /// Fills the rows of the grid from the table's entries.
    /// </summary>
    public void ReadMappingParamsFromConfig(IConnector con, int iNumberParams, uint uiParamBase, DataGridView dgv)
    {
      for (int i = 0; i < iNumberParams; i++)
      {
        IParameter entry = con.HostParameterSet.GetParameter(uiParamBase + 1 + (uint)i);
        for (int c = 0; c < COLUMNS.Length; c++)
        {
          dgv.Rows[i].Cells[c].Value = entry[COLUMNS[c]];
        }
      }
    }

    /// <summary>
    /// Fills con's tables from the process data of the device's bus connector: what the drive
    /// receives goes to the outputs, what it sends to the inputs.
    /// </summary>
    public void DoAutoMapping(IConnectorEditorFrame frame, IConnector con, IDeviceObject device)
    {
      var outputs = new List<object[]>();
      var inputs = new List<object[]>();
      foreach (IConnector bus in device.Connectors)
      {
        IParameterSet ps = bus.HostParameterSet;
        if (bus.ModuleType == SMConstants.ETC_SLAVE_TYPE || bus.ModuleType == SMConstants.ETC_SLAVE_MODULE_TYPE)
        {
          AddEtcPdoEntries(ps, SMConstants.ETC_RXPDO_INFOENTRIES, SMConstants.ETC_RXPDO_ENTRIES, outputs);
          AddEtcPdoEntries(ps, SMConstants.ETC_TXPDO_INFOENTRIES, SMConstants.ETC_TXPDO_ENTRIES, inputs);
        }
        else if (bus.ModuleType == SMConstants.CAN_REMOTE_DEVICE)
        {
          AddCanPdoEntries(ps, SMConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS, outputs);
          AddCanPdoEntries(ps, SMConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS, inputs);
        }
        else if (bus.ModuleType == SMConstants.sIII_DEVICE_TYPE || bus.ModuleType == SMConstants.sIII_MODULE_TYPE)
        {
          long lNumberOfGroups = ParamAccessor.ToLong(new ParamAccessor(ps).GetValue(SMConstants.sIII_NUMBEROFFUNCTIONGROUP));
          for (uint i = 0; i < lNumberOfGroups; i++)
          {
            IParameter fg = ps.GetParameter(SMConstants.sIII_FIRSTFUNCTIONGROUP + i);
            if (ParamAccessor.ToLong(fg[SMConstants.sIII_OUTCHANNELWIDTH]) > 0)
            {
              outputs.Add(new[] { fg[SMConstants.sIII_IDN], "0", fg[SMConstants.sIII_OUTCHANNELWIDTH] });
            }
            if (ParamAccessor.ToLong(fg[SMConstants.sIII_INCHANNELWIDTH]) > 0)
            {
              inputs.Add(new[] { fg[SMConstants.sIII_IDN], "0", fg[SMConstants.sIII_INCHANNELWIDTH] });
            }
          }
        }
      }
      WriteMappingTable(con, SMConstants.ETC_MAPNUMBEROFOUTPUTS, outputs);
      WriteMappingTable(con, SMConstants.ETC_MAPNUMBEROFINPUTS, inputs);
    }

    private static object[] Entry(IParameter entry)
    {
      return new[] { entry[COLUMNS[0]], entry[COLUMNS[1]], entry[COLUMNS[2]] };
    }

    /// <summary>
    /// PDO k has its entry count at uiInfoBase + k * increment and its entries from
    /// uiEntryBase + k * increment.
    /// </summary>
    private static void AddEtcPdoEntries(IParameterSet ps, uint uiInfoBase, uint uiEntryBase, List<object[]> entries)
    {
      IParameter info;
      for (uint k = 0; (info = ps.GetParameter(uiInfoBase + k * SMConstants.ETX_RXPDO_INCREMENT)) != null; k++)
      {
        long lNumberOfEntries = ParamAccessor.ToLong(info[SMConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES]);
        for (uint j = 0; j < lNumberOfEntries; j++)
        {
          entries.Add(Entry(ps.GetParameter(uiEntryBase + k * SMConstants.ETX_RXPDO_INCREMENT + j)));
        }
      }
    }

    private static void AddCanPdoEntries(IParameterSet ps, uint uiStart, List<object[]> entries)
    {
      for (uint uiPdo = uiStart; ps.GetParameter(uiPdo) != null; uiPdo += SMConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO)
      {
        for (uint uiId = uiPdo; ps.GetParameter(uiId) != null; uiId += SMConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM)
        {
          entries.Add(Entry(ps.GetParameter(uiId)));
        }
      }
    }

    /// <summary>
    /// Stores the entries into the table as far as it has room, and sets its count.
    /// </summary>
    private static void WriteMappingTable(IConnector con, uint uiParamBase, List<object[]> entries)
    {
      IParameter count = con.HostParameterSet.GetParameter(uiParamBase);
      if (count == null)
      {
        return;
      }
      int n = 0;
      IParameter entry;
      while (n < entries.Count && (entry = con.HostParameterSet.GetParameter(uiParamBase + 1 + (uint)n)) != null)
      {
        for (int c = 0; c < COLUMNS.Length; c++)
        {
          entry[COLUMNS[c]] = entries[n][c];
        }
        n++;
      }
      count.Value = n.ToString(CultureInfo.InvariantCulture);
    }
  }
}
