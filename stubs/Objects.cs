// Stand-in for the IDE (ElreVia): its object manager, keeping a project's objects in memory.
using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.Objects
{
  public interface IMetaObjectStub
  {
    string Name { get; }
  }

  public interface IMetaObject : IMetaObjectStub
  {
    object Object { get; }
  }

  public interface IObjectManager
  {
    /// <summary>
    /// The object, or null where the project has none with that guid.
    /// </summary>
    IMetaObject GetObjectToRead(int hProject, Guid gdObject);
    IMetaObjectStub GetMetaObjectStub(int hProject, Guid gdObject);
  }

  public class ObjectManager : IObjectManager
  {
    private class MetaObject : IMetaObject
    {
      public string Name { get; set; }
      public object Object { get; set; }
    }

    private readonly Dictionary<Tuple<int, Guid>, MetaObject> m_objects = new Dictionary<Tuple<int, Guid>, MetaObject>();

    public void Add(int hProject, Guid gdObject, string sName, object obj)
    {
      m_objects[Tuple.Create(hProject, gdObject)] = new MetaObject { Name = sName, Object = obj };
    }

    public IMetaObject GetObjectToRead(int hProject, Guid gdObject)
    {
      return m_objects.TryGetValue(Tuple.Create(hProject, gdObject), out MetaObject mo) ? mo : null;
    }

    public IMetaObjectStub GetMetaObjectStub(int hProject, Guid gdObject)
    {
      return m_objects[Tuple.Create(hProject, gdObject)];
    }
  }
}
