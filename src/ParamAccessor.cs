using System;
using System.Globalization;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{
  /// <summary>
  /// Reads and writes the values of a parameter set. Values are IEC literals such as "4096" or
  /// "TRUE".
  /// </summary>
  class ParamAccessor
  {
    private readonly IParameterSet m_ps;

    public ParamAccessor(IParameterSet ps)
    {
      m_ps = ps;
    }

    public bool IsWritable(uint uiId)
    {
      IParameter param = m_ps.GetParameter(uiId);
      return param != null && param.IsWritable;
    }

    public static bool ToBool(object o)
    {
      return o != null && bool.TryParse(o.ToString().Trim(), out bool b) && b;
    }

    /// <summary>
    /// Null gives 0.
    /// </summary>
    public static long ToLong(object o)
    {
      return Convert.ToInt64(o, CultureInfo.InvariantCulture);
    }

    public void SetBool(uint uiId, bool b)
    {
      m_ps.GetParameter(uiId).Value = b ? "TRUE" : "FALSE";
    }

    public void SetLong(uint uiId, long l)
    {
      m_ps.GetParameter(uiId).Value = l.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The value of the parameter, or null where it is absent.
    /// </summary>
    public object GetValue(uint uiId)
    {
      return m_ps.GetParameter(uiId)?.Value;
    }
  }
}
