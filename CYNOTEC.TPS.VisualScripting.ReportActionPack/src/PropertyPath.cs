/*
 * Resolves a chain of reflected members that starts at a root type and reads that chain on a live
 * object to produce a display string plus a unit label. Two static caches map each root type, and
 * each member step, to the steps that may follow it. They are filled lazily by reflection a level
 * ahead as paths are built or browsed, so a picker can offer the next step. GetFormattedValue
 * walks the path and records the most recent plan, image and beam it passes, so that leaf
 * formatting can apply coordinate, angle and precision conversions that depend on them. Values
 * that cannot be shown come back as an empty FormattedValue. The path persists as a root type name
 * and a list of step names.
 */
namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Reflection;
  using System.Text;

  using CYNOTEC.TPS.Common.Model.API;
  using CYNOTEC.TPS.Common.Model.Types;

  /// <summary>
  /// The serialized state is the root type and the step list; parent plan, image and beam are
  /// transient context rebuilt by every GetFormattedValue call.
  /// </summary>
  [Serializable]
  public class PropertyPath
  {
    /// <summary>
    /// Shared by all instances and never cleared; for each root type it holds that type's
    /// non-indexed public properties and its public fields, wrapped as steps.
    /// </summary>
    private static Dictionary<Type, PropertyInfoEx[]> sm_rootTypeProperties = new Dictionary<Type, PropertyInfoEx[]>();
    /// <summary>
    /// Maps a step to the steps that may follow it, so lookups depend on how PropertyInfoEx behaves
    /// as a dictionary key.
    /// </summary>
    private static Dictionary<PropertyInfoEx, PropertyInfoEx[]> sm_propertyDictionary = new Dictionary<PropertyInfoEx, PropertyInfoEx[]>();
    private Type m_rootType = typeof(object);
    /// <summary>
    /// Ordered steps; a step carrying AdditionalOperation picks an element out of the current
    /// collection instead of reading a member.
    /// </summary>
    private List<PropertyInfoEx> m_path = new List<PropertyInfoEx>();

    /// <summary>
    /// Set only during a walk in GetFormattedValue and marked NonSerialized, so context from one
    /// object never travels with the path.
    /// </summary>
    [NonSerialized]
    private PlanSetup m_parentPlan;
    [NonSerialized]
    private Image m_parentImage;
    [NonSerialized]
    private Beam m_parentBeam;

    /// <summary>
    /// Decimal places for MU when the treatment unit defines no MU precision.
    /// </summary>
    private const int m_defaultMUPrecision = 1;
    /// <summary>
    /// Decimal places for angle limits whose Precision has no value.
    /// </summary>
    private const int m_defaultOperatingLimitPrecision= 2;
    /// <summary>
    /// Unit label for leaf position output, whose numbers are printed without conversion.
    /// </summary>
    private const string MsVectorUnit = "mm";

    /// <summary>
    /// Display text paired with a unit label; the one-argument constructor gives an empty unit,
    /// while default(FormattedValue) leaves both fields null.
    /// </summary>
    public struct FormattedValue
    {
      public FormattedValue(string value, string unit)
      {
        m_value = value;
        m_unit = unit;
      }

      public FormattedValue(string value)
      {
        m_value = value;
        m_unit = string.Empty;
      }

      public string Value
      {
        get
        {
          return m_value;
        }
      }

      public string Unit
      {
        get
        {
          return m_unit;
        }
      }

      private string m_value;
      private string m_unit;
    }

    /// <summary>
    /// Values are tested with == and not as flags, so a combined value 3 matches neither test in
    /// Filter and filters like ReturnAll.
    /// </summary>
    public enum SearchFilter
    {
      ReturnAll = 0, // enumerate all properties that are availiable for path
      RemoveSimpleTypes = 1, // do not enumerate leaf properties that are simple types like double, int, string, etc
      RemoveCollections = 2, // do not enumerate properties that are collections eleemnts like children of plan.astract
    }

 
    /// <summary>
    /// Used for serialization; RootTypeName must be set before Properties, because step names are
    /// resolved against the root type current at that moment.
    /// </summary>
    public PropertyPath()
    {
    }

    /// <summary>
    /// Primes the caches for the root type without building any path.
    /// </summary>
    public PropertyPath(Type rootType)
    {
      m_rootType = rootType;
      InitPropertyDictionaryForRootType();
    }

    /// <summary>
    /// Names are split on '.', e.g. "StructureSet.Image" becomes two steps; resolution stops at the
    /// first unknown name and keeps the valid prefix.
    /// </summary>
    public PropertyPath(Type rootType, string propertyInfoString)
    {
      m_rootType = rootType;
      DeserializePathFromStringFormat(propertyInfoString.Split('.'));
    }

    /// <summary>
    /// Steps are taken as given, with no check against the root type and no cache priming.
    /// </summary>
    public PropertyPath(Type rootType, IEnumerable<PropertyInfoEx> propertyInfos)
    {
      m_rootType = rootType;
      m_path = propertyInfos.ToList();
    }

    public PropertyPath(Type rootType, IEnumerable<string> stringPath)
    {
      m_rootType = rootType;
      DeserializePathFromStringFormat(stringPath);
    }

    /// <summary>
    /// A plan also supplies the image of its structure set, so a plan step alone gives image
    /// context.
    /// </summary>
    private void SetParentPlan(PlanSetup ps)
    {
      m_parentPlan = ps;
      SetParentImage(ps.StructureSet != null ? ps.StructureSet.Image : null);
    }

    private void SetParentImage(Image image)
    {
      m_parentImage = image;
    }

    /// <summary>
    /// A beam sets its plan too, and through the plan the image, so one beam gives all three
    /// parents.
    /// </summary>
    private void SetParentBeam(Beam beam)
    {
      m_parentBeam = beam;
      SetParentPlan(beam.Plan);
    }

    /// <summary>
    /// For a path ControlPoints, ControlPoints with First(), GantryAngle on a beam: the collection
    /// is read, its first element is picked, and the current object being a control point then sets
    /// the beam context before GantryAngle is read and formatted.
    /// </summary>
    public FormattedValue GetFormattedValue(object rootObject)
    {
      if(m_path.Any() == false)
      {
        return new FormattedValue(string.Empty);
      }

      // The parent fields persist on the instance between calls, so they are cleared before each
      // walk; otherwise a beam from an earlier root could steer formatting of this one.
      var currObj = rootObject;

      // reset parents
      m_parentPlan = null; 
      m_parentImage = null;
      m_parentBeam = null;

      // Tracks only member-reading steps; if the path ends in a First() or Last() step, formatting
      // uses the metadata and name of the collection member read before it.
      PropertyInfoEx lastProperty = null;
      
      foreach (var pinfo in m_path)
      {
        // A null midway through the path gives an empty result; a null final value is handled in
        // FormatValue.
        if(currObj == null)
        {
          return new FormattedValue(string.Empty);
        }

        // update parent links
        if(currObj is PlanSetup)
        {
          SetParentPlan(currObj as PlanSetup);
        }

        if (currObj is Image)
        {
          SetParentImage(currObj as Image);
        }

        if (currObj is StructureSet)
        {
          SetParentImage((currObj as StructureSet).Image);
        }

        if (currObj is Beam)
        {
          SetParentBeam(currObj as Beam);
        }

        // A control point sets the full context through its beam, so an angle read straight from a
        // control point still finds the beam's treatment unit.
        if (currObj is ControlPoint)
        {
          SetParentBeam((currObj as ControlPoint).Beam);
        }
        
        if(pinfo.AdditionalOperation != null)
        {

          // Only these two operations are recognized; an empty collection yields null, which ends
          // the walk with an empty result.
          if (pinfo.AdditionalOperation == "First()")
          {
            currObj = (currObj as IEnumerable).Cast<object>().FirstOrDefault();
          }
          else if (pinfo.AdditionalOperation == "Last()")
          {
            currObj = (currObj as IEnumerable).Cast<object>().LastOrDefault();
          }
          else
          {
            return new FormattedValue(string.Empty);
          }
        }
        else
        {
          currObj = pinfo.GetValue(currObj);
          lastProperty = pinfo;
        }
      }

     // Formatting depends on the last member step and on whichever parents the walk set.
     return FormatValue(lastProperty, currObj);

    }

    /// <summary>
    /// Each component is scaled by 0.1, e.g. (105, -20, 0) mm becomes (10.5, -2, 0) cm.
    /// </summary>
    private static VVector MMtoCM(VVector v)
    {
      return new VVector(MMtoCM(v.x), MMtoCM(v.y), MMtoCM(v.z));
    }

    private static double MMtoCM(double v)
    {
      return 0.1 * v;
    }

    /// <summary>
    /// Text is produced only when metadata is found with a known unit, every parent it requires is
    /// present and an image exists; the vector is then mapped into the image's user coordinates
    /// with the plan passed along, converted to cm and rounded to two places.
    /// </summary>
    private FormattedValue FormatVVector(VVector v, PropertyInfoEx pinfo)
    {
      var propMeta = PropertyMetadata.FindFromPropertyList(pinfo);

      double nDigits = 1;

      var transformedVector = v;

      if (propMeta == null)
      {
        return new FormattedValue(string.Empty);

      }

      if (propMeta.PropertyUnit == PropertyUnit.Unknown)
      {
        return new FormattedValue(string.Empty);
      }

      if (propMeta.RequiresPlan && m_parentPlan == null )
      {
        return new FormattedValue(string.Empty);
      }

      if(propMeta.RequiresImage && m_parentImage == null)
      {
        return new FormattedValue(string.Empty);
      }
      
      if(propMeta.RequiresBeam && m_parentBeam == null)
      {
        return new FormattedValue(string.Empty);
      }

      // Without an image the vector stays blank, even when the metadata asks for no image.
      if (m_parentImage != null)
      {
        // respect UserOrigin transformation
        transformedVector = MMtoCM(m_parentImage.DicomToUser(v, m_parentPlan));

        nDigits = 2; // see IsoCenter view in eclipse

        var xRounded = GetRounded(transformedVector.x, nDigits);
        var yRounded = GetRounded(transformedVector.y, nDigits);
        var zRounded = GetRounded(transformedVector.z, nDigits);

        // E.g. user coordinates (123.456, 0, -7.05) mm give "x: 12.35 y: 0.00 z: -0.71" in cm,
        // formatted with the current culture.
        return new FormattedValue(string.Format(CultureInfo.CurrentCulture, "x: {0} y: {1} z: {2}", xRounded, yRounded, zRounded), "cm");
      }


      return new FormattedValue(string.Empty);
    }

    /// <summary>
    /// Only members whose name contains "JawPositions" are shown, and only with a beam, which
    /// converts the rectangle to its user string.
    /// </summary>
    private static FormattedValue FormatVRect(VRect<double> v, Beam beam, PropertyInfoEx pinfo)
    {
      if(beam != null)
      {
        if(pinfo.Name.Contains("JawPositions"))
        {
          return new FormattedValue(beam.JawPositionsToUserString(v), "cm");
        }
      }

      return new FormattedValue(string.Empty);

    }

    /// <summary>
    /// Dispatches on the exact runtime type in a fixed order; data objects are tested before
    /// IEnumerable, so an enumerable data object shows its Id, and string is excluded from the
    /// collection branch.
    /// </summary>
    private FormattedValue FormatValue(PropertyInfoEx pinfo, object value)
    {
      if (value == null)
      {
        return new FormattedValue(string.Empty);
      }

      var t = value.GetType();

      if (t == typeof(MetersetValue))
      {
        var ms = (MetersetValue)value;

        // Precision comes from the beam's treatment unit MU limit when it is defined, otherwise 1;
        // e.g. 123.456 with precision 1 prints as "123.5" followed by the meterset unit.
        var prec = m_defaultMUPrecision;
        if (m_parentBeam.TreatmentUnit.OperatingLimits.MU != null)
        {
          if(m_parentBeam.TreatmentUnit.OperatingLimits.MU.Precision != null)
          {
            prec = m_parentBeam.TreatmentUnit.OperatingLimits.MU.Precision.Value;
          }
        }

        return new FormattedValue(string.Format("{0} {1}", GetRounded(ms.Value, prec), ms.Unit), ms.Unit.ToString());
      }

      if (t== typeof(VVector))
      {
        return FormatVVector((VVector)value, pinfo);
      }

      if (t == typeof(VRect<double>))
      {
        return FormatVRect((VRect<double>)value, this.m_parentBeam, pinfo);
      }

      // Each column i becomes one line numbered from 1 with its row 0 and row 1 values, e.g.
      // "1:[-5 5] ", in mm; other float[,] members come back empty.
      if (t == typeof(float[,]))
      {
        //float[,] assuming leaf positions
        if (pinfo.Name.Contains("LeafPositions"))
        {
          var arr = (float[,])value;

          StringBuilder sb = new StringBuilder();

          for (int i = 0; i <= arr.GetUpperBound(1); i++)
          {
            sb.AppendFormat(CultureInfo.CurrentCulture, "{0}:[{1} {2}] ", i + 1, arr[0, i], arr[1, i]).AppendLine();
          }

          return new FormattedValue(sb.ToString(), MsVectorUnit);
        }

        return new FormattedValue(string.Empty);
      }

      // A data object is shown only by its Id.
      if (typeof(ApiDataObject).IsAssignableFrom(t))
      {
        var apiDO = value as ApiDataObject;
        return new FormattedValue(apiDO != null ? apiDO.Id : string.Empty);
      }

      // Strings are excluded here because they enumerate as characters.
      if (t != typeof(string) && typeof(IEnumerable).IsAssignableFrom(t))
      {
        return FormatIEnumerable(pinfo, value as IEnumerable);
      }

      // Float values are widened to double so both types share one formatting path.
      if(t == typeof(double) || t == typeof(float) )
      {
        return FormatDoubleOrFloat(pinfo, Convert.ToDouble(value));
      }

      // otherwise would get too long but better than nothing
      return new FormattedValue(value.ToString());
    }

    /// <summary>
    /// Data object Ids are each followed by a space and strings by a newline; other element types
    /// are skipped, so a collection of numbers yields an empty string.
    /// </summary>
    private FormattedValue FormatIEnumerable(PropertyInfoEx pinfo, IEnumerable ienumerable)
    {
      if (ienumerable == null)
      {
        return new FormattedValue(string.Empty);
      }

      var result = new StringBuilder();

      foreach (var item in ienumerable)
      {
        if (item is ApiDataObject)
        {
          result.Append((item as ApiDataObject).Id + " ");
        }
        else if (item is string)
        {
          result.Append((item as string) + "\n");
        }
      }

      return new FormattedValue(result.ToString());
    }

    /// <summary>
    /// The limit's precision builds a fixed-point format, e.g. precision 1 gives "F1" and 90.04
    /// prints as "90.0"; a null limit gives the raw number with "?".
    /// </summary>
    private FormattedValue FormatOperatingLimitValue(double value, TreatmentUnitOperatingLimit limit)
    {
      if (limit != null)
      {
        var format = "F" + limit.Precision.GetValueOrDefault(m_defaultOperatingLimitPrecision).ToString();
        return new FormattedValue(value.ToString(format), limit.UnitString);
      }
      else
      {
        // not showing full floating point representation because of user view concerns, even though editing field has full floating point
        return new FormattedValue(value.ToString(), "?");
      }
    }

    /// <summary>
    /// Checks run in order: metadata lookup, the own-namespace test, required parents, the angle
    /// names, mm conversion, then the unit switch; the first check that applies decides the result.
    /// </summary>
    private FormattedValue FormatDoubleOrFloat(PropertyInfoEx pinfo,double value)
    {
      // show "same" margins in cm without additional operations and without having to display in margin into the ValueProperty
      bool CYNOTECTypes = pinfo.PropertyInfo.DeclaringType.Namespace.Contains("CYNOTEC.TPS");
      // Without metadata, members declared in this code's namespace family are blanked, while
      // members of other types print raw with "?".
      var propMeta = PropertyMetadata.FindFromPropertyList(pinfo);


      if(propMeta == null)
      {
        if (CYNOTECTypes)
        {
          return new FormattedValue(string.Empty);
        }
        else        
        {
          // not showing full floating point representation because of user view concerns, even though editing field has full floating point
          return new FormattedValue(value.ToString(), "?");
        }
      }

      if (CYNOTECTypes && propMeta.PropertyUnit == PropertyUnit.Unknown)
      {
        return new FormattedValue(string.Empty);
      }

      if (propMeta.RequiresPlan && m_parentPlan == null)
      {
        return new FormattedValue(string.Empty);
      }

      if (propMeta.RequiresImage && m_parentImage == null)
      {
        return new FormattedValue(string.Empty);
      }

      if (propMeta.RequiresBeam && m_parentBeam == null)
      {
        return new FormattedValue(string.Empty);
      }

      #region explicit conversions for some types that are ptoqerty unit sensitive

      // they need beam, so no other checks here
      if (pinfo.Name.Contains("CollimatorAngle"))
      {
        // Name tests use substring matching; the beam converts the raw angle to the user scale,
        // and the unit's matching operating limit gives precision and label.
        return FormatOperatingLimitValue(m_parentBeam.CollimatorAngleToUser(value), m_parentBeam.TreatmentUnit.OperatingLimits.CollimatorAngle); 
      }

      if (pinfo.Name.Contains("GantryAngle"))
      {
        return FormatOperatingLimitValue(m_parentBeam.GantryAngleToUser(value), m_parentBeam.TreatmentUnit.OperatingLimits.GantryAngle);
      }

      if (pinfo.Name.Contains("PatientSupportAngle"))
      {
        return FormatOperatingLimitValue(m_parentBeam.PatientSupportAngleToUser(value), m_parentBeam.TreatmentUnit.OperatingLimits.PatientSupportAngle);
      }
      #endregion

      // E.g. 15 mm with precision 1 gives "1.5" with "cm".
      if (propMeta.PropertyUnit == PropertyUnit.Mm)
      {
        return new FormattedValue(GetRounded(MMtoCM((double)value), propMeta.Precision).ToString(), "cm");
      }

      // translate metadata to user handable string - unit of the property
      var unit = "?";
      // Percentage holds a fraction and is scaled, e.g. 0.953 becomes 95.3 %; Percentage100 is
      // already in percent.
      switch (propMeta.PropertyUnit)
      {
        case PropertyUnit.Unknown:
          unit = "?";
          break;
        // Unreachable, since Mm returns above; the throw guards that rule if the earlier branch
        // changes.
        case PropertyUnit.Mm: //explicitly handled up here -1
          throw new ApplicationException("Internal error: unexpected PropertyUnit.Mm");
        case PropertyUnit.Factor:
          unit = string.Empty;
          break;
        case PropertyUnit.Percentage:
          unit = "%";
          value = value * 100.0;
          break;
        case PropertyUnit.Percentage100:
          unit = "%";
          break;
        case PropertyUnit.Degree:
          unit = "deg";
          break;
        case PropertyUnit.Cm3:
          unit = "cm3";
          break;
        case PropertyUnit.Seconds:
          unit = "sec";
          break;
        case PropertyUnit.Megavolts:
          unit = "MeV";
          break;
        case PropertyUnit.AirKermaStrength:
          unit = "cGy*cm^2/h";
          break;
        // An enum member not listed here throws instead of printing with a wrong unit.
        default:
          throw new ApplicationException("Internal error: unexpected PropertyUnit value");
      }

      return new FormattedValue(GetRounded(value, propMeta.Precision).ToString(), unit);

    }

    /// <summary>
    /// Rounds half away from zero by scaling, e.g. 2.345 at 2 places: 234.5, which may be stored as
    /// 234.4999…, plus 0.5 and epsilon floors to 235, giving "2.35"; negatives mirror this, so
    /// -2.345 gives "-2.35".
    /// </summary>
    private static string GetRounded(double x, double nPlaces)
    {
      var power = Math.Pow(10.0, nPlaces);
      const double epsilon = 1.0e-10; // epsilon needed to prevent round to even behavior of IEEE 754 if border is not double exact

      if(x > 0.0 )
      {
        x = Math.Floor(x * power + 0.5 + epsilon) / power;
      }
      else if(x < 0.0)
      {
        x = -Math.Floor(-x * power + 0.5 + epsilon) / power;
      }
      else
      {
        // Zero and NaN both reach this branch, so NaN prints as zero and negative zero prints
        // without a sign.
        x = 0.0;
      }

      // nPlaces is a double, so a whole value such as 2 gives the format "F2"; the text uses the
      // current culture.
      var fmt = "F" + nPlaces.ToString();
      return x.ToString(fmt);
    }

    /// <summary>
    /// Own-namespace double and float members without usable metadata are dropped under every
    /// filter, so the picker never offers a number that would format blank.
    /// </summary>
    private static IEnumerable<PropertyInfoEx> Filter(PropertyInfoEx parent, IEnumerable<PropertyInfoEx> list, SearchFilter filter)
    {
      var result = new List<PropertyInfoEx>();

      foreach (var pinfo in list)
      {
        var type = pinfo.PropertyType;

        // has difference in property list if image is registered and refrenced (eg. target volume) and for assembly filtering
        if (type == typeof(double) || type == typeof(float))
        {
          bool propertyFromCynotec = pinfo.PropertyInfo.DeclaringType.Namespace.Contains("CYNOTEC.TPS");

          // need to filter out float properties that do not have actual value
          // these are currently implemented as CYNOTEC.TPS float, double and EclCoord
          var propMeta = PropertyMetadata.FindFromPropertyList(pinfo);

          if (propertyFromCynotec && (propMeta == null || propMeta.PropertyUnit == PropertyUnit.Unknown))
          {
            continue;
          }
        }

        // need to add compound type filter
        if( filter == SearchFilter.RemoveSimpleTypes && ( type.IsPrimitive | type.IsEnum | type == typeof(string) | type == typeof(DateTime) | type == typeof(VVector)))
        {
          //exclude all vims simple types from serach
          continue;
        }

        // Under a collection-typed parent only the First() and Last() steps survive, so a path
        // cannot read a member straight off a collection.
        if( filter==  SearchFilter.RemoveCollections && parent != null && typeof(IEnumerable).IsAssignableFrom(parent.PropertyType) && pinfo.AdditionalOperation == null)
        {
          // do not return original collections, only fitered operations (first, last)
          continue;
        }

        result.Add(pinfo);
      }
      return result; 
    }

    /// <summary>
    /// Only root types already primed by a constructor or by deserialization are known; any other
    /// type returns empty. Results are sorted by name.
    /// </summary>
    public static IEnumerable<PropertyInfoEx> GetAvailableProperties(Type rootType, SearchFilter filter)
    {
      if (sm_rootTypeProperties.ContainsKey(rootType))
      {
        return Filter(null, sm_rootTypeProperties[rootType].OrderBy(t => t.Name), filter);
      }
      else
      {
        return Enumerable.Empty<PropertyInfoEx>();
      }
    }

    /// <summary>
    /// Primes the step and one level of its children before the lookup; indexed members, and
    /// string, DateTime or nullable types, get no entry and return empty.
    /// </summary>
    public static IEnumerable<PropertyInfoEx> GetAvailableProperties(PropertyInfoEx pinfo, SearchFilter filter)
    {
      UpdatePropertyDictionary(pinfo, true);

      if (sm_propertyDictionary.ContainsKey(pinfo))
      {
        return Filter(pinfo, sm_propertyDictionary[pinfo].OrderBy(t => t.Name), filter);
      }
      else
      {
        return Enumerable.Empty<PropertyInfoEx>();
      }
    }

    /// <summary>
    /// The first name is matched among the root's members and each later name among the children of
    /// the previous step; matches are appended to m_path, which is not cleared first.
    /// </summary>
    private void DeserializePathFromStringFormat(IEnumerable<string> stringPath)
    {
      InitPropertyDictionaryForRootType();

      if (stringPath != null && stringPath.Any())
      {
        PropertyInfoEx first = sm_rootTypeProperties[m_rootType].Where(p => p.Name == stringPath.First()).SingleOrDefault();

        if (first != null)
        {
          m_path.Add(first);

          // Each matched step's children are primed before the next name is looked up under it.
          UpdatePropertyDictionary(first, true);
          for (int i = 1; i < stringPath.Count(); i++)
          {
            string current = stringPath.ElementAt(i);

            PropertyInfoEx info = sm_propertyDictionary[m_path[i - 1]].Where(p => p.Name == current).SingleOrDefault();
            if (info == null)
            {
              break;
            }

            m_path.Add(info);
            UpdatePropertyDictionary(info, true);
          }
        }
      }
    }

    /// <summary>
    /// A collection root lists its element type's members, e.g. List&lt;Beam&gt; lists Beam
    /// members; indexed properties are skipped, and entries are added for the root's members and
    /// for their children.
    /// </summary>
    private void InitPropertyDictionaryForRootType()
    {
      if (m_rootType == null)
      {
        m_rootType = typeof(object); // default root
      }

      if (!sm_rootTypeProperties.ContainsKey(m_rootType))
      {
        var propertyInfos = GetGenericTypeIfIEnumerable(m_rootType).GetProperties();
        var fieldInfos = GetGenericTypeIfIEnumerable(m_rootType).GetFields();
        var list = new List<PropertyInfoEx>();
        foreach (var p in propertyInfos)
        {
          if (p.GetIndexParameters().Any() == false)
          {
            list.Add(new PropertyInfoEx(p));
          }
        }

        foreach (var f in fieldInfos)
        {
          list.Add(new PropertyInfoEx(f));
        }

        sm_rootTypeProperties.Add(m_rootType, list.ToArray());
        UpdatePropertyDictionary(list, true);
      }
    }

    /// <summary>
    /// E.g. List&lt;Beam&gt; or Beam[] gives Beam; a type with no single-argument generic
    /// enumerable interface is returned unchanged. The first element type found is used.
    /// </summary>
    public static Type GetGenericTypeIfIEnumerable(Type type)
    {
      // get generic ienumerable type or if there are multiple interfaces get last in list
      var t = type;
      var interfaceParams = GetParameterTypesOfImplementedIEnumerableInterfaces(type);

      if (interfaceParams.Any())
      {
        // something wrong here, need best fit, not first
        t = interfaceParams.First();
      }

      return t;
    }

    private static void UpdatePropertyDictionary(IEnumerable<PropertyInfoEx> propertyInfos, bool recurse)
    {
      foreach (var pinfo in propertyInfos)
      {
        UpdatePropertyDictionary(pinfo, recurse);
      }
    }

    /// <summary>
    /// The entry for a step lists the properties, not fields, of its element type or own type; only
    /// ControlPoint collections also get First() and Last() copies of the step itself.
    /// </summary>
    private static void UpdatePropertyDictionary(PropertyInfoEx pinfo, bool recurse)
    {
      if (pinfo.isIndexedProperty)
      {
        // possible option would bw to disassemble path to handle indexed properties
        // have name "Item" and index for indexed properties
        // for now indexed properties are not collected in viusal script as limited getter paths 
        return;
      }

      // id ienumerable (collections and arrays)
      // those may not be ienumerables in GetDisplayableProperties (strings and nullables are blacklisted there)

      var type = GetGenericTypeIfIEnumerable(pinfo.PropertyType);
      var isIEnumerable = GetParameterTypesOfImplementedIEnumerableInterfaces(pinfo.PropertyType).Any();

      //  can be string or DateTime, special handling
      bool isNullable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);

      if (type != typeof(string) && type != typeof(DateTime) && isNullable == false)
      {
        // iterate all properties of the generic type
        // use genericly typed PropertyInfo because its will be used in getter path
        var propertyInfos = type.GetProperties();

        if (propertyInfos != null)
        {
          var displayablePropertyInfos = propertyInfos.Select(p => new PropertyInfoEx(p)).ToList();

          // edge case for Icollection virtual properties from eplipse
          // add additional operations("First": for first element in collection, "Last": ... )

          if (isIEnumerable)
          {
            if (type == typeof(ControlPoint)) // add additional "Last" and "First" opeartions for control points
            {
              // first entry is drop down filed in UI and is DisplayName in send params
              var pinfoFirst = new PropertyInfoEx(pinfo) { AdditionalOperation = "First()" };
              var pinfoLast = new PropertyInfoEx(pinfo) { AdditionalOperation = "Last()" };

              displayablePropertyInfos.Add(pinfoFirst);
              displayablePropertyInfos.Add(pinfoLast);
            }
          }

          // The first registration wins, so later calls never replace a step's child list.
          if(!sm_propertyDictionary.ContainsKey(pinfo))
          {
            sm_propertyDictionary.Add(pinfo, displayablePropertyInfos.ToArray());
          }

          if (recurse)
          {
            // With recurse false the children register their own children but go no deeper.
            UpdatePropertyDictionary(displayablePropertyInfos, false); // only one level because this will cause too long lists
          }
        }
      }
    }

    /// <summary>
    /// E.g. Dictionary&lt;K,V&gt; gives KeyValuePair&lt;K,V&gt;; List&lt;T&gt; gives T once for
    /// each generic interface it implements, and a type that is itself IEnumerable&lt;T&gt; is
    /// added because FindInterfaces does not return the type itself.
    /// </summary>
    private static IEnumerable<Type> GetParameterTypesOfImplementedIEnumerableInterfaces(Type inputType)
    {
      // string (special case)
      // HashTable, ... (do not have generic parameters, so cannot specify property path)
      // array (handled however calling GetUnderlyingSystemType on array type do not work)

      if(inputType == typeof(string))
      {
        return new List<Type>();
      }

      var interfaces = inputType.FindInterfaces((t, o) => IsGenericIEnumerable(t), null).ToList();

      if (IsGenericIEnumerable(inputType))
      {
        interfaces.Add(inputType);
      }

      // get number of element type of container types containing <elt type>
      return interfaces.Select(t => t.GetGenericArguments().First());
    }

    public static bool IsIEnumerable(Type type) // hide from UI
    {
      return GetParameterTypesOfImplementedIEnumerableInterfaces(type).Any();
    }

    /// <summary>
    /// Requires exactly one generic argument and assignability to non-generic IEnumerable.
    /// </summary>
    private static bool IsGenericIEnumerable(Type type)
    {
      return typeof(IEnumerable).IsAssignableFrom(type) && type.IsGenericType && type.GetGenericArguments().Count() == 1;
    }

    /// <summary>
    /// The assembly-qualified name round-trips the root type; an unresolvable name gives null,
    /// which the next deserialization replaces with object.
    /// </summary>
    public string RootTypeName
    {
      get { return m_rootType.AssemblyQualifiedName; }
      set { m_rootType = Type.GetType(value); }
    }

    /// <summary>
    /// The getter returns step names only; the setter resolves names against the current root type
    /// and appends them.
    /// </summary>
    public string[] Properties
    {
      get
      {
        List<string> list = new List<string>();
        foreach (PropertyInfoEx pi in m_path)
          list.Add(pi.Name);

        return list.ToArray();
      }
      set
      {
        DeserializePathFromStringFormat(value);
      }
    }

    public Type RootType
    {
      get { return m_rootType; }
    }

  }
}
