/*
 * Builds one table row for a reference point. The constructor reads the point's Id and its
 * session, daily and total dose limits as text. Only when the point has a location in the given
 * plan does it convert that location to user coordinates and read the point dose from the plan's
 * calculated dose. Without a location the coordinate cells show "-" and the location and dose
 * strings stay null. Each row also carries the seven column widths computed by the table view
 * model, so all rows share one layout.
 */
namespace ReferencePointTableAP.Models
{
    public class ReferencePointModel : System.ComponentModel.INotifyPropertyChanged
    {
        private CYNOTEC.TPS.Common.Model.API.ReferencePoint referencePoint;
        private string locationX;
        private string locationY;
        private string locationZ;
        private string dailyDoseLimit;
        private string id;
        private string _fractionDoseLimit;
        private string _totalDoseLimit;
        private string _plannedDosePerFraction;
        private string _totalDose;
        private string _location;

        public CYNOTEC.TPS.Common.Model.API.ReferencePoint ReferencePoint
        {
            get { return referencePoint; }
            set
            {
                // Raises PropertyChanged only when the value differs, so assigning the same point
                // again notifies nobody; the other notifying setters below follow the same rule.
                if (referencePoint != value)
                {
                    referencePoint = value;
                    OnPropertyChanged(nameof(ReferencePoint));
                }
            }
        }

        public string LocationX
        {
            get { return locationX; }
            set
            {
                if (locationX != value)
                {
                    locationX = value;
                    OnPropertyChanged(nameof(LocationX));
                }
            }
        }

        public string LocationY
        {
            get { return locationY; }
            set
            {
                if (locationY != value)
                {
                    locationY = value;
                    OnPropertyChanged(nameof(LocationY));
                }
            }
        }

        public string LocationZ
        {
            get { return locationZ; }
            set
            {
                if (locationZ != value)
                {
                    locationZ = value;
                    OnPropertyChanged(nameof(LocationZ));
                }
            }
        }

        public string DailyDoseLimit
        {
            get { return dailyDoseLimit; }
            set
            {
                if (dailyDoseLimit != value)
                {
                    dailyDoseLimit = value;
                    OnPropertyChanged(nameof(DailyDoseLimit));
                }
            }
        }

        public string Id
        {
            get { return id; }
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        /// <summary>
        /// FractionDoseLimit, TotalDoseLimit, PlannedDosePerFraction, TotalDose and Location set
        /// their field without raising PropertyChanged, so a bound view is not told when they
        /// change after it first reads them.
        /// </summary>
        public string FractionDoseLimit
        {
            get { return _fractionDoseLimit; }
            set { _fractionDoseLimit = value; }
        }
        public string TotalDoseLimit
        {
            get { return _totalDoseLimit; }
            set { _totalDoseLimit = value; }
        }
        public string PlannedDosePerFraction
        {
            get { return _plannedDosePerFraction; }
            set { _plannedDosePerFraction = value; }
        }
        public string TotalDose
        {
            get { return _totalDose; }
            set { _totalDose = value; }
        }
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// The same seven widths are given to every row by ReferencePointViewModel, in column order
        /// Id, fraction dose limit, daily dose limit, total dose limit, location, planned dose,
        /// total dose; a hidden column arrives as 0 pixels.
        /// </summary>
        public System.Windows.GridLength ColWidth1 { get; set; }
        public System.Windows.GridLength ColWidth2 { get; set; }
        public System.Windows.GridLength ColWidth3 { get; set; }
        public System.Windows.GridLength ColWidth4 { get; set; }
        public System.Windows.GridLength ColWidth5 { get; set; }
        public System.Windows.GridLength ColWidth6 { get; set; }
        public System.Windows.GridLength ColWidth7 { get; set; }

        public ReferencePointModel(CYNOTEC.TPS.Common.Model.API.ReferencePoint referencePoint, CYNOTEC.TPS.Common.Model.API.PlanSetup ps, System.Windows.GridLength col1, System.Windows.GridLength col2, System.Windows.GridLength col3, System.Windows.GridLength col4, System.Windows.GridLength col5, System.Windows.GridLength col6, System.Windows.GridLength col7)
        {
            ColWidth1 = col1;
            ColWidth2 = col2;
            ColWidth3 = col3;
            ColWidth4 = col4;
            ColWidth5 = col5;
            ColWidth6 = col6;
            ColWidth7 = col7;

            this.ReferencePoint = referencePoint;
            // The fraction limit column is filled from SessionDoseLimit; all three limits are
            // stored as their own ToString text.
            this.FractionDoseLimit = referencePoint.SessionDoseLimit.ToString();
            this.DailyDoseLimit = referencePoint.DailyDoseLimit.ToString();
            this.TotalDoseLimit = referencePoint.TotalDoseLimit.ToString();
            this.Id = referencePoint.Id;
            // These placeholders stay when the point has no location in this plan, and Location,
            // PlannedDosePerFraction and TotalDose then remain null.
            this.LocationX = "-";
            this.LocationY = "-";
            this.LocationZ = "-";

            if (referencePoint.HasLocation(ps))
            {
                // This is set on the plan before the dose read below and is left that way after
                // the constructor returns.
                ps.DoseValuePresentation = CYNOTEC.TPS.Common.Model.Types.DoseValuePresentation.Absolute;
                var pos = referencePoint.GetReferencePointLocation(ps);
                // Uses the plan's structure set image, so StructureSet and Image must be present;
                // Execute checks both before the table is built.
                var pUser = ps.StructureSet.Image.DicomToUser(pos, ps);
                // Each coordinate is divided by 10 and printed with one decimal: a user coordinate
                // of -123.46 becomes "-12.3".
                this.LocationX = (pUser.x / 10).ToString("F1");
                this.LocationY = (pUser.y / 10).ToString("F1");
                this.LocationZ = (pUser.z / 10).ToString("F1");
                // Joins the three formatted strings, for example "(12.3, -4.0, 7.5)".
                this.Location = $"({LocationX}, {LocationY}, {LocationZ})";
                // A plan without calculated dose leaves the dose cells empty.
                if (ps.Dose != null)
                {
                    CYNOTEC.TPS.Common.Model.Types.DoseValue doseValue = ps.Dose.GetDoseToPoint(pos);
                    // The point dose is shown as the total and divided by the fraction count for
                    // the per-fraction cell: a point dose of 50 over 25 fractions gives 2.
                    this.PlannedDosePerFraction = (doseValue / ps.NumberOfFractions).ToString();
                    this.TotalDose = doseValue.ToString();
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscriber the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
