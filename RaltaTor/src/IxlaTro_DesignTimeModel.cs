/*
 * Holds the orthogonal-view settings as nine boolean flags in two classes: a model whose setters
 * raise PropertyChanged, and a plain carrier with auto-properties. The flags form four groups:
 * reference point (isocenter or dose maximum), dose display (absolute or relative), orientation
 * (portrait or landscape) and line width (1, 2 or 3). setDefaults writes one fixed choice per
 * group through the setters, so each write raises the event. Neither class keeps a group to a
 * single true flag; that holds only where callers set a whole group together.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RaltaTor
{
    public class IxlaTro_DesignTimeModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by each setter on every assignment, even one that leaves the value unchanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Rebuilt on every read from the executing assembly's folder plus a Resources subfolder;
        /// whether the file exists is not checked.
        /// </summary>
        public string LogoPath
        { get { return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Resources", "OBDAVIA LOGO White.png"); } }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter passes no argument
        /// and still reports itself.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") =>
                   PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// One backing field per flag; each starts false until setDefaults or a setter assigns it.
        /// </summary>
        private bool _bIsIsoCenter;
        private bool _bIsAbsoluteDose;
        private bool _bIsRelativeDose;
        private bool _bIsDoseMax;

        private bool _bIsPortrait;
        private bool _bIsLandscape;
        private bool _bIsLineWidth1;

        private bool _bIsLineWidth2;

        private bool _bIsLineWidth3;


        public bool bIsIsoCenter
        {
            get
            { return _bIsIsoCenter; }
            set
            {
                this._bIsIsoCenter = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsAbsoluteDose
        {
            get { return _bIsAbsoluteDose; }
            set
            {
                _bIsAbsoluteDose = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsRelativeDose
        {
            get { return _bIsRelativeDose; }
            set
            {
                _bIsRelativeDose = value;
                NotifyPropertyChanged();
            }
        }

        public bool bIsDoseMax
        {
            get { return _bIsDoseMax; }
            set
            {
                _bIsDoseMax = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsPortrait
        {
            get { return _bIsPortrait; }
            set
            {
                _bIsPortrait = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsLandscape
        {
            get { return _bIsLandscape; }
            set
            {
                _bIsLandscape = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsLineWidth1
        {
            get { return _bIsLineWidth1; }
            set
            {
                _bIsLineWidth1 = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsLineWidth2
        {
            get { return _bIsLineWidth2; }
            set
            {
                _bIsLineWidth2 = value;
                NotifyPropertyChanged();
            }
        }
        public bool bIsLineWidth3
        {
            get { return _bIsLineWidth3; }
            set
            {
                _bIsLineWidth3 = value;
                NotifyPropertyChanged();
            }
        }

        public IxlaTro_DesignTimeModel()
        {
        }

        /// <summary>
        /// Selects isocenter, relative dose, landscape and line width 1, and clears every other
        /// flag, so each group ends with exactly one true value whatever the prior state.
        /// </summary>
        public void setDefaults()
        {
            this.bIsIsoCenter = true;
            this.bIsDoseMax = false;
            this.bIsAbsoluteDose = false;
            this.bIsRelativeDose = true;

            this.bIsPortrait = false;
            this.bIsLandscape = true;
            this.bIsLineWidth1 = true;
            this.bIsLineWidth2 = false;
            this.bIsLineWidth3 = false;

        }

    }

    /// <summary>
    /// Plain carrier for the same nine flags, used as the value passed in and out through Data; it
    /// raises no change events.
    /// </summary>
    public class SimpleDesignViewModel
    {
        public bool bIsIsoCenter { get; set; }
        public bool bIsDoseMax { get; set; }
        public bool bIsAbsoluteDose { get; set; }
        public bool bIsRelativeDose { get; set; }

        public bool bIsPortrait { get; set; }
        public bool bIsLandscape { get; set; }
        public bool bIsLineWidth1 { get; set; }
        public bool bIsLineWidth2 { get; set; }
        public bool bIsLineWidth3 { get; set; }

        /// <summary>
        /// These defaults match setDefaults except for orientation: here portrait is true and
        /// landscape false.
        /// </summary>
        public SimpleDesignViewModel()
        {
            this.bIsDoseMax = false;
            this.bIsIsoCenter = true;

            this.bIsRelativeDose = true;
            this.bIsAbsoluteDose = false;

            this.bIsPortrait = true;
            this.bIsLandscape = false;
            this.bIsLineWidth1 = true;
            this.bIsLineWidth2 = false;
            this.bIsLineWidth3 = false;
        }
    }
}
