using System;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// The SoftMotion drive editor. The IDE creates it for a drive's connector and shows its pages in
  /// the frame; the frame calls Reload after the drive changed.
  /// </summary>
  public class SoftMotionDriveEditor : IConnectorEditor, ISMDeviceContext
  {
    private readonly IConnectorEditorFrame m_frame;
    private readonly int m_nConnectorId;
    private readonly ISMEditorPage[] m_pages;

    public SoftMotionDriveEditor(IConnectorEditorFrame frame, int nConnectorId)
    {
      m_frame = frame;
      m_nConnectorId = nConnectorId;
      m_pages = new ISMEditorPage[] { new ScalingMappingPage(this) };
      Reload();
    }

    public IEditorPage[] Pages
    {
      get { return m_pages; }
    }

    public void Reload()
    {
      foreach (ISMEditorPage page in m_pages)
      {
        page.ReadParams();
      }
    }

    public IConnector GetConnector(bool bToModify)
    {
      return m_frame.GetConnector(m_nConnectorId, bToModify);
    }

    public IDeviceObject GetDevice(bool bToModify)
    {
      return m_frame.GetAssociatedDeviceObject(bToModify);
    }

    public Guid GetAppGuid()
    {
      return m_frame.ApplicationGuid;
    }

    public IConnectorEditorFrame GetConnectorEditorFrame()
    {
      return m_frame;
    }
  }
}
