using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceEditorSoftMotion;
using PELTELOR.ElreVia.DeviceObject;

namespace Example
{
  /// <summary>
  /// The IDE's part: loads the plug-in into the stand-in's services, builds the drive Axis1, prints
  /// the commissioning code generated for it, then opens the drive editor's page in a window.
  /// </summary>
  public static class Program
  {
    const int PROJECT = 1;
    public static ObjectManager Objects;
    public static LanguageModelManager LanguageModels;
    public static OnlineManager Online;

    [STAThread]
    static void Main()
    {
      LoadPlugIn();
      Guid gdApp = Guid.NewGuid();
      Guid gdAxis = Guid.NewGuid();
      Device axis = CreateAxis(Guid.NewGuid());
      Objects.Add(PROJECT, gdAxis, "Axis1", axis);

      Commissioning.PutLanguageModel(gdApp, Guid.NewGuid(), new[] { gdAxis }, PROJECT);
      foreach (ILanguageModel lm in LanguageModels.Models.Values)
      {
        Console.WriteLine(lm);
      }

      Application.EnableVisualStyles();
      var form = new Form { Width = 760, Height = 500 };
      form.Text = "Axis1 - " + OpenEditor(axis, gdApp, form).Pages[0].PageName;
      Application.Run(form);
    }

    /// <summary>
    /// Fills the plug-in's services with new ones of the stand-in.
    /// </summary>
    public static void LoadPlugIn()
    {
      APEnvironment.OnlineMgr = Online = new OnlineManager();
      APEnvironment.LanguageModelMgr = LanguageModels = new LanguageModelManager(Online);
      APEnvironment.ObjectMgr = Objects = new ObjectManager();
    }

    /// <summary>
    /// Opens the drive editor on connector 0 of the device in a frame, and puts its page on the form.
    /// </summary>
    public static SoftMotionDriveEditor OpenEditor(Device device, Guid gdApp, Form form)
    {
      var frame = new ConnectorEditorFrame(device, gdApp);
      var editor = new SoftMotionDriveEditor(frame, 0);
      frame.Editor = editor;
      editor.Pages[0].Control.Dock = DockStyle.Fill;
      form.Controls.Add(editor.Pages[0].Control);
      return editor;
    }

    /// <summary>
    /// An EtherCAT drive (connector 0) with rotary scaling 4096 increments per motor turn, gear 1:1
    /// and 360 units, and both mapping tables with room for four entries and none set; its slave
    /// connector (1) has the RxPDO entries 16#6040:0 and 16#607A:0 and the TxPDO entries 16#6041:0
    /// and 16#6064:0.
    /// </summary>
    public static Device CreateAxis(Guid gdBusTask)
    {
      var drive = new ParameterSet
      {
        new Parameter(DeviceParameter.SCALINGINCS, "4096"),
        new Parameter(DeviceParameter.SCALINGMOTORTURNS1, "1"),
        new Parameter(DeviceParameter.SCALINGMOTORTURNS2, "1"),
        new Parameter(DeviceParameter.SCALINGGEAROUTPUT1, "1"),
        new Parameter(DeviceParameter.SCALINGGEAROUTPUT2, "1"),
        new Parameter(DeviceParameter.SCALINGUNITS, "360"),
        new Parameter(DeviceParameter.INVERTDIRECTION, "FALSE"),
        new Parameter(DeviceParameter.ISLINEARMOTOR, "FALSE"),
      };
      foreach (uint uiBase in new[] { SMConstants.ETC_MAPNUMBEROFINPUTS, SMConstants.ETC_MAPNUMBEROFOUTPUTS })
      {
        drive.Add(new Parameter(uiBase, "0"));
        for (uint i = 1; i <= 4; i++)
        {
          drive.Add(new Parameter(uiBase + i));
        }
      }
      var slave = new ParameterSet();
      AddPdo(slave, SMConstants.ETC_RXPDO_INFOENTRIES, SMConstants.ETC_RXPDO_ENTRIES, "16#6040", "16", "16#607A", "32");
      AddPdo(slave, SMConstants.ETC_TXPDO_INFOENTRIES, SMConstants.ETC_TXPDO_ENTRIES, "16#6041", "16", "16#6064", "32");
      return new Device(gdBusTask, new Connector(0, SMConstants.SM_DRIVE_ETHERCAT, drive),
        new Connector(1, (int)SMConstants.ETC_SLAVE_MODULE_TYPE, slave));
    }

    /// <summary>
    /// The first PDO at the bases, with one entry (subindex 0) for each pair of index and size.
    /// </summary>
    static void AddPdo(ParameterSet ps, uint uiInfoBase, uint uiEntryBase, params string[] indexAndSize)
    {
      ps.Add(new Parameter(uiInfoBase) { [SMConstants.ETC_PARAMETER_PDO_NUMBEROFENTRIES] = (indexAndSize.Length / 2).ToString() });
      for (int j = 0; j < indexAndSize.Length / 2; j++)
      {
        ps.Add(new Parameter(uiEntryBase + (uint)j)
        {
          [SMConstants.ETC_PARAMETER_ENTRY_INDEX] = indexAndSize[2 * j],
          [SMConstants.ETC_PARAMETER_ENTRY_SUBINDEX] = "0",
          [SMConstants.ETC_PARAMETER_ENTRY_SIZE] = indexAndSize[2 * j + 1],
        });
      }
    }
  }
}
