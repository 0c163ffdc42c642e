/*
 * Builds the editing panel for the image element and converts between its controls and an
 * AddImageDetailsData. The panel is a grid holding a path box with a Browse button, a caption box
 * and a header check box. Browse fills the path box only with an image file of at most 10 MB.
 * Reading Data loads the file named in the path box and stores it as PNG bytes, together with the
 * caption, path and check state, in one shared m_data instance, which it then returns. Setting
 * Data copies a stored instance back into m_data and the controls.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using CYNOTEC.TPS.Common.Model.Types;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Generates design Time details for the Add Image Script element.
  /// </summary>
  public class AddImageDesignTimeDetails : IDesignTimeDetails
  {
    public AddImageDesignTimeDetails()
    {
      // Create and add a user control.
      //
      var view = new UserControl
      {
        MinWidth = 500
      };


      var grid = new Grid
      {
      };

      // add rows
      //
      var row1 = new RowDefinition();
      var row2 = new RowDefinition();
      var row3 = new RowDefinition();

      row1.Height = GridLength.Auto;
      row2.Height = GridLength.Auto;
      row3.Height = GridLength.Auto;

      grid.RowDefinitions.Add(row1);
      grid.RowDefinitions.Add(row2);
      grid.RowDefinitions.Add(row3);

      // add columns
      //
      var col0 = new ColumnDefinition();
      var col1 = new ColumnDefinition();
      var col2 = new ColumnDefinition();

      col0.Width = GridLength.Auto;
      // The middle column takes all width left over by the label and button columns, so the text
      // boxes stretch across the 500-pixel minimum view.
      col1.Width = new GridLength(1.0, GridUnitType.Star);
      col2.Width = GridLength.Auto;

      grid.ColumnDefinitions.Add(col0);
      grid.ColumnDefinitions.Add(col1);
      grid.ColumnDefinitions.Add(col2);

      // Add textbox for the path.
      //
      var imagePathLabel = new Label
      {
        Content = "File path to the image",
        Margin = new Thickness(0, 0, 4, 8),
        Foreground = m_brushDarkText
      };
      grid.Children.Add(imagePathLabel);

      Grid.SetColumn(imagePathLabel, 0);
      Grid.SetRow(imagePathLabel, 0);

      m_pathTextBox.Text = string.Empty;
      m_pathTextBox.Height = 26;
      m_pathTextBox.Margin = new Thickness(0, 0, 0, 8);


      grid.Children.Add(m_pathTextBox);

      Grid.SetColumn(m_pathTextBox, 1);
      Grid.SetRow(m_pathTextBox, 0);

      // Add browse button.
      //
      m_browseFileButton.Content = "Browse...";
      m_browseFileButton.Height = 26;
      m_browseFileButton.Width = 100;
      m_browseFileButton.Margin = new Thickness(4, 0, 0, 8);
      m_browseFileButton.HorizontalAlignment = HorizontalAlignment.Left;

      // Application.Current is null when no WPF application hosts the control; in that case, or
      // when the resource is missing, the button keeps its default style.
      if (Application.Current != null)
      {
        var resource = Application.Current.TryFindResource("VScr_ButtonStyle");
        if (resource != null)
        {
          m_browseFileButton.Style = (Style) resource;
        }
      }

      m_browseFileButton.Click += BrowseFileButtonClick;

      grid.Children.Add(m_browseFileButton);

      Grid.SetColumn(m_browseFileButton, 2);
      Grid.SetRow(m_browseFileButton, 0);

      var imageCaptionsLabel = new Label
      {
        Content = "Image captions",
        Margin = new Thickness(0, 0, 4, 0),
        Foreground = m_brushDarkText
      };
      grid.Children.Add(imageCaptionsLabel);

      Grid.SetColumn(imageCaptionsLabel, 0);
      Grid.SetRow(imageCaptionsLabel, 1);

      m_imageCaptionTextBox.Height = 26;

      grid.Children.Add(m_imageCaptionTextBox);

      Grid.SetColumn(m_imageCaptionTextBox, 1);
      Grid.SetRow(m_imageCaptionTextBox, 1);

      var insertImageToHeader = new Label
      {
        Content = "Insert image to the header",
        Margin = new Thickness(0, 6, 4, 0),
        VerticalAlignment = VerticalAlignment.Center,
        Foreground = m_brushDarkText
      };

      grid.Children.Add(insertImageToHeader);

      Grid.SetColumn(insertImageToHeader, 0);
      Grid.SetRow(insertImageToHeader, 3);

      m_checkBox.Margin = new Thickness(0, 8, 0, 0);
      m_checkBox.VerticalAlignment = VerticalAlignment.Center;

      grid.Children.Add(m_checkBox);

      Grid.SetColumn(m_checkBox, 1);
      Grid.SetRow(m_checkBox, 3);


      // add grid to the view.
      //
      view.Content = grid;
      View = view;
    }

    private void BrowseFileButtonClick(object sender, RoutedEventArgs e)
    {
      ShowOpenDialog(out var openFileDialog, out var userClickedOpen);

      // ShowDialog returns null, true or false; only true, meaning a file was confirmed, goes on.
      if (userClickedOpen != true)
      {
        return;
      }

      // Validate the image. Check for size.
      //
      var imageFile = new FileInfo(openFileDialog.FileName);

      // Size of the file exceeds the limit
      if (imageFile.Length > 10485760L)
      {
        // 10485760 bytes is 10 × 1024 × 1024, so a file of exactly that size is accepted and one
        // byte more is rejected, leaving the path box unchanged.
        MessageBox.Show("The size of the file exceeds the limit of " + 10 + " MB");
        return;
      } 

      m_pathTextBox.Text = openFileDialog.FileName;
    }

    private static void ShowOpenDialog(out OpenFileDialog openFileDialog, out bool? userClickedOpen)
    {
      openFileDialog = new OpenFileDialog
      {
        Filter = "Image|*.png;*.jpg;*.jpeg",
        Title = "Select Image to be added to the document."
      };

      userClickedOpen = openFileDialog.ShowDialog();
    }

    /// <summary>
    /// Gets and sets the data of the script element.
    /// </summary>
    public Object Data
    {
      get
      {
        // first check path textbox
        //
        if (string.IsNullOrWhiteSpace(m_pathTextBox.Text))
        {
          // An empty or blank path yields null instead of data.
          return null;
        }

        // The file is reloaded on every read, so bytes restored by the setter are replaced by the
        // file's current content, and null comes back when the file can no longer be loaded.
        var image = GetImage();
        if (image == null)
        {
          return null;
        }

        using (var pngStream = new MemoryStream())
        {
          try
          {
            // Whether the source is PNG or JPEG, the stored bytes are PNG; the image is disposed
            // in finally so the file lock held by Image.FromFile is released even when saving
            // throws.
            image.Save(pngStream, System.Drawing.Imaging.ImageFormat.Png);
            m_data.ImageInBytes = pngStream.ToArray();
          }
          finally
          {
            image.Dispose();
          }
        }

        m_data.InsertImageToHeader = m_checkBox.IsChecked.Value;
        m_data.ImagePath = m_pathTextBox.Text;
        m_data.Caption = m_imageCaptionTextBox.Text;


        // The same m_data instance is returned on every read, so a caller holding an earlier
        // result sees the values of later reads.
        return m_data;
      }
      set
      {
        // Only a non-null AddImageDetailsData is accepted, and its fields are copied rather than
        // the instance, so m_data stays owned by this object.
        if (value == null)
        {
          throw new ArgumentNullException("value cannot be null.");
        }

        if (!(value is AddImageDetailsData))
        {
          throw new InvalidCastException("value cannot be casted to AddImageDetailsData.");
        }

        m_data.ImageInBytes = ((AddImageDetailsData) value).ImageInBytes;
        m_data.ImagePath = ((AddImageDetailsData) value).ImagePath;
        m_data.Caption = ((AddImageDetailsData)value).Caption;
        // The controls are refreshed from the copied values; ImageInBytes has no control and lives
        // only in m_data until the next read replaces it.
        m_pathTextBox.Text = m_data.ImagePath;
        m_imageCaptionTextBox.Text = m_data.Caption;

        m_checkBox.IsChecked = ((AddImageDetailsData) value).InsertImageToHeader;
        m_data.InsertImageToHeader = ((AddImageDetailsData) value).InsertImageToHeader;
        m_checkBox.IsChecked = m_data.InsertImageToHeader;
      }
    }
    
    private System.Drawing.Image GetImage()
    {
      System.Drawing.Image image;
      try
      {
        // Image.FromFile throws FileNotFoundException for a missing file, OutOfMemoryException for
        // content that is not a valid image format, and ArgumentException for some bad paths;
        // these three become null, while any other exception reaches the caller.
        image = System.Drawing.Image.FromFile(m_pathTextBox.Text);
      }
      catch (FileNotFoundException)
      {
        return null;
      }
      catch (OutOfMemoryException)
      {
        return null;
      }
      catch (ArgumentException)
      {
        return null;
      }

      return image;
    }

    public UserControl View { get; set; }

    public Type[] IncomingType { get; set; }

    public DoseValue.DoseUnit EclipseDoseUnit { get; set; }

    public bool IsContentValid
    {
      get
      {
        return true;
      }
    }

    public void SaveChanges()
    {
    }

    public void DiscardChanges()
    {
    }

    public Type DataType => typeof(AddImageDetailsData);

    private readonly AddImageDetailsData m_data = new AddImageDetailsData();

    private readonly TextBox m_pathTextBox = new TextBox();
    private readonly Button m_browseFileButton = new Button();
    private readonly TextBox m_imageCaptionTextBox = new TextBox();
    private readonly CheckBox m_checkBox = new CheckBox();
    /// <summary>
    /// Shared by all three labels as their text colour.
    /// </summary>
    private readonly SolidColorBrush m_brushDarkText = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = 57, G = 74, B = 89 });
  }
}
