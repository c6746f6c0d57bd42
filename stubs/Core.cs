// Stand-in for the IDE (ElreVia): the attributes and message type that the plug-in uses.
using System;
using System.Reflection;

namespace PELTELOR.ElreVia.Core.Components
{
  /// <summary>
  /// Identifies a plug-in assembly by its guid.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class PlugInGuidAttribute : Attribute
  {
    public PlugInGuidAttribute(string sGuid)
    {
      Guid = new Guid(sGuid);
    }

    public Guid Guid { get; }

    /// <summary>
    /// The attribute of the assembly, or null where it has none.
    /// </summary>
    public static PlugInGuidAttribute FromAssembly(Assembly assembly)
    {
      return (PlugInGuidAttribute)GetCustomAttribute(assembly, typeof(PlugInGuidAttribute));
    }
  }
}

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
  /// <summary>
  /// Names the help topic that the IDE opens for an editor page.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AssociatedOnlineHelpTopicAttribute : Attribute
  {
    public AssociatedOnlineHelpTopicAttribute(string sTopic)
    {
      Topic = sTopic;
    }

    public string Topic { get; }
  }
}

namespace PELTELOR.ElreVia.Core.Messages
{
  /// <summary>
  /// A message of the IDE's compiler.
  /// </summary>
  public interface IMessage
  {
  }
}
