/*
 * ListBox.cs
 */

using System;
using System.Windows.Forms;

/// <summary>
/// Wraps a CheckedListBox of T items and raises a typed SelectedIndexChanged event when the
/// selection moves to a new index. The base class takes the highlighted row as the selection.
/// CFHRadioListBox takes the single checked row instead and keeps only the clicked row checked.
/// CFHTriStateCheckedListBox treats Indeterminate as a lock that user clicks cannot change and
/// reports other check changes through ItemCheck. Subclasses change behavior by overriding
/// getSelectedItem and selectedIndexChanged; the base constructor wires the latter as a virtual
/// delegate, so overrides receive the events.
/// </summary>
public class CFHCheckedListBox<T>
{
  public delegate void SelectedIndexChangedEventHandler(T selected);
  public event SelectedIndexChangedEventHandler SelectedIndexChanged;
  
  protected CheckedListBox m_clb;
  /// <summary>
  /// The last index reported; it starts as the constructor's selected index, so choosing that index
  /// again raises nothing.
  /// </summary>
  protected int m_selected;
  
  
  // INTERFACE
  
  public int SelectedIndex
  {
    get {
      return getSelectedItem();
    }
    set {
      // Out-of-range values, including -1, are ignored without error.
      if (value >= 0 && value < m_clb.Items.Count) {
        m_clb.SelectedIndex = value;
      }
    }
  }

  public bool get_Checked(int index)
  {
    if (index >= 0 && index < m_clb.Items.Count) {
      return m_clb.GetItemChecked(index);
    }
    return false;
  }

  /// <summary>
  /// There is no bounds check here, so an invalid index throws from the Items collection.
  /// </summary>
  public T this[int index]
  {
    get {
      return (T)m_clb.Items[index];
    }
  }

  public int Count
  {
    get {
      return m_clb.Items.Count;
    }
  }

  public CFHCheckedListBox(CheckedListBox clb, T[] arr, int selected)
  {
    m_clb = clb;
    m_selected = selected;
    
    for (int i = 0; i < arr.Length; i++) {
      clb.Items.Add(arr[i]);
      // Only the index given as selected is checked; an out-of-range value leaves every item
      // unchecked.
      clb.SetItemChecked(i, i == selected ? true : false);
    }
    m_clb.SelectedIndexChanged += new EventHandler(selectedIndexChanged);
  }
  
  public void Add(T obj, bool @checked)
  {
    m_clb.Items.Add(obj);
    m_clb.SetItemChecked(m_clb.Items.Count - 1, @checked);
  }
  
  // VIRTUAL
  
  protected virtual int getSelectedItem()
  {
    return m_clb.SelectedIndex;
  }
  
  // HANDLERS
  
  protected virtual void selectedIndexChanged(Object sender, EventArgs e)
  {
    int idx = getSelectedItem();
    // No selection (-1) or a repeat of the last index raises nothing; this also absorbs the
    // repeated calls from Click and DoubleClick in CFHRadioListBox.
    if (idx >= 0 && idx != m_selected) {
      
      m_selected = idx;
      
      SelectedIndexChangedEventHandler sc;
      T item = this[idx];
      sc = SelectedIndexChanged;
      if (sc != null) {
        sc(item);
      }
    }
  }
}


public class CFHRadioListBox<T> : CFHCheckedListBox<T>
{
  // CTOR
  public CFHRadioListBox(CheckedListBox clb, T[] arr, int selected) : base(clb, arr, selected)
  {
    // Clicks also route here, so checks are re-applied even when a click leaves the highlighted
    // row unchanged.
    m_clb.Click += new EventHandler(selectedIndexChanged);
    m_clb.DoubleClick += new EventHandler(selectedIndexChanged);
  }
  
  // OVERRIDES
  
  protected override int getSelectedItem()
  {
    // Returns the first checked index, or -1 when none is checked.
    for (int i = 0; i < m_clb.Items.Count; i++)
    {
      if (m_clb.GetItemChecked(i))
        return i;
    }
    return -1;
  }
  
  protected override void selectedIndexChanged(System.Object sender, System.EventArgs e)
  {
    for (int i = 0; i < m_clb.Items.Count; i++)
    {
      // Everything except the highlighted row is unchecked first, so the base handler's
      // getSelectedItem call finds the highlighted row.
      m_clb.SetItemChecked(i, i == m_clb.SelectedIndex);
    }
    base.selectedIndexChanged(sender, e);
  }
}


public class CFHTriStateCheckedListBox<T> : CFHCheckedListBox<T>
{

  public delegate void ItemCheckEventHandler(T selected, bool @checked);
  public event ItemCheckEventHandler ItemCheck;

  /// <summary>
  /// True only while the Locked setter is clearing a lock.
  /// </summary>
  private bool m_unlocking;
  
  
  // INTERFACE

  [System.Runtime.CompilerServices.IndexerName("Locked")]
  public new bool this[int index]
  {
    get {
      if (index >= 0 && index < m_clb.Items.Count) {
        return (m_clb.GetItemCheckState(index) == CheckState.Indeterminate ? true : false);
      }
      return false;
    }
    set {
      if (index >= 0 && index < m_clb.Items.Count) {
        if (value) {
          m_clb.SetItemCheckState(index, CheckState.Indeterminate);
        } else {
          // Unlocking is the one change the ItemCheck handler lets through on a locked item.
          m_unlocking = true;
          if (m_clb.GetItemChecked(index)) {
            m_clb.SetItemCheckState(index, CheckState.Checked);
          } else {
            m_clb.SetItemCheckState(index, CheckState.Unchecked);
          }
          m_unlocking = false;
        }
      }
    }
  }


  // CTOR
  
  public CFHTriStateCheckedListBox(CheckedListBox clb, T[] arr, int selected) : base(clb, arr, selected)
  {
    m_clb.ItemCheck += itemCheck;
  }

  // HANDLERS
  
  protected void itemCheck(System.Object sender, System.Windows.Forms.ItemCheckEventArgs e)
  {
    // User clicks on a locked item are turned back into Indeterminate.
    if (e.CurrentValue == CheckState.Indeterminate && !m_unlocking) {
      e.NewValue = CheckState.Indeterminate;
    }
    
    // Raised for any change to Checked or Unchecked, including an unlock through the setter;
    // locking and blocked clicks raise nothing.
    if (e.NewValue != CheckState.Indeterminate) {
      ItemCheckEventHandler sc;
      bool chk = e.NewValue == CheckState.Checked ? true : false;
      T item = base[e.Index];
      sc = ItemCheck;
      if (sc != null) {
        sc(item, chk);
      }
    }
  }
}
