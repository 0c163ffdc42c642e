/*
 * Plugs a formatted text element into the visual scripting host. At design time, DesignTimeDetails
 * lazily creates the editor state; at run time, Execute reads that state back through Data and
 * wraps it in a MessageView for the report. The element declares no runtime console, no database
 * changes and a detailed view, and it offers no options. Execute depends on m_designTimeDetails
 * being set, or created through DesignTimeDetails, before it runs.
 */
using System.Collections.Generic;
using System.Reflection;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using StructureDetailAP.ViewModels;
using StructureDetailAP.Views;
using TextInputAP.ViewModel;
using TextInputAP.Views;

[assembly: AssemblyVersion("1.0.0.1")]
[assembly: AssemblyFileVersion("1.0.0.1")]
[assembly: AssemblyInformationalVersion("1.0")]

namespace TextInputAP
{
    public class TextInputGatewayElement : VisualScriptElement
    {
        private IDictionary<string, string> m_options = new Dictionary<string, string>();

        public TextInputGatewayElement()
        {
            this.CategorizationTag = "GS Flow Reporting";
            this.Description = new ElementDescription
            {
                Inputs = "None",
                Output = "Formatted Text to add to report",
                ElementFunction = "Add customized text to report"
            };
        }

        /// <summary>
        /// Ignores host and, unlike the parameterless constructor, leaves CategorizationTag and
        /// Description unset.
        /// </summary>
        public TextInputGatewayElement(IVisualScriptElementRuntimeHost host)
        {
        }

        //
        // List all properties of the script.
        //
        public override bool RequiresRuntimeConsole
        {
            get { return false; }
        }

        public override bool RequiresDatabaseModifications
        {
            get { return false; }
        }
        public override bool RequiresDetailedView
        {
            get => true;
        }

        #region Execution

        [MethodImpl(MethodImplOptions.NoInlining)]
        [ActionPackExecuteMethod]
        public IEnumerable<BlockUIContainer> Execute()
        {
            List<BlockUIContainer> uiContainerList = new List<BlockUIContainer>();

            // Each Data read refills the record from the live editor model, so the output reflects
            // the current design-time values; if m_designTimeDetails is null this line throws.
            var textViewData = (TextInputDesignViewModel.TextInputDetails)m_designTimeDetails.Data;
            // The result always holds exactly one block, containing the message view bound to the
            // converted record.
            uiContainerList.Add(new BlockUIContainer(new MessageView { DataContext = new MessageViewModel(textViewData) }));

            return uiContainerList;
        }

        public override string DisplayName
        {
            get { return "Text Input"; }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the same key is set twice.
        /// </summary>
        public override void SetOption(string key, string value)
        {
            m_options.Add(key, value);
        }

        /// <summary>
        /// No option keys are advertised; the array is empty.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get { return new KeyValuePair<string, IEnumerable<string>>[] { }; }
        }
        #endregion
        /// <summary>
        /// Publicly settable, so a host can supply its own details; the getter below creates one
        /// only while this is null.
        /// </summary>
        public IDesignTimeDetails m_designTimeDetails { get; set; }
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new TextInputDesignViewModel.TextInputDesignTimeDetails();
                }

                return m_designTimeDetails;
            }
        }

    }
}
