using System.Drawing;
using System.Windows.Forms;

public partial class CUbEditor
{
    protected override void paint(Graphics g, RectangleF area)
    {
        g.Clear(Color.White);
        paint_grid(true, false);
        for (int i = 0; i < m_config.Length; i++)
        {
            DB_DEV_Config cfg = m_config[i];
            if (cfg != null && cfg.Available)
                paint_ub(g, ref area, this[cfg], cfg, i == m_channelizer ? Color.Red : Color.Black);
        }
        if (m_pt != null)
            paint_coordinates(this[(float)m_pt.Value.X] + " MHz");
    }

    /// <summary>Band under the point and which part of it, OUTSIDE when none.</summary>
    private POINTER hit(Point p, out int index)
    {
        for (index = 0; index < m_config.Length; index++)
        {
            DB_DEV_Config cfg = m_config[index];
            if (cfg == null || !cfg.Available) continue;
            POINTER pointer = Intersection(Trapezoid((float)cfg.Frequency, cfg.Bandwidth, cfg.Bandwidth + m_gap, up: true), p.X, p.Y);
            if (pointer != POINTER.OUTSIDE) return pointer;
        }
        index = -1;
        return POINTER.OUTSIDE;
    }

    /// <summary>Selects the band under the pointer and remembers where a drag starts.</summary>
    private void editor_MouseDown(object sender, MouseEventArgs e)
    {
        int index;
        POINTER pointer = hit(e.Location, out index);
        if (pointer == POINTER.OUTSIDE) return;
        m_selected = m_config[index];
        m_pointer = pointer;
        m_down = e.Location;
        m_freq = (int)m_selected.Frequency;
        m_bw = m_selected.Bandwidth;
        m_channelizer = index;
        if (m_ubSelected != null) m_ubSelected(m_selected);
        Invalidate();
    }

    /// <summary>
    /// Dragging the middle of a band moves it, dragging an edge widens or narrows it (outside the
    /// dynamic mode); otherwise the cursor shows what a drag would do.
    /// </summary>
    private void editor_MouseMove(object sender, MouseEventArgs e)
    {
        m_pt = e.Location;
        if (m_down != null && m_selected != null && m_mode != CDevChannel.MODE.DYNAMIC)
        {
            int delta = this[(float)e.X] - this[(float)m_down.Value.X];
            switch (m_pointer)
            {
                case POINTER.CENTER: m_selected.Frequency = m_freq + delta; break;
                case POINTER.LEFT: m_selected.Bandwidth = m_bw - 2 * delta; break;
                case POINTER.RIGHT: m_selected.Bandwidth = m_bw + 2 * delta; break;
            }
            if (m_ubModified != null) m_ubModified(m_selected);
        }
        else
        {
            int index;
            POINTER pointer = hit(e.Location, out index);
            Cursor = (pointer == POINTER.LEFT || pointer == POINTER.RIGHT) ? Cursors.SizeWE : pointer == POINTER.CENTER ? Cursors.Hand : Cursors.Default;
        }
        Invalidate();
    }
}
