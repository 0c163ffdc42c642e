// Stand-in for the visual-scripting host's element interface assembly (CYNOTEC.TPS.VisualScripting.ElementInterface),
// which cannot be had here: only the members that the elements and ScriptBase call.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CYNOTEC.TPS.Common.Model.API;

namespace CYNOTEC.TPS.VisualScripting.ElementInterface
{
  /// <summary>Base class of every element the host shows in its designer and runs.</summary>
  public abstract class VisualScriptElement
  {
    protected VisualScriptElement() { }
    protected VisualScriptElement(IVisualScriptElementRuntimeHost host) { }

    public ElementDescription Description { get; set; }
    public string CategorizationTag { get; set; }
    public abstract string DisplayName { get; }
    public virtual bool RequiresDetailedView => false;
    public virtual bool RequiresRuntimeConsole => false;
    public virtual bool RequiresRuntimeWindow => false;
    public virtual bool RequiresDatabaseModifications => false;
    public virtual bool RequiresStructureNameDictionary => false;
    public virtual IDesignTimeDetails DesignTimeDetails => null;
    public virtual IEnumerable<KeyValuePair<string, IEnumerable<string>>> AllowedOptions => new KeyValuePair<string, IEnumerable<string>>[0];
    public virtual void SetOption(string key, string value) { }
    public virtual KeyValuePair<string, string> DetailsText => new KeyValuePair<string, string>();
    public virtual void SetDetailsText(string text) { }
  }

  public class ElementDescription
  {
    public string ElementFunction { get; set; }
    public string Inputs { get; set; }
    public string Output { get; set; }
  }

  /// <summary>Marks the methods the host calls to execute an element.</summary>
  [AttributeUsage(AttributeTargets.Method)]
  public sealed class ActionPackExecuteMethodAttribute : Attribute { }

  /// <summary>Marks an assembly as an action pack whose elements the host loads.</summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class ActionPackDLLAttribute : Attribute { }

  /// <summary>Settings an element edits at design time and reads back at run time.</summary>
  public interface IDesignTimeDetails
  {
    UserControl View { get; }
    object Data { get; set; }
    Type DataType { get; }
    Type[] IncomingType { get; set; }
    bool IsContentValid { get; }
    void SaveChanges();
    void DiscardChanges();
  }

  /// <summary>What the host hands each element at run time.</summary>
  public interface IVisualScriptElementRuntimeHost
  {
    ScriptContext Context { get; }
    string ScriptName { get; }
    List<StructureNameDictionary<string, List<string>>> StructureNameDictionary { get; }
    ContentControl GetViewForElement(int viewIdentifier, string viewHeader);
  }

  /// <summary>One entry of the structure-name dictionary file: a structure name and its aliases.</summary>
  [Serializable]
  public class StructureNameDictionary<TKey, TValue>
  {
    public TKey Key { get; set; }
    public TValue Value { get; set; }
  }
}
