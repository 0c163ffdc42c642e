/*
 * Holds a message text and a font size, both set by the constructor, for a view.
 */
using System.Windows;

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
