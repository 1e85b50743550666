using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

/// <summary>
/// Summary description for DataGridViewCheckBoxHeaderCell.
/// </summary>
public class DatagridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
{
    /// <summary>
    /// Raised after each click with the new checked state. Setting Checked directly does not raise
    /// it.
    /// </summary>
    public delegate void CheckedChangedEventHandler(bool @checked);
    public event CheckedChangedEventHandler CheckedChanged;

    private bool m_Checked = false;
    #region Properties

    public bool Checked
    {
        get{return m_Checked;}
        set{m_Checked = value;}
    }

    public DatagridViewCheckBoxHeaderCell()
    {
        try
        {
            // Gives the header an empty value. If that fails, the cell is disposed before the
            // exception goes on.
            Value = "";
        }
        catch
        {
            base.Dispose(true);
            throw;
        }
    }
    #endregion

    protected void OnCheckedChanged(bool value)
    {
        CheckedChangedEventHandler handler = CheckedChanged;
        if (handler != null)
        {
            handler(value);
        }
    }

    protected override void Paint(Graphics graphics,Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
        DataGridViewElementStates dataGridViewElementState, Object value,
        Object formattedValue, string errorText,
        DataGridViewCellStyle cellStyle,
        DataGridViewAdvancedBorderStyle advancedBorderStyle,
        DataGridViewPaintParts paintParts)
    {
        //Paint the base first
        base.Paint(graphics,clipBounds, cellBounds, rowIndex, dataGridViewElementState, 
            value, formattedValue, errorText, cellStyle,
            advancedBorderStyle, paintParts);

        //Determine the checkbox posistion 
        CheckBoxState box_state;
        if (!m_Checked)
        {
            box_state = CheckBoxState.UncheckedNormal;
        }
        else
        {
            box_state = CheckBoxState.CheckedNormal;
        }
        Size glyph_size = CheckBoxRenderer.GetGlyphSize(graphics, box_state);

        // Spare room around the glyph. For example, a 100x24 cell with a 13x13 glyph leaves 87 and
        // 11, so the box is drawn 43 and 5 px into the cell. A negative value, where the glyph is
        // larger than the cell, is clamped to 0.
        int glyph_x = (cellBounds.Width - glyph_size.Width);
        int glyph_y = (cellBounds.Height - glyph_size.Height);
        int x = ( glyph_y < 0 ) ? 0 : glyph_y / 2;
        int y = ( glyph_x < 0 ) ? 0 : glyph_x / 2;
        
        Point pt = new Point(cellBounds.X + y, cellBounds.Y + x);
        CheckBoxRenderer.DrawCheckBox(graphics, pt, box_state);
      
    }

    //Handler for when a user clicks on the header.
    protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
    {
        // Toggles before the base handler and the event, so listeners always see the new state.
        bool val = !m_Checked;
        m_Checked = val;
        base.OnMouseClick (e);
        OnCheckedChanged(Checked);
    }

}
