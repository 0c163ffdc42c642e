/*
 * Builds a WPF FlowDocument for a visual-scripting pipeline from font and page settings chosen at
 * design time. The element lazily creates one BeginFlowDesignDetails, which holds two view models:
 * FlowViewModel, edited live through the view, and FlowViewModelKeep, the last committed copy used
 * by SaveChanges and DiscardChanges. Settings are stored and restored through Data: its getter
 * copies the live view model into a FlowDocumentDetails, and its setter pushes saved values back.
 * At run time Execute reads Data and falls back to view-model defaults when the font size is zero
 * or the family is empty.
 */
using System;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace BeginFlowDocumentAP
{
    public class BeginFlowPackElement : VisualScriptElement
    {
        public BeginFlowPackElement()
        {
            Description.ElementFunction = "Start a Flow Document. Select the Font Size and Font Family";
            Description.Inputs = "None";
            Description.Output = "Flow Document";
            CategorizationTag = "GS Flow Reporting";
        }
        /// <summary>
        /// Leaves the description and category unset and ignores host; settings still come only
        /// from DesignTimeDetails.
        /// </summary>
        public BeginFlowPackElement(IVisualScriptElementRuntimeHost host)
        {

        }

        public override bool RequiresRuntimeConsole { get { return false; } }
        public override bool RequiresDatabaseModifications { get { return false; } }
        public override bool RequiresDetailedView => true;

        /// <summary>
        /// Backing store for DesignTimeDetails; Execute reads from it, so it must be created
        /// through that getter before Execute runs.
        /// </summary>
        IDesignTimeDetails m_designTimeDetails { get; set; }
        [ActionPackExecuteMethod]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public FlowDocument Execute()
        {

            // Reading Data first refreshes it from the live view model, so this captures the
            // designer's current values.
            BeginFlowModel.FlowDocumentDetails documentDetails = (BeginFlowModel.FlowDocumentDetails)((m_designTimeDetails as BeginFlowModel.BeginFlowDesignDetails).Data);

            FlowDocument document = new FlowDocument();
            // Either missing value replaces all four fields with defaults, even if only one was
            // missing; Layout is not written here.
            if (documentDetails.FontSize == 0 || String.IsNullOrEmpty(documentDetails.FontStyle))
            {
                // A throwaway view model supplies size 12 and Franklin Gothic, the first list
                // entries; SetDefaultFontDetails also rewrites DocumentDetails.txt.
                BeginFlowViewModel flowViewModel = new BeginFlowViewModel();
                flowViewModel.SetDefaultFontDetails();
                documentDetails.FontStyle = flowViewModel.SelectedFontStyle;
                documentDetails.FontSize = flowViewModel.SelectedFontSize;
                // The view model's default page: landscape, 1056 wide by 816 high.
                documentDetails.PageWidth = flowViewModel.PageWidth;
                documentDetails.PageHeight = flowViewModel.PageHeight;
            }

            document.FontSize = documentDetails.FontSize;
            document.FontFamily = new FontFamily(documentDetails.FontStyle);
            document.PageHeight = documentDetails.PageHeight;
            document.PageWidth = documentDetails.PageWidth;
            // Padding of 50 on every side leaves 956 by 716 of content area on the default 1056
            // by 816 page.
            document.PagePadding = new Thickness(50);
            // No gap and a column as wide as the page keep FlowDocument from splitting a wide page
            // into several columns.
            document.ColumnGap = 0;
            document.ColumnWidth = documentDetails.PageWidth;

            return document;
        }

        public override string DisplayName
        {
            get
            {
                return "Begin Flow";
            }
        }

        /// <summary>
        /// Created on first read and reused, so the view, both view models and Data belong to one
        /// instance for the element's lifetime.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new BeginFlowModel.BeginFlowDesignDetails();
                }
                return m_designTimeDetails;
            }

        }
    }

    public class BeginFlowModel
    {

        /// <summary>
        /// Only SaveChanges copies values into FlowViewModelKeep.
        /// </summary>
        public class BeginFlowDesignDetails : IDesignTimeDetails
        {

            /// <summary>
            /// Built once and bound to FlowViewModel; a missing family or size is defaulted first,
            /// so the view opens with a selection.
            /// </summary>
            public System.Windows.Controls.UserControl View
            {
                get
                {
                    if (m_view == null)
                    {
                        if (String.IsNullOrEmpty(FlowViewModel.SelectedFontStyle) || FlowViewModel.SelectedFontSize == 0)
                        {
                            FlowViewModel.SetDefaultFontDetails();
                        }
                        m_view = new BeginFlowView() { DataContext = FlowViewModel };
                    }
                    return m_view;

                }

                set
                {
                    // Anything not a BeginFlowView is stored as null, so the next read builds a
                    // fresh view.
                    m_view = value as BeginFlowView;
                }
            }

            private BeginFlowView m_view;

            public object Data
            {
                get
                {
                    // m_data starts non-null and is never reassigned, so every read refreshes the
                    // same instance from the live view model.
                    if (m_data != null)
                    {
                        m_data.FontSize = FlowViewModel.SelectedFontSize;
                        m_data.FontStyle = FlowViewModel.SelectedFontStyle;
                        m_data.Layout = FlowViewModel.SelectedLayout;
                        m_data.PageHeight = FlowViewModel.PageHeight;
                        m_data.PageWidth = FlowViewModel.PageWidth;
                    }
                    return m_data;

                }

                set
                {
                    FlowDocumentDetails args = value as FlowDocumentDetails;
                    // Values are applied only when both family and size are present; otherwise the
                    // live model gets defaults and the incoming values are dropped.
                    if (!String.IsNullOrEmpty(args.FontStyle) && args.FontSize != 0)
                    {
                        FlowViewModel.SelectedFontSize = args.FontSize;
                        FlowViewModel.SelectedFontStyle = args.FontStyle;
                        // Setting SelectedLayout runs UpdateDocumentSize on the old page size, but
                        // the next two lines overwrite it, so the saved dimensions win.
                        FlowViewModel.SelectedLayout = args.Layout;
                        FlowViewModel.PageHeight = args.PageHeight;
                        FlowViewModel.PageWidth = args.PageWidth;
                        // Rewrites the details file; FlowViewModelKeep is left unchanged.
                        FlowViewModel.UpdateDocument();
                    }
                    else
                    {
                        FlowViewModel.SetDefaultFontDetails();
                    }
                    
                }
            }

        private FlowDocumentDetails m_data { get; set; } = new FlowDocumentDetails();


            public Type DataType
            {
                get
                {
                    return typeof(FlowDocumentDetails);
                }
            }

            public Type[] IncomingType { get; set; }

            public CYNOTEC.TPS.Common.Model.Types.DoseValue.DoseUnit EclipseDoseUnit { get; set; }

            /// <summary>
            /// Only family and layout are checked; a zero font or page size still counts as valid.
            /// </summary>
            public bool IsContentValid
            {
                get
                {
                    return !String.IsNullOrEmpty(FlowViewModel.SelectedFontStyle) && !String.IsNullOrEmpty(FlowViewModel.SelectedLayout);
                }
            }

            /// <summary>
            /// Layout is copied before the page size, so any swap it triggers is overwritten.
            /// Before any SaveChanges the snapshot holds constructor state: null family and layout,
            /// zero sizes. Unlike SaveChanges, no file is written.
            /// </summary>
            public void DiscardChanges()
            {
                FlowViewModel.SelectedFontStyle = FlowViewModelKeep.SelectedFontStyle;
                FlowViewModel.SelectedFontSize = FlowViewModelKeep.SelectedFontSize;
                FlowViewModel.SelectedLayout = FlowViewModelKeep.SelectedLayout;
                FlowViewModel.PageHeight = FlowViewModelKeep.PageHeight;
                FlowViewModel.PageWidth = FlowViewModelKeep.PageWidth;
            }

            public void SaveChanges()
            {
                FlowViewModelKeep.SelectedFontSize = FlowViewModel.SelectedFontSize;
                FlowViewModelKeep.SelectedFontStyle = FlowViewModel.SelectedFontStyle;
                FlowViewModelKeep.SelectedLayout = FlowViewModel.SelectedLayout;
                FlowViewModelKeep.PageHeight = FlowViewModel.PageHeight;
                FlowViewModelKeep.PageWidth = FlowViewModel.PageWidth;
                FlowViewModel.UpdateDocument();
            }

            public BeginFlowViewModel FlowViewModel { get; set; } = new BeginFlowViewModel();
            public BeginFlowViewModel FlowViewModelKeep { get; set; } = new BeginFlowViewModel();
        }

        /// <summary>
        /// Plain record exchanged through Data; Layout holds Landscape or Portrait, FontStyle a
        /// font family name.
        /// </summary>
        public class FlowDocumentDetails
        {
            public int FontSize { get; set; }
            public string FontStyle { get; set; }
            public string Layout { get; set; }
            public int PageHeight { get; set; }
            public int PageWidth { get; set; }
        }


    }
}
