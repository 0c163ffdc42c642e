/*
 * Pairs a reportable property name with whether the user checked it; the parameterless constructor
 * leaves the name null and the flag false.
 */
namespace StructureDetailAP
{
    public class StructurePropertyModel
    {
        public bool bPropertyChecked { get; set; }
        public string PropertyName { get; set; }

        public StructurePropertyModel(bool _bPropertyChecked, string _propertyName)
        {
            bPropertyChecked = _bPropertyChecked;
            PropertyName = _propertyName;
        }

        public StructurePropertyModel()
        {

        }
    }
}
