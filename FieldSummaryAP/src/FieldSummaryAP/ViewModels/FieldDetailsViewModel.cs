/*
 * Turns a list of selectable field properties and a plan into table data. The constructor stores
 * its inputs and calls SetColWidths, which gives each selected property the next of twelve column
 * slots by setting a star width and the property name. It then calls SetFieldProperties, which
 * builds one FieldDisplayModel per beam with the names held in the slots. This order is required,
 * because GeneratePropertyList reads the slot names that SetColWidths fills. Slots that are not
 * used keep a default GridLength and a null name. More than twelve selected properties throws an
 * ApplicationException from the constructor.
 */
namespace FieldSummaryAP.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using FieldSummaryAP.Models;
    using CYNOTEC.TPS.Common.Model.API;


    public class FieldDetailsViewModel
    {
        /// <summary>
        /// When false, setup-field beams get no row.
        /// </summary>
        private bool _bSetupFields;
        /// <summary>
        /// Only entries with bSelected set become columns, in list order.
        /// </summary>
        private List<FieldSummaryModel> _fieldDetails;
        private PlanSetup _plan;

        /// <summary>
        /// The width of slot n becomes one star when the nth selected property is assigned, so all
        /// filled columns share the width equally.
        /// </summary>
        private GridLength _colWidth1;
        private GridLength _colWidth2;
        private GridLength _colWidth3;
        private GridLength _colWidth4;
        private GridLength _colWidth5;
        private GridLength _colWidth6;
        private GridLength _colWidth7;
        private GridLength _colWidth8;
        private GridLength _colWidth9;
        private GridLength _colWidth10;
        private GridLength _colWidth11;
        private GridLength _colWidth12;

        /// <summary>
        /// The property name in each slot stays null when fewer properties are selected than that
        /// slot number.
        /// </summary>
        private string _propertyName1;
        private string _propertyName2;
        private string _propertyName3;
        private string _propertyName4;
        private string _propertyName5;
        private string _propertyName6;
        private string _propertyName7;
        private string _propertyName8;
        private string _propertyName9;
        private string _propertyName10;
        private string _propertyName11;
        private string _propertyName12;

        public string Title { get; set; }

        public GridLength ColWidth1
        {
            get { return _colWidth1; }
            set { _colWidth1 = value; }
        }

        public GridLength ColWidth2
        {
            get { return _colWidth2; }
            set { _colWidth2 = value; }
        }

        public GridLength ColWidth3
        {
            get { return _colWidth3; }
            set { _colWidth3 = value; }
        }

        public GridLength ColWidth4
        {
            get { return _colWidth4; }
            set { _colWidth4 = value; }
        }

        public GridLength ColWidth5
        {
            get { return _colWidth5; }
            set { _colWidth5 = value; }
        }

        public GridLength ColWidth6
        {
            get { return _colWidth6; }
            set { _colWidth6 = value; }
        }

        public GridLength ColWidth7
        {
            get { return _colWidth7; }
            set { _colWidth7 = value; }
        }

        public GridLength ColWidth8
        {
            get { return _colWidth8; }
            set { _colWidth8 = value; }
        }

        public GridLength ColWidth9
        {
            get { return _colWidth9; }
            set { _colWidth9 = value; }
        }

        public GridLength ColWidth10
        {
            get { return _colWidth10; }
            set { _colWidth10 = value; }
        }

        public GridLength ColWidth11
        {
            get { return _colWidth11; }
            set { _colWidth11 = value; }
        }

        public GridLength ColWidth12
        {
            get { return _colWidth12; }
            set { _colWidth12 = value; }
        }

        public string PropertyName1
        {
            get { return _propertyName1; }
            set { _propertyName1 = value; }
        }

        public string PropertyName2
        {
            get { return _propertyName2; }
            set { _propertyName2 = value; }
        }

        public string PropertyName3
        {
            get { return _propertyName3; }
            set { _propertyName3 = value; }
        }

        public string PropertyName4
        {
            get { return _propertyName4; }
            set { _propertyName4 = value; }
        }

        public string PropertyName5
        {
            get { return _propertyName5; }
            set { _propertyName5 = value; }
        }

        public string PropertyName6
        {
            get { return _propertyName6; }
            set { _propertyName6 = value; }
        }

        public string PropertyName7
        {
            get { return _propertyName7; }
            set { _propertyName7 = value; }
        }

        public string PropertyName8
        {
            get { return _propertyName8; }
            set { _propertyName8 = value; }
        }

        public string PropertyName9
        {
            get { return _propertyName9; }
            set { _propertyName9 = value; }
        }

        public string PropertyName10
        {
            get { return _propertyName10; }
            set { _propertyName10 = value; }
        }

        public string PropertyName11
        {
            get { return _propertyName11; }
            set { _propertyName11 = value; }
        }

        public string PropertyName12
        {
            get { return _propertyName12; }
            set { _propertyName12 = value; }
        }

        /// <summary>
        /// Holds one entry per displayed beam and is filled once, in the constructor.
        /// </summary>
        public List<FieldDisplayModel> FieldProperties { get; set; }

        public FieldDetailsViewModel(string title, bool bSetupFields, List<FieldSummaryModel> fieldDetails, PlanSetup plan)
        {
            Title = title;
            _bSetupFields = bSetupFields;
            _fieldDetails = fieldDetails;
            _plan = plan;

            FieldProperties = new List<FieldDisplayModel>();

            // Must run before SetFieldProperties, which reads the slot names this sets.
            SetColWidths();
            SetFieldProperties();
        }

        private void SetFieldProperties()
        {
            var beamList = _plan.Beams;
            // Keeps every beam when setup fields are wanted; otherwise it filters to beams whose
            // IsSetupField is false.
            if (!_bSetupFields)
            {
                beamList = _plan.Beams.Where(b => b.IsSetupField == false);
            }

            // false sorts before true, so treatment beams come before setup fields, each group
            // ordered by beam number. For example, beams 3 (setup), 2 and 1 are listed as 1, 2, 3.
            foreach (var beam in beamList.OrderBy(b => b.IsSetupField).ThenBy(b => b.BeamNumber))
            {
                // A new list is built for each beam, so rows share its contents but not the list
                // instance.
                var propertyList = GeneratePropertyList();

                var fieldDisplay = new FieldDisplayModel(beam, propertyList);

                FieldProperties.Add(fieldDisplay);
            }
        }

        /// <summary>
        /// Collects slots 1 to 12 in order and skips empty ones. Because slots are filled from 1
        /// upward with no gaps, the result is the selected names in selection order. A selected
        /// entry with an empty name still takes a slot and a star width but is left out here.
        /// </summary>
        private List<string> GeneratePropertyList()
        {
            var retList = new List<string>();
            if (!string.IsNullOrEmpty(PropertyName1))
            {
                retList.Add(PropertyName1);
            }

            if (!string.IsNullOrEmpty(PropertyName2))
            {
                retList.Add(PropertyName2);
            }

            if (!string.IsNullOrEmpty(PropertyName3))
            {
                retList.Add(PropertyName3);
            }

            if (!string.IsNullOrEmpty(PropertyName4))
            {
                retList.Add(PropertyName4);
            }

            if (!string.IsNullOrEmpty(PropertyName5))
            {
                retList.Add(PropertyName5);
            }

            if (!string.IsNullOrEmpty(PropertyName6))
            {
                retList.Add(PropertyName6);
            }

            if (!string.IsNullOrEmpty(PropertyName7))
            {
                retList.Add(PropertyName7);
            }

            if (!string.IsNullOrEmpty(PropertyName8))
            {
                retList.Add(PropertyName8);
            }

            if (!string.IsNullOrEmpty(PropertyName9))
            {
                retList.Add(PropertyName9);
            }

            if (!string.IsNullOrEmpty(PropertyName10))
            {
                retList.Add(PropertyName10);
            }

            if (!string.IsNullOrEmpty(PropertyName11))
            {
                retList.Add(PropertyName11);
            }

            if (!string.IsNullOrEmpty(PropertyName12))
            {
                retList.Add(PropertyName12);
            }

            return retList;
        }

        /// <summary>
        /// counter counts only selected entries. For entries A (selected), B (not) and C
        /// (selected), A goes to slot 1 and C to slot 2.
        /// </summary>
        private void SetColWidths()
        {
            int counter = 0;
            foreach (var fd in _fieldDetails)
            {
                if (fd.bSelected == true)
                {
                    counter++;
                    SetColumn(fd.PropertyName, counter);
                }
            }
        }

        /// <summary>
        /// counter starts at 1 because SetColWidths increments it before the call, and a thirteenth
        /// selected property reaches the default branch.
        /// </summary>
        private void SetColumn(string propertyName, int counter)
        {
            switch (counter)
            {
                case 1:
                    ColWidth1 = new GridLength(1, GridUnitType.Star);
                    PropertyName1 = propertyName;
                    break;
                case 2:
                    ColWidth2 = new GridLength(1, GridUnitType.Star);
                    PropertyName2 = propertyName;
                    break;
                case 3:
                    ColWidth3 = new GridLength(1, GridUnitType.Star);
                    PropertyName3 = propertyName;
                    break;
                case 4:
                    ColWidth4 = new GridLength(1, GridUnitType.Star);
                    PropertyName4 = propertyName;
                    break;
                case 5:
                    ColWidth5 = new GridLength(1, GridUnitType.Star);
                    PropertyName5 = propertyName;
                    break;
                case 6:
                    ColWidth6 = new GridLength(1, GridUnitType.Star);
                    PropertyName6 = propertyName;
                    break;
                case 7:
                    ColWidth7 = new GridLength(1, GridUnitType.Star);
                    PropertyName7 = propertyName;
                    break;
                case 8:
                    ColWidth8 = new GridLength(1, GridUnitType.Star);
                    PropertyName8 = propertyName;
                    break;
                case 9:
                    ColWidth9 = new GridLength(1, GridUnitType.Star);
                    PropertyName9 = propertyName;
                    break;
                case 10:
                    ColWidth10 = new GridLength(1, GridUnitType.Star);
                    PropertyName10 = propertyName;
                    break;
                case 11:
                    ColWidth11 = new GridLength(1, GridUnitType.Star);
                    PropertyName11 = propertyName;
                    break;
                case 12:
                    ColWidth12 = new GridLength(1, GridUnitType.Star);
                    PropertyName12 = propertyName;
                    break;
                default:
                    throw new ApplicationException("Width cannot be set for non-existent property");
            }
        }
    }
}
