/*
 * Builds the display values for one block of report text. The constructor picks the plan from the
 * script context, expands variable tokens in the configured text into ErrorMessage, and copies the
 * formatting values, turning the alignment string and the bold, italic and underline flags into
 * WPF types. InterpretInputText splits the text on spaces and sends each word that holds both
 * braces to IntpretVariable. That method swaps a known name for patient, plan, course, user or
 * current-time data and keeps any text around the braces.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CYNOTEC.TPS.Common.Model.API;
using CYNOTEC.TPS.Common.Model.Types;
using TextInputAPExt.ViewModel;
using TextInputAPExt.Views;

namespace StructureDetailAP.ViewModels
{
    public class MessageViewModel
    {
        private ScriptContext _scriptContext { get; set; }
        /// <summary>
        /// PlanSetup is preferred over PlanSum; with neither, _plan stays null, and the plan and
        /// course tokens then expand to nothing.
        /// </summary>
        private PlanningItem _plan;
        public string ErrorMessage { get; set; }

        int _fontSize = 0;
        public int FontSize { get { return _fontSize; } set { _fontSize = value; } }

        int _margin = 0;
        public int Margin { get { return _margin; } set { _margin = value; } }

        string _fontColor = string.Empty;
        public string FontColor { get { return _fontColor; } set { _fontColor = value; } }

        System.Windows.TextAlignment _textAlignment;
        public System.Windows.TextAlignment TextAlignment { get { return _textAlignment; } set { _textAlignment = value; } }

        FontWeight _fontBold;
        public FontWeight FontBold { get { return _fontBold; } set { _fontBold = value; } }

        FontStyle _fontStyle;
        public FontStyle FontStyle { get { return _fontStyle; } set { _fontStyle = value; } }

        TextDecorationCollection _fontUnderline;
        public TextDecorationCollection FontUnderline { get { return _fontUnderline; } set { _fontUnderline = value; } }



        public MessageViewModel(ScriptContext context, TextInputDesignViewModel.TextInputDetails textDetails)
        {
            _scriptContext = context;

            if (_scriptContext.PlanSetup != null)
            {
                _plan = context.PlanSetup;
            }

            else if (_scriptContext.PlanSum != null)
            {
                _plan = context.PlanSum;
            }

            // textDetails must not be null, since InputText is read on it unconditionally. When
            // the text is empty, every display property keeps its default: ErrorMessage null,
            // FontSize and Margin 0, FontColor empty.
            if (string.IsNullOrEmpty(textDetails.InputText))
            {
            }

            else
            {
                ErrorMessage = InterpretInputText(textDetails.InputText);
                FontSize = textDetails.FontSize;
                Margin = textDetails.Margin;
                FontColor = textDetails.FontColor;
                // Any value other than "Center" or "Right", null included, gives Left.
                TextAlignment = textDetails.Alignment == "Center" ? TextAlignment.Center : textDetails.Alignment == "Right" ? TextAlignment.Right : TextAlignment.Left;
                FontBold = textDetails.bBold == true ? FontWeights.Bold : FontWeights.Normal;
                FontStyle = textDetails.bItalic == true ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
                FontUnderline = textDetails.bUnderline == true ? TextDecorations.Underline : null;
            }
        }

        /// <summary>
        /// Each piece is appended as " piece ", so the result starts and ends with a space and
        /// words are two spaces apart; "Plan {PlanId}" with plan P1 gives " Plan  P1 ". Consecutive
        /// spaces in the input yield empty pieces, each adding two more spaces.
        /// </summary>
        public string InterpretInputText(string inputText)
        {
            string output = string.Empty;
            string[] pieces = inputText.Split(' ');

            foreach (string word in pieces)
            {
                string newWord = word;

                if (word.Contains("{") && word.Contains("}"))
                {
                        newWord = IntpretVariable(word);
                }


                output += " " + newWord + " ";
            }

            return output;
        }



        /// <summary>
        /// Uses the first '{' and the first '}' in the word. For "({PatientId})," the prefix is
        /// "(", the inner name is "PatientId" and the suffix is "),".
        /// </summary>
        public string IntpretVariable(string word)
        {
            int start = word.IndexOf('{');
            int end = word.IndexOf('}');
            string prefix = string.Empty;
            string suffix = string.Empty;

            if (start != 0)
            {
                prefix = word.Substring(0, start);
            }
            
            if (end != word.Length - 1)
            {
                suffix = word.Substring(end + 1, word.Length - 1 - end);
            }
            
            // Prefix and suffix are computed before this check. A word such as "}x{" (start 2, end
            // 0) comes back unchanged.
            if (start > end)
            {
                return word;
            }

            string innerWord = word.Substring(start + 1, end - start - 1);

            switch (innerWord)
            {
                case "PlanId":
                    return prefix + _plan?.Id + suffix;

                case "PatientId":
                    return prefix + _scriptContext.Patient?.Id + suffix;

                // Gives "Last, First", or just the last name when the first name is empty; with no
                // patient only prefix and suffix remain.
                case "PatientName":
                    return prefix + _scriptContext.Patient?.LastName + (string.IsNullOrEmpty(_scriptContext.Patient?.FirstName) ? "" : ", ") + _scriptContext.Patient?.FirstName + suffix;
                    
                case "CourseId":
                    return prefix + _plan?.Course?.Id + suffix;

                case "DOB":
                    return string.Format("{0}{1}{2}", prefix, _scriptContext.Patient?.DateOfBirth, suffix);

                case "UserId":
                    return prefix + _scriptContext.CurrentUser?.Id + suffix;

                case "UserName":
                    return prefix + _scriptContext.CurrentUser?.Name + suffix;

                case "DateTime":
                    return prefix + DateTime.Now.ToString() + suffix;
            }

            // An unrecognised name, including "{}", returns the whole word with its prefix and
            // suffix wrapped in another pair of braces, so "{Foo}," becomes "{{Foo},}".
            return "{" + word + "}";
      
        }
    }

}
