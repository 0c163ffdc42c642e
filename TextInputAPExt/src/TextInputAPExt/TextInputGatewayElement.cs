using System.Collections.Generic;
using System.Linq;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System.Windows;
using System.Windows.Documents;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using TextInputAPExt.ViewModel;
using StructureDetailAP.ViewModels;
using StructureDetailAP.Views;
using FontWeights = System.Windows.FontWeights;

namespace TextInputAPExt
{
    // Define the element, which inherits VisualScriptElement
    public class TextInputGatewayElement : VisualScriptElement
    {
        /// <summary>
        /// Only set by the host constructor; Execute reads Context from it.
        /// </summary>
        IVisualScriptElementRuntimeHost _host;
        
        /// <summary>
        /// Filled by SetOption.
        /// </summary>
        IDictionary<string, string> m_options = new Dictionary<string, string>();

        /// <summary>
        /// The parameterless constructor sets the category and description but leaves _host null.
        /// </summary>
        public TextInputGatewayElement() : base()
        {
            CategorizationTag = "GS Flow Reporting";

            Description = new ElementDescription()
            {
                Inputs = "None",
                Output = "Formatted Text to add to report",
                ElementFunction = "Add customized text to report",
            };                  
        }

        public TextInputGatewayElement(IVisualScriptElementRuntimeHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Inherited from VisualScriptElement
        /// Used by script host to determine if a runtime console is needed to execute this script
        /// </summary>
        public override bool RequiresRuntimeConsole
        {
            get { return false; }
        }
        

        public override bool RequiresDatabaseModifications
        {
            get
            {
                //This blocks allow us to run without write access to the database
                return false;
            }
        }

        //Provides capability to show details in the next page (Checklist), hence next button becomes enabled.
        public override bool RequiresDetailedView
        {
            get => true;
        }

        /// <summary>
        /// Add the content to be added to the report (as list of UIElements and blocked into a list or blocked collection)
        /// Create as many blocks to account for separate sections of the message to be added to the report
        /// </summary>
        [ActionPackExecuteMethodAttribute()]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<BlockUIContainer> Execute() // do not change the function definition. Any execution code can go inside { the body of this function }
        {
            // Execute relies on _host being set, which only the host constructor does.
            ScriptContext context = _host.Context;        //  context will be passed
            
            List<BlockUIContainer> output = new List<BlockUIContainer>();

            var messageContents = m_designTimeDetails.Data as TextInputDesignViewModel.TextInputDetails;

            // Always returns exactly one block, holding a single message view.
            output.Add(new BlockUIContainer(new MessageView() { DataContext = new MessageViewModel(context, messageContents) }));

            return output;

        }

        public override string DisplayName {

            get {
                return "Text Input Ext";
            }
        }

        /// <summary>
        /// Optional script parameters, stored in the m_options dictionary of this element
        /// User input from GUI will be passed into m_options
        /// </summary>
        public override void SetOption(string key, string value)
        {
            // Dictionary.Add throws ArgumentException when the same key is passed twice.
            m_options.Add(key, value);
        }


        /// <summary>
        /// Optional pull down menu option in script UI.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                // No drop-down options are offered, so the list is empty.
                return new KeyValuePair<string, IEnumerable<string>>[]
                {
                };
            }
        }

        /// <summary>
        /// This is for adding a screen when this element is clicked in the script builder
        /// Also displays the target element as text in the UI
        /// </summary>
        #region DesignTimeDetails
        public IDesignTimeDetails m_designTimeDetails { get; set; } = null;

        /// <summary>
        /// Created on first access, so the view and data always work on the same instance.
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                if (m_designTimeDetails == null) m_designTimeDetails = new TextInputDesignViewModel.TextInputDesignTimeDetails();    // TextInputDesignTimeDetails lives in *DesignViewModel 
                return m_designTimeDetails;
            }
        }
        #endregion
    }
}
