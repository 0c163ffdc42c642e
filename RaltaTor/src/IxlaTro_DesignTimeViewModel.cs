/*
 * Connects the settings panel to the visual scripting host through the nested
 * ViewDesignTimeDetails, which implements the host's IDesignTimeDetails. It keeps two models: one
 * bound to the view and edited live, and one holding the last accepted state. The Data setter
 * loads stored settings into both models and falls back to defaults when neither reference point
 * is set. The Data getter copies the live model into a plain carrier. SaveChanges copies live to
 * kept, and DiscardChanges copies kept back to live, so edits made between them can be rolled
 * back.
 */
using System;
using System.Windows.Controls;

namespace RaltaTor
{
    internal class IxlaTro_DesignTimeViewModel
    {
        public IxlaTro_DesignTimeViewModel()
        {
        }

        public class ViewDesignTimeDetails : CYNOTEC.TPS.VisualScripting.ElementInterface.IDesignTimeDetails
        {
            /// <summary>
            /// Live model: the view's DataContext and the source that Data reads from.
            /// </summary>
            internal IxlaTro_DesignTimeModel designViewModelDetails = new IxlaTro_DesignTimeModel();

            /// <summary>
            /// Snapshot of the last loaded or saved settings, which DiscardChanges restores from.
            /// </summary>
            internal IxlaTro_DesignTimeModel designViewModelKeep = new IxlaTro_DesignTimeModel();

            /// <summary>
            /// One instance reused by every Data read, so each read overwrites and returns the same
            /// object.
            /// </summary>
            private readonly SimpleDesignViewModel m_data = new SimpleDesignViewModel();

            private UserControl m_view;

            public UserControl View
            {
                // A live model with neither reference point set counts as uninitialized and gets
                // defaults; only the live model is reset here, not the kept snapshot.
                get
                {
                    // need to set defaults before first call

                    if (!designViewModelDetails.bIsIsoCenter && !designViewModelDetails.bIsDoseMax)
                    {
                        designViewModelDetails.setDefaults();

                    }


                    // The view is created once and bound to the live model; later reads return the
                    // same control.
                    return m_view ?? (m_view = new IxlaTro_DesignTimeView()
                    {
                        DataContext = designViewModelDetails
                    });
                }
                // A value that is not a IxlaTro_DesignTimeView leaves m_view null, so
                // the next read builds a fresh bound view.
                set { m_view = value as IxlaTro_DesignTimeView; }
            }

            public object Data
            {
                get
                {
                    if (m_data != null)
                    {
                        m_data.bIsIsoCenter = designViewModelDetails.bIsIsoCenter;
                        m_data.bIsDoseMax = designViewModelDetails.bIsDoseMax;
                        m_data.bIsRelativeDose = designViewModelDetails.bIsRelativeDose;
                        m_data.bIsAbsoluteDose = designViewModelDetails.bIsAbsoluteDose;
                        m_data.bIsPortrait = designViewModelDetails.bIsPortrait;
                        m_data.bIsLandscape = designViewModelDetails.bIsLandscape;
                        m_data.bIsLineWidth1 = designViewModelDetails.bIsLineWidth1;
                        m_data.bIsLineWidth2 = designViewModelDetails.bIsLineWidth2;
                        m_data.bIsLineWidth3 = designViewModelDetails.bIsLineWidth3;


                    }
                    return m_data;
                    
                }
                set
                {
                    // The cast and the flag reads below run outside the try block, so a value of
                    // another type or null throws out of the setter.
                    var settings = (SimpleDesignViewModel)value;

                   // Serialisation Fail or not initalized	

                   if (!settings.bIsIsoCenter && !settings.bIsDoseMax)

                    {
                        // Stored data with both reference flags false, as after failed loading or
                        // when nothing was saved, resets both models; isocenter false and dose
                        // maximum false yields isocenter, relative dose, landscape and width 1,
                        // whatever the other stored flags held.
                        designViewModelDetails.setDefaults();
                        designViewModelKeep.setDefaults();
                    }
                   else
                   {
                       // Both models receive the same nine stored flags, so a later DiscardChanges
                       // returns to exactly what was loaded; for example, stored dose maximum with
                       // absolute dose restores to dose maximum with absolute dose.
                       try
                       {
                           designViewModelDetails.bIsDoseMax = settings.bIsDoseMax;
                           designViewModelDetails.bIsIsoCenter = settings.bIsIsoCenter;
                           designViewModelDetails.bIsRelativeDose = settings.bIsRelativeDose;
                           designViewModelDetails.bIsAbsoluteDose = settings.bIsAbsoluteDose;
                           designViewModelDetails.bIsPortrait = settings.bIsPortrait;
                           designViewModelDetails.bIsLandscape = settings.bIsLandscape;
                           designViewModelDetails.bIsLineWidth1 = settings.bIsLineWidth1;
                           designViewModelDetails.bIsLineWidth2 = settings.bIsLineWidth2;
                           designViewModelDetails.bIsLineWidth3 = settings.bIsLineWidth3;

                           designViewModelKeep.bIsDoseMax = settings.bIsDoseMax;
                           designViewModelKeep.bIsIsoCenter = settings.bIsIsoCenter;
                           designViewModelKeep.bIsRelativeDose = settings.bIsRelativeDose;
                           designViewModelKeep.bIsAbsoluteDose = settings.bIsAbsoluteDose;
                           designViewModelKeep.bIsPortrait = settings.bIsPortrait;
                           designViewModelKeep.bIsLandscape = settings.bIsLandscape;
                           designViewModelKeep.bIsLineWidth1 = settings.bIsLineWidth1;
                           designViewModelKeep.bIsLineWidth2 = settings.bIsLineWidth2;
                           designViewModelKeep.bIsLineWidth3 = settings.bIsLineWidth3;





                       }
                       catch
                       {
                           // On an exception only the live model falls back to defaults; the kept
                           // snapshot holds whatever had been copied before the failure.
                           designViewModelDetails.setDefaults();

                       }
                   }
                   
                }
            }

            /// <summary>
            /// Reports SimpleDesignViewModel, the type the Data getter returns and the setter casts
            /// to.
            /// </summary>
            public Type DataType => typeof(SimpleDesignViewModel);

            /// <summary>
            /// Stored as given; nothing in this class reads it or EclipseDoseUnit.
            /// </summary>
            public Type[] IncomingType { get; set; }

            public CYNOTEC.TPS.Common.Model.Types.DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Always reports valid, so no combination of flags is rejected.
            /// </summary>
            public bool IsContentValid => true;



            /// <summary>
            /// Copies every flag from the kept snapshot into the live model; each setter raises
            /// PropertyChanged with the restored value.
            /// </summary>
            public void DiscardChanges()
            {
                designViewModelDetails.bIsDoseMax = designViewModelKeep.bIsDoseMax;
                designViewModelDetails.bIsIsoCenter = designViewModelKeep.bIsIsoCenter;
                designViewModelDetails.bIsRelativeDose = designViewModelKeep.bIsRelativeDose;
                designViewModelDetails.bIsAbsoluteDose = designViewModelKeep.bIsAbsoluteDose;
                designViewModelDetails.bIsPortrait = designViewModelKeep.bIsPortrait;
                designViewModelDetails.bIsLandscape = designViewModelKeep.bIsLandscape;
                designViewModelDetails.bIsLineWidth1 = designViewModelKeep.bIsLineWidth1;
                designViewModelDetails.bIsLineWidth2 = designViewModelKeep.bIsLineWidth2;
                designViewModelDetails.bIsLineWidth3 = designViewModelKeep.bIsLineWidth3;
              
            }

            /// <summary>
            /// Accepts the current edits by copying the live model into the snapshot, so they
            /// become the state a later DiscardChanges restores.
            /// </summary>
            public void SaveChanges()
            {
                designViewModelKeep.bIsIsoCenter = designViewModelDetails.bIsIsoCenter;
                designViewModelKeep.bIsDoseMax = designViewModelDetails.bIsDoseMax;
                designViewModelKeep.bIsRelativeDose = designViewModelDetails.bIsRelativeDose;
                designViewModelKeep.bIsAbsoluteDose = designViewModelDetails.bIsAbsoluteDose;
                designViewModelKeep.bIsPortrait = designViewModelDetails.bIsPortrait;
                designViewModelKeep.bIsLandscape = designViewModelDetails.bIsLandscape;
                designViewModelKeep.bIsLineWidth1 = designViewModelDetails.bIsLineWidth1;
                designViewModelKeep.bIsLineWidth2 = designViewModelDetails.bIsLineWidth2;
                designViewModelKeep.bIsLineWidth3 = designViewModelDetails.bIsLineWidth3;
            }
        }
    }
}
