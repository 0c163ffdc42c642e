/*
 * Turns a ReportTable into a title, header cells and body rows, each cell carrying a column width,
 * for a table view to bind to. The constructor reads the page width first, then computes column
 * widths, then builds the cell models, because each cell looks up its width by column position.
 * The page width comes from a text file in Resources/Temp beside the assembly, or is 800 if no
 * such line is found. Tables with more than two columns get widths scaled by their longest body
 * text; smaller ones get two equal halves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using TableToFlowAP.Models;
using CYNOTEC.TPS.VisualScripting.ReportActionPack;

namespace TableToFlowAP.ViewModels
{
  public class TableViewModel
  {
    private ReportTable _reportTable;

    internal string tempDirectory
    {
      get => Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Resources", "Temp");
    }

    int pageWidth;
    private List<double> columnWidths;
    public List<CellModel> RowHeaders { get; private set; }
    public List<RowModel> TableRows { get; private set; }

    private string _tableTitle;
    public string TableTitle
    {
      get 
      { 
        return _tableTitle; 
      }
      set
      { 
        _tableTitle = value; 
      }
    }    

    public TableViewModel(ReportTable reportTable)
    {
      _reportTable = reportTable;
      RowHeaders = new List<CellModel>();
      TableRows = new List<RowModel>();
      pageWidth = GetPageWidth();
      columnWidths = new List<double>();

      GetColumnWidth();

      TableTitle = GetTableTitle();

      SetRowHeaders();
    }

    /// <summary>
    /// Row number 0 fills RowHeaders; every other row becomes a RowModel in TableRows, with cell i
    /// taking width i.
    /// </summary>
    private void SetRowHeaders()
    {
      foreach (ReportTableRow reportRow in _reportTable.Rows)
      {
        if (reportRow.RowNumber == 0)
        {
          int i = 0;
          foreach (ReportTableCell cell in reportRow.Cells)
          {
            RowHeaders.Add(new CellModel { Content = cell.Text, StandardWidth = columnWidths.ElementAt(i) });
            i++;
          }
        }
        else
        {
          RowModel row = new RowModel();
          int i = 0;
          foreach (ReportTableCell cell in reportRow.Cells)
          {
            row.Cells.Add(new CellModel { Content = cell.Text, StandardWidth = columnWidths.ElementAt(i) });
            i++;
          }
          TableRows.Add(row);
        }
      }
    }

    /// <summary>
    /// Returns the integer after the last colon on the first line containing "Width", e.g.
    /// "Width:1000" gives 1000.
    /// </summary>
    private int GetPageWidth()
    {
      if (File.Exists(Path.Combine(tempDirectory, "DocumentDetails.txt")))
      {
        foreach (string s in File.ReadAllLines(Path.Combine(tempDirectory, "DocumentDetails.txt")))
        {
          if (s.Contains("Width"))
          {
            return Convert.ToInt32(s.Split(':').Last());
          }
        }
      }
      return 800;
    }

    private void GetColumnWidth()
    {
      if (_reportTable.ColumnCount > 2)
      {
        // Keeps 100 units of margin and shares the rest evenly: 800 wide with 4 columns gives 175
        // each before scaling.
        double standardWidth = (pageWidth - 100) / (double)_reportTable.ColumnCount;
        OptimizeColumnWidth(standardWidth);
      }
      else
      {
        // Each half loses 50, so the margin is again 100 in total: 350 and 350 on an 800 page.
        columnWidths = new List<double> { pageWidth / 2d - 50, pageWidth / 2d - 50 };
      }
    }

    private void OptimizeColumnWidth(double colWidth)
    {
      List<int> maxValueLength = new List<int>();
      for (int i = 0; i < _reportTable.ColumnCount; i++)
      {
        maxValueLength.Add(0);
      }
      // The first enumerated row is skipped, so only body text sets the widths.
      foreach (ReportTableRow row in _reportTable.Rows.Skip(1))
      {
        int i = 0;
        foreach (ReportTableCell cell in row.Cells)
        {
          if (cell.Text.Length > maxValueLength.ElementAt(i))
          {
            maxValueLength[i] = cell.Text.Length;
          }
          i++;
        }
      }

      columnWidths = new List<double>();
      foreach(int length in maxValueLength)
      {
        // Scales by text length relative to the mean length, so widths still sum to colWidth times
        // the column count. E.g. lengths 10, 20, 30 with colWidth 200 give 100, 200, 300. If all
        // body cells are empty every column gets colWidth.
        columnWidths.Add(maxValueLength.Sum() == 0 ? colWidth : colWidth * ((double)(length * maxValueLength.Count()) / maxValueLength.Sum()));
      }
    }

    private string GetTableTitle()
    {
      return _reportTable.Caption;
    }
  }  
}
