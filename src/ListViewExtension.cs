/*
 * Extends ListView to select and focus the item at an index and give the list input focus,
 * ignoring any exception, such as an out-of-range index.
 */
using System;
using System.Windows.Forms;


namespace FTM.Shared.Controls {
  public static class ListViewExtension {

    public static void SelectItemByIndex(this ListView listView, Int32 index) {
      try {
        listView.Items[index].Selected = true;
        listView.Items[index].Focused = true;
        listView.FocusedItem = listView.Items[index];
        listView.Select();
      }
      catch(Exception ){
      }
    }
  }
}
