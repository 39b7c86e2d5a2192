namespace Quaretix.InShop.ShopManager {
  using System;
  using System.Collections.Generic;

  /// <summary>How a shop form sends its data.</summary>
  public enum MethodEnum { get, post }

  /// <summary>
  /// normal: every shop form writes an empty __VIEWSTATE that the page fills when it renders;
  /// onDemand: a form writes the value itself, and only where postback script or an HTML form needs it.
  /// </summary>
  public enum ViewStateEnum { normal, onDemand }

  /// <summary>A tag's attributes by name (case-insensitive), as ProcessTag receives them.</summary>
  public class InShopModuleParametersTable : Dictionary<string, string> {
    public InShopModuleParametersTable() : base( StringComparer.OrdinalIgnoreCase ) {
    }
  }

  /// <summary>The options of a select (text Name, value Value) and the index of the selected one, -1 for none.</summary>
  public class InshopSelectTable : List<InshopSelectTable.Item> {
    public int SelIndex = -1;

    public class Item {
      public string Name { get; set; }
      public string Value { get; set; }
    }
  }

  /// <summary>Set by a tag cache that is not part of this library; ShopManager.TagCachingContext stays null without it.</summary>
  public class TagCachingContext {
    public bool IsCachingPossible { get; set; }
    public bool PostProcessingRequired { get; set; }
  }

  public enum ParseType { ApoVar }

  /// <summary>Designer metadata: how a tag attribute's value is parsed.</summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class ParsingTypeAttribute : Attribute {
    public ParsingTypeAttribute( ParseType type ) {
      Type = type;
    }
    public ParseType Type { get; }
  }

  /// <summary>Designer metadata: the attribute's value is taken as it is.</summary>
  [AttributeUsage( AttributeTargets.Property )]
  public class NotParseableAttribute : Attribute {
    public NotParseableAttribute( bool notParseable ) {
      NotParseable = notParseable;
    }
    public bool NotParseable { get; }
  }
}
