/*
 * Carries a message text and its font size, which element code uses as a DataContext.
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
