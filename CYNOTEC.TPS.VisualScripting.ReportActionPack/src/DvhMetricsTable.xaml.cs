/*
 * Code-behind for the metrics table: it shows the dose unit in use and colors text boxes by
 * whether their text parses, white when valid and a highlight color when not. Parsing goes through
 * an InputValidator built for the constructor's dose unit. The view model reuses
 * IsDvhObjectiveInputValid and IsEvaluatorInputValid to check all rows.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ReportActionPack.DvhMetrics;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  ///     Interaction logic for DvhMetricsTable.xaml
  /// </summary>

  public partial class DvhMetricsTable
  {
    private readonly InputValidator m_inputValidator;
    private readonly SolidColorBrush m_validColorBrush;
    private readonly SolidColorBrush m_invalidColorBrush;
    private const string UsedDoseUnitText = "Used dose unit in Eclipse:";
    private DoseValue.DoseUnit m_eclipseDoseUnit;

    public DvhMetricsTable(DoseValue.DoseUnit eclipseDoseUnit)
    {
      InitializeComponent();
      m_eclipseDoseUnit = eclipseDoseUnit;
      UsedDoseUnitInEclipse.Content = UsedDoseUnitText + " " + EclipseDoseUnit;
      // The validator keeps the constructor's dose unit; the EclipseDoseUnit setter later changes
      // only the label text.
      m_inputValidator = new InputValidator(EclipseDoseUnit);
      m_invalidColorBrush = new SolidColorBrush(Color.FromRgb(255, 159, 0));
      m_validColorBrush = Brushes.White;
    }

    private void ValidateDvhObjectiveInput(object sender, RoutedEventArgs e)
    {
      var txt = sender as System.Windows.Controls.TextBox;
      if (txt == null) return;

      txt.Background = IsDvhObjectiveInputValid(txt.Text) ? m_validColorBrush : m_invalidColorBrush;
    }

    private void ValidateEvaluatorInput(object sender, KeyboardFocusChangedEventArgs e)
    {
      var txt = sender as System.Windows.Controls.TextBox;
      if (txt == null) return;

      // Blank goal or must text shows as valid, matching IsEvaluatorInputValid, which treats blank
      // input as valid.
      if (string.IsNullOrWhiteSpace(txt.Text))
      {
        txt.Background = Brushes.White;
        return;
      }

      txt.Background = IsEvaluatorInputValid(txt.Text) ? m_validColorBrush : m_invalidColorBrush;
    }

    internal bool IsEvaluatorInputValid(string inputText)
    {
      if (string.IsNullOrWhiteSpace(inputText)) return true;

      return m_inputValidator.GetDvhLimit(inputText) != null;
    }

    /// <summary>
    /// An objective is accepted when it parses either with an evaluation point or without one;
    /// blank text gets no special pass.
    /// </summary>
    internal bool IsDvhObjectiveInputValid(string inputText)
    {
      if (m_inputValidator.GetDvhMetric(inputText) != null) return true;
      if (m_inputValidator.GetDvhMetricWithoutEvalPoint(inputText) != null) return true;
      return false;
    }

    internal DoseValue.DoseUnit EclipseDoseUnit
    {
      get { return m_eclipseDoseUnit; }
      set
      {
        m_eclipseDoseUnit = value;
        UsedDoseUnitInEclipse.Content = $"{UsedDoseUnitText} {value}";
      }
    }
  }
}
