/*
 * Checks the design view models of the image-insert part and the two text-input parts: their
 * defaults, their style and alignment commands, and their change notices. The two text-input
 * classes share a name, so the aliases tell them apart.
 */
using System.Collections.Generic;
using System.IO;
using ImageInsertAP.ViewModels;
using Xunit;
using TextInput = TextInputAP.ViewModel.TextInputDesignViewModel;
using TextInputExt = TextInputAPExt.ViewModel.TextInputDesignViewModel;

namespace ReportTests
{
  public class InputPartTests
  {
    [Fact]
    public void ImageInsert_DefaultsToTheBlueLogoCentredAndAlignmentCommandsExcludeEachOther()
    {
      var design = new ImageInsertDesignViewModel.ImageInsertViewModel();
      design.SetDefaults();
      Assert.Equal((200, 200, true), (design.ImageWidth, design.ImageHeight, design.bCenter));
      // The default image is a fixed file name in the same folder as LogoPath.
      Assert.Equal(Path.Combine(Path.GetDirectoryName(design.LogoPath), "OBDAVIA LOGOBlue.png"), design.InputImageSource);
      // Each alignment command sets its own flag and clears the other two.
      design.RightCommand.Execute(null);
      Assert.Equal((false, false, true), (design.bLeft, design.bCenter, design.bRight));
      design.LeftCommand.Execute(null);
      Assert.Equal((true, false, false), (design.bLeft, design.bCenter, design.bRight));
    }

    [Fact]
    public void TextInput_StyleCommandsToggleAndAlignmentCommandsExcludeEachOther()
    {
      var design = new TextInput.TextInputViewModel();
      design.SetDefaults();
      Assert.Equal((16, "#000000", 20, true), (design.FontSize, design.FontColor, design.Margin, design.bLeft));
      Assert.True(design.SetBoldCommand.CanExecute(null));
      // The style commands toggle: bold run once ends on, underline run twice ends off, and
      // centring clears left.
      design.SetBoldCommand.Execute(null);
      design.SetUnderlineCommand.Execute(null);
      design.SetUnderlineCommand.Execute(null);
      design.SetCenterCommand.Execute(null);
      Assert.Equal((true, false, false, true), (design.bBold, design.bUnderline, design.bLeft, design.bCenter));

      var changed = new List<string>();
      // Subscribing after the setup calls records only the two later assignments, in the order
      // they were made.
      design.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
      design.InputText = "Edited";
      design.Margin = 0;
      Assert.Equal(new[] { "InputText", "Margin" }, changed);
    }

    [Fact]
    public void TextInputExt_VariableButtonsAppendEachPlaceholderAsItsOwnWord()
    {
      var design = new TextInputExt.TextInputViewModel { InputText = "Plan" };
      // Each variable is written in braces followed by a space, with a single space between words,
      // so "Plan" plus two variables gives "Plan {PlanId} {PatientName} ".
      design.AddVariableCommand.Execute("PlanId");
      design.AddVariableCommand.Execute("PatientName");
      Assert.Equal("Plan {PlanId} {PatientName} ", design.InputText);
      design.SetItalicCommand.Execute(null);
      Assert.True(design.bItalic);

      design.SetRightCommand.Execute(null);
      // SetDefaults puts the alignment back to left after a right choice.
      design.SetDefaults();
      Assert.Equal((true, false, false), (design.bLeft, design.bCenter, design.bRight));
    }

    [Fact]
    public void TextInputExt_CommandsRunTheActionTheyWereBuiltWithWhateverTheParameter()
    {
      var design = new TextInputExt.TextInputViewModel { InputText = "Plan" };
      // The parameter is inserted as it is, so null gives empty braces, while the bold command
      // ignores the "Bold" it is handed.
      design.AddVariableCommand.Execute(null);
      Assert.Equal("Plan {} ", design.InputText);
      design.SetBoldCommand.Execute("Bold");
      Assert.True(design.bBold);
    }
  }
}
