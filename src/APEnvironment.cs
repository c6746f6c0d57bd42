using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// The services of the IDE, filled in by the host when it loads the plug-in, and the plug-in's own
  /// mapping service.
  /// </summary>
  public static class APEnvironment
  {
    public static IObjectManager ObjectMgr { get; set; }
    public static ILanguageModelManager LanguageModelMgr { get; set; }
    public static IOnlineManager OnlineMgr { get; set; }
    internal static readonly StaticSoftMotionEditor StaticSoftMotionEditor = new StaticSoftMotionEditor();
  }
}
