using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CYNOTEC.TPS.VisualScripting.ElementInterface;
using System.Windows.Controls;
using System.Windows.Documents;
using CYNOTEC.TPS.VisualScripting.ReportActionPack;
using System.Windows;
using System;

namespace TableToFlowAP
{ 
  /// <summary>
  /// Visual Scripting element that turns report tables into flow-document blocks, one block per
  /// table.
  /// </summary>
  public class TableToFlowPackElement : VisualScriptElement
  {
    private IDictionary<string, string> m_options = new Dictionary<string, string>();

    public TableToFlowPackElement()
    {
      CategorizationTag = "GS Flow Reporting";
      Description = new ElementDescription
      {
        Inputs = "To Table Action Pack",
        Output = "Container for Flow Reporting",
        ElementFunction = "Converts to Table Action Pack to Flow report"
      };
    }

    public TableToFlowPackElement(IVisualScriptElementRuntimeHost host)
    {
    }

    public override bool RequiresRuntimeConsole
    {
      get
      {
        return false; // return true if this element is only allowed to run from the console application, or false otherwise if it doesn't matter where the element runs.
      }
    }

    public override bool RequiresDatabaseModifications
    {
      get
      {
        return false; // return true if the Execute method connects to the Eclipse database server and makes updates in the database.
      }
    }

    /// <summary>
    /// Entry point called by the action pack runtime; NoInlining keeps this method a distinct
    /// frame.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [ActionPackExecuteMethod]
    public IEnumerable<BlockUIContainer> Execute(List<ReportTable> tables)
    {
      List<BlockUIContainer> blockUIContainers = new List<BlockUIContainer>();
      {// Check for null input or empty inputs
        // A null or empty list still yields one block, so the report always shows a message
        // instead of nothing.
        if (tables == null || !tables.Any())
        {
          blockUIContainers.Add(new BlockUIContainer(new StructureDetailAP.Views.MessageView()
          {
            DataContext = new StructureDetailAP.ViewModels.MessageViewModel("Table Elements are empty", 16),
            Margin = new Thickness(20, 20, 0, 0),
          }));
          return blockUIContainers;
        }
      }

      // Output order matches input order; each table gets its own view model, so column widths are
      // computed per table.
      foreach (ReportTable reportTable in tables)
      {
        BlockUIContainer container = new BlockUIContainer(new TableToFlowAP.Views.TableView()
        {
          DataContext = new TableToFlowAP.ViewModels.TableViewModel(reportTable),          
        });

        blockUIContainers.Add(container);
      }

      return blockUIContainers;
    }

    public override string DisplayName
    {
      get
      {
        return "Table To Flow";
      }
    }

    /// <summary>
    /// Options set by the user via the Eclipse Scripting API. The produced CYNOTEC.TPS.Script will then include
    /// calls to ESAPIX.SetOption for each key-value pair, in the order they were set via the SetOption method.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public override void SetOption(string key, string value)
    {
      // Dictionary.Add throws on a repeated key, so each option can be set only once per element.
      m_options.Add(key, value);
    }

    /// <summary>
    /// Valid options allowed for this element in the Eclipse Scripting API. Separate allowed values with a pipe | character.
    /// For example: "option1=Male|Female". Users must set all these options, or the element will not validate.
    /// There are no restrictions on the names of options, but they must not contain equals signs, pipes, or any of the xml character
    /// restricted names. That is, #(), using the pound symbol.
    /// </summary>
    public override IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions
    {
      get
      {
        // No options are declared, so the element validates without any being set.
        return new KeyValuePair<string, IEnumerable<string>>[]
        {
        };
      }
    }
  }
}
