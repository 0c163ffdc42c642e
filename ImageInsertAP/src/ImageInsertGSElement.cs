using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using System.Windows.Controls;
using ImageInsertAP.Views;
using ImageInsertAP.ViewModels;
using static ImageInsertAP.ViewModels.ImageInsertDesignViewModel;
using System.IO;
using System.Runtime;
namespace ImageInsertAP
{
    /// <summary>
    /// Element to allow custom images
    /// </summary>
    public class ImageInsertGSElement : VisualScriptElement
    {
        /// <summary>
        /// Filled only by SetOption; nothing in this class reads it back.
        /// </summary>
        private IDictionary<string, string> m_options = new Dictionary<string, string>();

        /// <summary>
        /// The constructor for the image insert element with no parameters
        /// </summary>
        public ImageInsertGSElement()
        {
            base.CategorizationTag = "GS Flow Reporting";
            Description = new ElementDescription
            {
                ElementFunction = "Allow for the insertion of a custom image",
                Inputs = "None. An image path can be configured in the action pack",
                Output = "Image saved on the report"
            };
        }

        /// <summary>
        /// Secondary constructor for the image insert element
        /// </summary>
        /// <param name="host"></param>
        public ImageInsertGSElement(IVisualScriptElementRuntimeHost host)
        {
        }

        /// <summary>
        /// This element does not need the runtime console, so we return false
        /// </summary>
        public override bool RequiresRuntimeConsole
        {
            // Returning false keeps the runtime console hidden while this element runs.
            get { return false; }
        }

        /// <summary>
        /// This element does not need database modifications, so we return false
        /// </summary>
        public override bool RequiresDatabaseModifications
        {
            get { return false; }
        }

        /// <summary>
        /// This element requires the detailed view, so we return true
        /// </summary>
        public override bool RequiresDetailedView => true;

        /// <summary>
        /// The execution method of the element.
        /// Should return a list of BlockUIContainers to place
        /// on the report in order
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [ActionPackExecuteMethod]
        public IEnumerable<BlockUIContainer> Execute()
        {
            // Convert options into the correct list of BlockUiContainers
            List<BlockUIContainer> bindingList = new List<BlockUIContainer>();

            // The cast assumes m_designTimeDetails is an ImageInsertDesignDetails; reading Data
            // rebuilds the details from the live view model on every call.
            ImageInsertDetails data = (ImageInsertDetails)m_designTimeDetails.Data;

            // Add the image to the report if the file exists
            if(File.Exists(data.ImageSource)) bindingList.Add(new BlockUIContainer(new ImageView() { DataContext = new ViewModels.ImageViewModel(data) }));

            // An empty list means nothing is placed on the report, which happens whenever the
            // chosen file no longer exists at run time.
            return bindingList;
        }

        /// <summary>
        /// Name used when this element is presented in the element selection list
        /// </summary>
        public override string DisplayName
        {
            get { return "Insert Image"; }
        }

        /// <summary>
        /// Required for some script functionality, but not used in our case
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public override void SetOption(string key, string value)
        {
            // Dictionary.Add throws ArgumentException if the same key is set twice; the stored
            // options are never read here.
            m_options.Add(key, value);
        }

        /// <summary>
        /// Required for some script functionality, but not used in our case
        /// </summary>
        public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
        {
            get
            {
                // No options are offered, so the host has nothing to pass to SetOption.
                return new KeyValuePair<string, IEnumerable<string>>[] { };
            }
        }

        /// <summary>
        /// Property to keep track of the design time details
        /// </summary>
        public IDesignTimeDetails m_designTimeDetails { get; set; }

        /// <summary>
        /// Design Timedetails Property
        /// </summary>
        public override IDesignTimeDetails DesignTimeDetails
        {
            get
            {
                // Created lazily so the host always gets the same details instance, keeping the
                // design view and the saved data in step.
                if (m_designTimeDetails == null)
                {
                    m_designTimeDetails = new ImageInsertDesignDetails();
                }

                return m_designTimeDetails;
            }
        }
    }
}
