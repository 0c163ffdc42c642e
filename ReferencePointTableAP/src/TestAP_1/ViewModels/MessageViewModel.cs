/*
 * Holds the text and font size for a message block; Execute uses size 12 for its plan error
 * messages.
 */
using System.Windows;

namespace TestAP_1.ViewModels
{
    public class MessageViewModel
    {
        public string Message { get; set; }
        public int FontSize { get; set; }
        public MessageViewModel(string msg, int fontSize)
        {
            Message = msg;
            FontSize = fontSize;
        }
    }
}
