using System;
using System.Windows.Forms;
using System.Drawing;


//----------------------------------------------------------------------------

namespace FTM.Shared.Controls {
  /// <summary>
  /// Hosts an invisible menu strip carrying an edit menu. Both Dispose and the finalizer run
  /// Cleanup.
  /// </summary>
  public class HiddenMenuManager : IDisposable
  {
    #region data 

    private ContainerControl _container = null;
    private Control.ControlCollection _collection = null;

    private MenuStripEx _menuStrip;
    private ToolStripMenuItem _menuItem;
    private EditMenuManager _editMenuManager;
    #endregion
    #region construction

    private HiddenMenuManager() { }

    /// <summary>
    /// Constructor where a control collection hosts the hidden menus.
    /// </summary>
    /// <param name="collection"></param>
    public HiddenMenuManager(Control.ControlCollection collection) {
      _collection = collection;
      this.PopulateMenuItems();
      // PopulateMenuItems must run first because it creates _menuStrip.
      _collection.Add(_menuStrip);
    }

    /// <summary>
    /// Constructor where a container hosts the hidden menus.
    /// </summary>
    /// <param name="container"></param>
    public HiddenMenuManager(ContainerControl container) {
      _container = container;
      this.PopulateMenuItems();
      _container.Controls.Add(_menuStrip);
    }

    /// <summary>
    /// Fill a ToolStripMenuItem with menu items to trick the ApplicationClipboardMenuCommandState.
    /// </summary>
    private void PopulateMenuItems() {
      // The fillers exist before ConnectMenus is called, so the edit manager gets a drop-down that
      // already has items.
      _menuItem = new ToolStripMenuItem();
      _menuItem.DropDownItems.Add("filler1").Visible = false;
      _menuItem.DropDownItems.Add("filler2").Visible = false;
      _menuItem.DropDownItems.Add("filler3").Visible = false;
      _menuItem.DropDownItems.Add("filler4").Visible = false;
      _menuItem.DropDownItems.Add("filler5").Visible = false;
      _menuItem.DropDownItems.Add("filler6").Visible = false;
      _menuItem.DropDownItems.Add("filler7").Visible = false;
      _menuItem.DropDownItems.Add("filler8").Visible = false;
      _menuItem.DropDownItems.Add("filler9").Visible = false;
      _menuItem.DropDownItems.Add("filler10").Visible = false;
      _menuItem.DropDownItems.Add("filler11").Visible = false;
      _menuItem.DropDownItems.Add("filler12").Visible = false;
      _menuItem.DropDownItems.Add("filler13").Visible = false;
      _menuItem.DropDownItems.Add("filler14").Visible = false;
      
      _menuStrip = new MenuStripEx();
      _menuStrip.Dock = DockStyle.None;
      _menuStrip.SuppressHighlighting = false;
      _menuStrip.ClickThrough = true;
      _menuStrip.Size = new Size(1, 1); //a zero height MenuStrip pukes
      // With Dock None and a negative location, the strip sits outside the visible client area.
      _menuStrip.Location = new System.Drawing.Point(-10, -10);

      _menuStrip.Visible = false; // Important! Hide MenuStrip
      _menuStrip.Items.Add(_menuItem);

      _editMenuManager = new EditMenuManager();
      _editMenuManager.ConnectMenus(_menuItem);
    }

    #endregion

    #region destruction

    /// <summary>
    /// C# Finalize method. Cannot be called explicitly. The controls belong to their UI thread, so
    /// Cleanup is posted there, through the strip or the nearest host with a handle.
    /// </summary>
    ~HiddenMenuManager() {
      try {
        _menuStrip?.BeginInvoke(new Action(this.Cleanup));
      }
      catch (InvalidOperationException) {
        // No handle to post through: the host is gone or not shown, and disposes the strip itself.
      }
    }




    /// <summary>
    /// Clear all references.
    /// </summary>
    public void Cleanup() {
      // The hosts are cleared last, so a second call, such as the finalizer after Dispose, does
      // nothing.
      if(_container != null || _collection != null) {
        _editMenuManager = null;

        _menuItem.Dispose();
        _menuItem = null;
        
        _menuStrip.Dispose();
        _menuStrip = null;

        _container = null;
        _collection = null;
      }

    }
    
    void IDisposable.Dispose() {
      Cleanup();
    }
    #endregion
  }
}
