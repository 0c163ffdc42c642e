/*
 * Finds display metadata for a property, such as its unit, precision and whether it needs a plan,
 * image or beam, from an XML resource embedded in the assembly. The metadata array is loaded on
 * the first lookup of a supported type and cached in a static field for all later calls.
 */
using System;
using System.Dynamic;
using System.IO;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;


namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  public class PropertyMetadata
  {
    private static PropertyMetadata[] sm_propertyMetadas = null;

    public string ClassName { get; set; }
    public string PropertyName { get; set; }
    public string PropertyType { get; set; }
    public PropertyUnit PropertyUnit { get; set; }
    public bool RequiresPlan { get; set; }
    public bool RequiresImage { get; set; }
    public bool RequiresBeam { get; set; }
    public int Precision { get; set; }

    public static PropertyMetadata FindFromPropertyList(PropertyInfoEx pinfo)
    {
      Type pType = pinfo.PropertyType;

      // Supported types
      if (pType != typeof(double) &&
          pType != typeof(float) &&
          pType != typeof(VVector))
      {
        return null;
      }

      if (sm_propertyMetadas == null)
      {
        // If no resource has this name, the stream is null and creating the XML reader throws.
        using (Stream rstm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("CYNOTEC.TPS.VisualScripting.ReportActionPack.PropertyMetadata.xml"))
        {
          sm_propertyMetadas = XmlUtils.ReadFromXmlStream<PropertyMetadata[]>(rstm);
        }
      }

      // A linear scan where the first entry matching both the declaring type's full name and the
      // property name wins.
      for (int i = 0; i < sm_propertyMetadas.Length; i++)
      {
        Type declaringType = pinfo.PropertyInfo.DeclaringType;
        PropertyMetadata pmeta = sm_propertyMetadas[i];

        if (declaringType.FullName == pmeta.ClassName &&
            pinfo.Name == pmeta.PropertyName)
        {
          return pmeta;
        }
      }

      return null;
    }
  }
}
