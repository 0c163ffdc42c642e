using System;
using System.Reflection;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// A property or field on a property path, or a First()/Last() step over the collection it holds.
  /// Two instances are equal when they name the same member and the same step.
  /// </summary>
  [Serializable]
  public class PropertyInfoEx
  {
    public PropertyInfoEx(PropertyInfo propertyInfo)
    {
      PropertyInfo = propertyInfo;
    }

    public PropertyInfoEx(FieldInfo fieldInfo)
    {
      PropertyInfo = fieldInfo;
    }

    public PropertyInfoEx(PropertyInfoEx other)
    {
      PropertyInfo = other.PropertyInfo;
      AdditionalOperation = other.AdditionalOperation;
    }

    public MemberInfo PropertyInfo { get; private set; }

    public string AdditionalOperation { get; set; }

    public string Name => AdditionalOperation ?? PropertyInfo.Name;

    public Type PropertyType => (PropertyInfo as PropertyInfo)?.PropertyType ?? ((FieldInfo)PropertyInfo).FieldType;

    public bool IsTypeIEnumerable => PropertyPath.IsIEnumerable(PropertyType);

    public bool isIndexedProperty => (PropertyInfo as PropertyInfo)?.GetIndexParameters().Length > 0;

    public object GetValue(object obj) =>
      PropertyInfo is PropertyInfo p ? p.GetValue(obj, null) : ((FieldInfo)PropertyInfo).GetValue(obj);

    public override bool Equals(object obj) =>
      obj is PropertyInfoEx other && Equals(PropertyInfo, other.PropertyInfo) && AdditionalOperation == other.AdditionalOperation;

    public override int GetHashCode() => PropertyInfo.GetHashCode() ^ (AdditionalOperation?.GetHashCode() ?? 0);

    public override string ToString() => Name;
  }

  /// <summary>
  /// An item that ToReport can place in a report section.
  /// </summary>
  public interface IReportSectionItem
  {
  }
}
