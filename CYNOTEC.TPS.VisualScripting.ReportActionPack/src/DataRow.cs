/*
 * Wraps one PropertyPathWithDisplayName for data binding. A new display name, a context-menu
 * selection or an incompatible root type updates the wrapped object and then raises
 * PropertyChanged with a null name, which tells WPF that every property may have changed.
 */
using System;
using System.ComponentModel;
using CYNOTEC.TPS.VisualScripting.ElementInterface;

namespace CYNOTEC.TPS.VisualScripting.ReportActionPack
{
  /// <summary>
  /// Provides bindable properties for a PropertyPathWithDisplayName.
  /// </summary>
  public class DataRow : INotifyPropertyChanged
  {
    public DataRow(PropertyPathWithDisplayName propertyPathWithDisplayName)
    {
      PropertyPathWithDisplayName = propertyPathWithDisplayName;
    }

    public void DoContextMenuSelection(PropertyPathContextMenu contextMenu)
    {
      // Each call adds a handler and none is removed; every later property change on that menu
      // replaces the path and clears the display name.
      contextMenu.PropertyChanged += OnContexMenuPropertyChanged;
    }

    public void UpdateRootType(Type newRootType)
    {
      Type oldRootType = PropertyPathWithDisplayName.PropertyPath.RootType;
      // The path is kept when the new root is the same type, derives from the old root, or is
      // mapped back to the old root by GetGenericTypeIfIEnumerable; for example, old root Base
      // with new root Derived keeps it.
      if (oldRootType != newRootType
          && !oldRootType.IsAssignableFrom(newRootType)
          && oldRootType != PropertyPath.GetGenericTypeIfIEnumerable(newRootType))
      {
        PropertyPathWithDisplayName.PropertyPath = new PropertyPath(newRootType);
        OnPropertyChanged();
      }
    }

    public string PropertyDisplayName
    {
      get
      {
        return PropertyPathWithDisplayName.DisplayName;
      }
      set
      {
        PropertyPathWithDisplayName.DisplayName = value;
        OnPropertyChanged();
      }
    }

    public string SelectionAsString
    {
      get
      {
        // Property names are joined with dots, so Plan and Dose show as Plan.Dose.
        return string.Join(".", PropertyPathWithDisplayName.PropertyPath.Properties);
      }
    }

    private void OnContexMenuPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      PropertyPathWithDisplayName.PropertyPath = (sender as PropertyPathContextMenu).SelectedPath;
      PropertyPathWithDisplayName.DisplayName = string.Empty;
      OnPropertyChanged();
    }

    private void OnPropertyChanged()
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public PropertyPathWithDisplayName PropertyPathWithDisplayName
    {
      get;
      private set;
    }
  }
}
