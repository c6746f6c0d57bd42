using System;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// What the editor pages need of the drive they edit.
  /// </summary>
  interface ISMDeviceContext
  {
    /// <summary>
    /// The drive's connector; bToModify asks for one that may be written.
    /// </summary>
    IConnector GetConnector(bool bToModify);
    IDeviceObject GetDevice(bool bToModify);
    Guid GetAppGuid();
    IConnectorEditorFrame GetConnectorEditorFrame();
  }

  /// <summary>
  /// A page of the SoftMotion drive editor.
  /// </summary>
  interface ISMEditorPage : IEditorPage
  {
    /// <summary>
    /// Shows the drive's parameters anew.
    /// </summary>
    void ReadParams();
    void BeforeLogin();
    void AfterLogin();
    void BeforeLogout();
  }

  delegate IConnector GetConnectorT(bool bToModify);
}
