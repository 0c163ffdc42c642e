/*
 * Records which fields one corner of a header or footer should show, and whether its band is
 * switched on. Only bParentChecked raises a change notification; the field flags are plain, so
 * bindings reflect them only when they read again. Copy produces an independent model, which save
 * and discard in the design-time details rely on.
 */
using System.ComponentModel;
namespace EndFlowDocumentAPEXT.Models
{
    public class HeaderFooterDesignModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by the parent settings whenever the header or footer band is turned on or off.
        /// </summary>
        private bool _bParentChecked;
        private bool _bPatientId;
        private bool _bPatientName;
        private bool _bPatientDOB;
        private bool _bUserName;
        private bool _bPageNumber;
        private bool _bDateTime;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string v)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(v));
            }
        }
        /// <summary>
        /// A copy of the field choices that no view is bound to yet.
        /// </summary>
        public HeaderFooterDesignModel Copy()
        {
            // MemberwiseClone also copies the event's delegate field, so it is cleared to keep
            // handlers attached to the original from hearing the copy.
            HeaderFooterDesignModel copy = (HeaderFooterDesignModel)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }
        public bool bParentChecked
        {
            get
            {
                return _bParentChecked;
            }
            set
            {
                _bParentChecked = value;
                OnPropertyChanged("bParentChecked");
            }
        }
        /// <summary>
        /// Like the other field flags, this setter raises no change notification.
        /// </summary>
        public bool bPatientId
        {
            get
            {
                return _bPatientId;
            }
            set
            {
                _bPatientId = value;

            }
        }
        public bool bPatientName
        {
            get
            {
                return _bPatientName;
            }
            set
            {
                _bPatientName = value;

            }
        }
        public bool bPatientDOB
        {
            get
            {
                return _bPatientDOB;
            }
            set
            {
                _bPatientDOB = value;

            }
        }
        public bool bUserName
        {
            get
            {
                return _bUserName;
            }
            set
            {
                _bUserName = value;

            }
        }
        public bool bPageNumber
        {
            get
            {
                return _bPageNumber;
            }
            set
            {
                _bPageNumber = value;

            }
        }
        public bool bDateTime
        {
            get
            {
                return _bDateTime;
            }
            set
            {
                _bDateTime = value;
            }
        }
    }
}
