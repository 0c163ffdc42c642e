/*
 * Text and font size for a MessageView; Execute uses size 16 for the heading and 12 for error
 * messages.
 */
namespace StructureDetailAP.ViewModels
{
    public class MessageViewModel
    {

        public string ErrorMessage { get; set; }
        public int FontSize { get; set; }

        public MessageViewModel(string errorMessage, int fontSize)
        {
            ErrorMessage = errorMessage;
            FontSize = fontSize;
        }

    }
}
