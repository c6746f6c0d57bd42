/*
 * Drives the drive editor's mapping tables through a shown window. The first test checks that the
 * rows mirror stored parameter entries and that editing a cell writes back to the parameter. The
 * second checks that the auto-mapping button fills both tables from the bus's process data for
 * EtherCAT, CANopen and SercosIII devices and updates the stored entry counts.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace Tests
{
  public class MappingTests
  {
    /// <summary>
    /// Flattens each row to its cell values joined by spaces, e.g. index, subindex and size give
    /// "16#6040 0 16".
    /// </summary>
    static string[] Rows(SoftMotionDriveEditor editor, string sGrid)
    {
      return editor.Find<DataGridView>(sGrid).Rows.Cast<DataGridViewRow>()
        .Select(row => string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value))).ToArray();
    }

    static IParameter Entry(Device device, uint uiParam)
    {
      return device.DeviceConnectors[0].HostParameterSet.GetParameter(uiParam);
    }

    [Fact]
    public void TablesShowTheEntriesAndStoreEditedCells()
    {
      Device axis = Example.Program.CreateAxis(Guid.Empty);
      // With the output count set to "1" and one output entry filled in, the outputs table is
      // expected to show one row and the inputs table none.
      Entry(axis, SMConstants.ETC_MAPNUMBEROFOUTPUTS).Value = "1";
      Entry(axis, SMConstants.ETC_OUT)["Index"] = "16#6040";
      Entry(axis, SMConstants.ETC_OUT)["SubIndex"] = "0";
      Entry(axis, SMConstants.ETC_OUT)["Size"] = "16";
      SoftMotionDriveEditor editor = Host.Open(axis);
      Assert.Empty(Rows(editor, "dgvInputs"));
      Assert.Equal(new[] { "16#6040 0 16" }, Rows(editor, "dgvOutputs"));

      // Cells[2] is the size column, the third value in the row string; assigning the cell's Value
      // directly is expected to reach the entry's "Size" field.
      editor.Find<DataGridView>("dgvOutputs").Rows[0].Cells[2].Value = "32";

      Assert.Equal("32", Entry(axis, SMConstants.ETC_OUT)["Size"]);
    }

    [Fact]
    public void AutoConfigureFillsTheTablesFromTheBusProcessData()
    {
      // EtherCAT: the sample drive's RxPDO and TxPDO entries
      Device axis = Example.Program.CreateAxis(Guid.Empty);
      SoftMotionDriveEditor editor = Host.Open(axis);
      editor.Find<Button>("btnAutoMapping").PerformClick();
      Assert.Equal(new[] { "16#6040 0 16", "16#607A 0 32" }, Rows(editor, "dgvOutputs"));
      Assert.Equal(new[] { "16#6041 0 16", "16#6064 0 32" }, Rows(editor, "dgvInputs"));
      // The counts are stored as strings, so "2" rather than 2 is expected.
      Assert.Equal("2", axis.Value(SMConstants.ETC_MAPNUMBEROFOUTPUTS));
      Assert.Equal("2", axis.Value(SMConstants.ETC_MAPNUMBEROFINPUTS));

      // CANopen: receive PDO 1 with two entries, PDO 2 with one; transmit PDO 1 with one
      uint uiRx = SMConstants.CAN_PDORECEIVE_MAPPING_START_ADDRESS, uiTx = SMConstants.CAN_PDOTRANSMIT_MAPPING_START_ADDRESS;
      var canPdos = new ParameterSet();
      foreach (var e in new[] { Tuple.Create(uiRx, "16#6040"), Tuple.Create(uiRx + 0x10, "16#607A"), Tuple.Create(uiRx + 0x1000, "16#60FF"), Tuple.Create(uiTx, "16#6041") })
      {
        canPdos.Add(new Parameter(e.Item1) { ["Index"] = e.Item2, ["SubIndex"] = "0", ["Size"] = "16" });
      }
      // The device gets connector 0 of a sample axis plus a second connector built from the CAN
      // remote device constant and the PDO set; the expected output rows list all three receive
      // entries in the order they were added.
      axis = new Device(Guid.Empty, Example.Program.CreateAxis(Guid.Empty).DeviceConnectors[0], new Connector(1, (int)SMConstants.CAN_REMOTE_DEVICE, canPdos));
      editor = Host.Open(axis);
      editor.Find<Button>("btnAutoMapping").PerformClick();
      Assert.Equal(new[] { "16#6040 0 16", "16#607A 0 16", "16#60FF 0 16" }, Rows(editor, "dgvOutputs"));
      Assert.Equal(new[] { "16#6041 0 16" }, Rows(editor, "dgvInputs"));
      // Only the output count is checked here; it counts all three receive entries across both
      // PDOs.
      Assert.Equal("3", axis.Value(SMConstants.ETC_MAPNUMBEROFOUTPUTS));

      // SercosIII: function groups with IDN and the widths of their out and in channels
      var sercos = new ParameterSet
      {
        new Parameter(SMConstants.sIII_NUMBEROFFUNCTIONGROUP, "2"),
        new Parameter(SMConstants.sIII_FIRSTFUNCTIONGROUP) { ["IDN"] = "S-0-0047", ["OUTCHANNELWIDTH"] = "32", ["INCHANNELWIDTH"] = "0" },
        new Parameter(SMConstants.sIII_FIRSTFUNCTIONGROUP + 1) { ["IDN"] = "S-0-0051", ["OUTCHANNELWIDTH"] = "0", ["INCHANNELWIDTH"] = "32" },
      };
      axis = new Device(Guid.Empty, Example.Program.CreateAxis(Guid.Empty).DeviceConnectors[0], new Connector(1, (int)SMConstants.sIII_MODULE_TYPE, sercos));
      editor = Host.Open(axis);
      editor.Find<Button>("btnAutoMapping").PerformClick();
      // A group with a nonzero out width becomes an output row and one with a nonzero in width an
      // input row, with the IDN in the index column and subindex 0.
      Assert.Equal(new[] { "S-0-0047 0 32" }, Rows(editor, "dgvOutputs"));
      Assert.Equal(new[] { "S-0-0051 0 32" }, Rows(editor, "dgvInputs"));
    }
  }
}
