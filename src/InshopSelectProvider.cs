/*
 * A select list whose options come from a ShopManager tag named after the runtime class, or from a
 * preset Table. Its selected index is kept in ShopManager view state and is matched against the
 * posted value on postback. OnInit loads the tag parameters, fills the items if there are none and
 * restores the saved index. On postback, OnLoad looks up the posted value and saves any index it
 * changes. Render marks the selected item and either sets script attributes or registers them with
 * ShopManager. Because DoProcessTag copies Name into ID and UniqueID returns ID, both the field
 * name and the storage keys follow Name.
 */
namespace Quaretix.InShop.Modules {
  using System;
  using System.ComponentModel;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;
  using Quaretix.InShop.ShopManager;

  public class InshopSelectProvider : HtmlSelect {
    private string _defaultValue = string.Empty;
    private string _OnChange;
    private string _OnClick;
    private int _SelectedIndex;
    private string _name;
    private InshopSelectTable _Table = null;
    ShopManager _SM = null;
    InShopModuleParametersTable parameters = null;

    /// <summary>
    /// Returns the plain ID instead of a container-prefixed one, so page-cache and view-state
    /// lookups keyed by ID match Name once DoProcessTag has copied it.
    /// </summary>
    public override string UniqueID
    {
      get
      {
        return this.ID;
      }
    }

    [Bindable( true )]
    [Category( "Data" )]
    [ParsingType( ParseType.ApoVar )]
    public string OnChange {
      get {
        return _OnChange;
      }
      set {
        _OnChange = value;
      }
    }

    [Bindable( true )]
    [Category( "Data" )]
    [ParsingType( ParseType.ApoVar )]
    public string OnClick {
      get {
        return _OnClick;
      }
      set {
        _OnClick = value;
      }
    }

    /// <summary>
    /// Kept in this class's own field instead of the base selection state; Render is where it is
    /// applied to Items.
    /// </summary>
    public override int SelectedIndex {
      get {
        return _SelectedIndex;
      }
      set {
        _SelectedIndex = value;
      }
    }

    [Bindable( true )]
    [Category( "Appearance" )]
    [ParsingType( ParseType.ApoVar )]
    public string Name {
      get {
        return _name;
      }
      set {
        _name = value;
      }
    }

    [Bindable( true )]
    [Category( "Data" )]
    [ParsingType( ParseType.ApoVar )]
    public string DefaultValue {
      get {
        return _defaultValue;
      }
      set {
        _defaultValue = value;
      }
    }

    public InshopSelectTable Table {
      get {
        return _Table;
      }
      set {
        _Table = value;
      }
    }

    public bool PostedDataDisabled { get; set; }

    public ShopManager SM {
      get {
        if ( _SM == null ) {
          _SM = ShopManager.GetShopManagerForControl( this );
        }
        return _SM;
      }
    }
    protected override void OnInit( EventArgs e ) {
      base.OnInit( e );
      LoadProperties();
    }

    /// <summary>
    /// Inner content always reads as empty and assignments are ignored; options come only from data
    /// binding.
    /// </summary>
    public override string InnerHtml {
      get {
        return string.Empty;
      }
      set {
      }
    }

    public override string InnerText {
      get {
        return string.Empty;
      }
      set {
      }
    }
    protected override void OnLoad( EventArgs e ) {
      // Saves the index only when the posted value actually moved the selection.
      if ( Page.IsPostBack && LoadPostedData() ) SaveProperties();
      base.OnLoad( e );
    }

    protected override void Render( HtmlTextWriter output ) {
      // A negative index falls back to the first item. An index past the end, e.g. 5 with 3 items,
      // marks nothing here.
      int selIndex = SelectedIndex > -1 ? SelectedIndex : 0;
      if ( Items.Count > 0 && Items.Count > selIndex )
        Items[selIndex].Selected = true;

      // With inline script disabled, handlers are registered for the enclosing Form to emit as listeners.
      if ( !String.IsNullOrEmpty( _OnChange ) ) {
        if ( !SM.IsInlineScriptDisabled )
          this.Attributes[ "onchange" ] = OnChange;
        else {
          SM.RegisterControlJSEvent( this, "onchange", OnChange );
        }
      }
      if ( !String.IsNullOrEmpty( _OnClick ) ) {
        if ( !SM.IsInlineScriptDisabled )
          this.Attributes[ "onclick" ] = OnClick;
        else {
          SM.RegisterControlJSEvent( this, "onclick", OnClick );
        }
      }

      base.Render( output );
    }

    /// <summary>
    /// Any exception here is swallowed, leaving the items and index as far as loading got.
    /// </summary>
    private void LoadProperties() {
      try {
        parameters = SM.GetTagParams( this );
        EnsureItems();
        if ( EnableViewState ) {
          Object o;
          if ( SM.TryLoadViewState( ID + "_SelectedIndex", typeof( int ), out o ) ) SelectedIndex = (int)o;
        }
      }
      catch {
      }
    }

    bool LoadPostedData() {
      Object o = null;
      // With PostedDataDisabled set, no lookup is made, so o stays null and the method returns
      // false.
      if ( !PostedDataDisabled ) o = SM.LoadParamFromPageCache( ID );

      if ( o != null ) {
        string item = o.ToString();
        // A negative index (nothing selected yet) takes the posted value too.
        if ( SelectedIndex < 0 || SelectedIndex > Items.Count - 1 || String.Compare( Items[SelectedIndex].Value, item, true ) != 0 ) {
          for ( int i = 0; i < Items.Count; i++ ) {
            if ( String.Compare( Items[i].Value, item, true ) == 0 ) {
              SelectedIndex = i;
              return true;
            }
          }
        }
      }
      return false;
    }

    private void SaveProperties() {
      SM.SaveViewState( ID + "_SelectedIndex", SelectedIndex );
    }

    private void EnsureItems() {
      // Items already present, e.g. declared in markup, are kept and the tag is not called.
      if ( Items.Count == 0 ) DoProcessTag();
    }

    /// <summary>
    /// A preset Table wins over the tag named after the runtime type, so a subclass's class name
    /// selects its data. Binding reads the table's name and value fields and takes its SelIndex.
    /// Failures go to SM.SetLastError instead of propagating.
    /// </summary>
    protected virtual void DoProcessTag() {
      try {
        InshopSelectTable _tmpTable = null;
        if ( _Table == null )
          _tmpTable = (InshopSelectTable)SM.ProcessTag( this.GetType().Name, parameters );
        else
          _tmpTable = _Table;

        DataSource = _tmpTable;
        DataTextField = "name";
        DataValueField = "value";

        SelectedIndex = _tmpTable.SelIndex;

        DataBind();
        // Runs after binding. When items were loaded here, LoadProperties then reads the saved
        // index under Name + "_SelectedIndex".
        ID = Name;
      }
      catch ( Exception ex ) {
        SM.SetLastError( ex );
      }
    }
  }
}
