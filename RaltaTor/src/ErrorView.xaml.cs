/*
 * Shows one wrapped line of error text. Its message and font size are bound from an ErrorViewModel
 * set as DataContext, which is how Execute reports rejected input.
 */
using System.Windows;
using System.Windows.Controls;

namespace RaltaTor
{
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }

    public class ErrorViewModel
    {
        private string _errorMessage;
        private int _fontSize;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public int FontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public ErrorViewModel(string errorMessage, int fontSize)
        {
            _errorMessage = errorMessage;
            _fontSize = fontSize;
        }
    }
}
