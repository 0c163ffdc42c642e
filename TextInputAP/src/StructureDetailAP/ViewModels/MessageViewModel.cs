/*
 * Converts a design-time text record into WPF display values for a rendered report message. Text,
 * size, margin and colour pass through unchanged. The alignment string and the style flags become
 * TextAlignment, FontWeight, FontStyle and a decoration collection. All values are fixed in the
 * constructor, and the properties raise no change notification.
 */
using System.Windows;
using TextInputAP.ViewModel;

namespace StructureDetailAP.ViewModels
{
    public class MessageViewModel
    {
        public string ErrorMessage { get; set; }
        private int _fontSize;
        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }
        private int _margin;
        public int Margin
        {
            get { return _margin; }
            set { _margin = value; }
        }
        private string _fontColor;
        public string FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }
        private TextAlignment _textAlignment;
        public TextAlignment TextAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; }
        }
        private FontWeight _fontBold;
        public FontWeight FontBold
        {
            get { return _fontBold; }
            set { _fontBold = value; }
        }
        private FontStyle _fontStyle;
        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }
        private TextDecorationCollection _fontUnderline;
        public TextDecorationCollection FontUnderline
        {
            get { return _fontUnderline; }
            set { _fontUnderline = value; }
        }
        public MessageViewModel(TextInputDesignViewModel.TextInputDetails textDetails)
        {
            ErrorMessage = textDetails.InputText;
            FontSize = textDetails.FontSize;
            Margin = textDetails.Margin;
            FontColor = textDetails.FontColor;
            // Only the exact strings "Center" and "Right" are recognised; any other value,
            // including null, gives left alignment.
            TextAlignment = (textDetails.Alignment == "Center") ? TextAlignment.Center : (textDetails.Alignment == "Right") ? TextAlignment.Right : TextAlignment.Left;
            FontBold = (textDetails.bBold == true) ? FontWeights.Bold : FontWeights.Normal;
            FontStyle = (textDetails.bItalic == true) ? FontStyles.Italic : FontStyles.Normal;
            // Null, rather than an empty collection, stands for no underline.
            FontUnderline = (textDetails.bUnderline == true) ? TextDecorations.Underline : null;

        }
    }
}
