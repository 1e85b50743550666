/*
 * Draws the transponder editor and redraws it as the pointer moves. paint clears the view, draws
 * the grid, then transponder trapezoids coloured by polarization, and the available user bands of
 * the current position with the channelizer band in red. Last it shows the frequency under the
 * pointer, which editor_MouseMove stores before invalidating.
 */
using System.Drawing;
using System.Windows.Forms;

internal partial class CTpEditor
{
    protected override void paint(Graphics g, RectangleF area)
    {
        g.Clear(Color.White);
        // Vertical transponders are drawn above the axis and horizontal ones below it.
        paint_grid(true, false);
        if (m_tp != null)
        {
            // Alpha 224 keeps overlapping transponders partly visible.
            Brush vertical = new SolidBrush(Color.FromArgb(224, 247, 172, 0));
            Brush horizontal = new SolidBrush(Color.FromArgb(224, 60, 218, 236));
            foreach (DB_Ref_Transponder tp in m_tp)
            {
                bool up = tp.Polarization == POLARIZATION.VERTICAL;
                paint_tp(g, ref area, Trapezoid((float)tp.Frequency, tp.Top, tp.Bottom, up), up ? vertical : horizontal);
            }
        }
        if (m_cfg != null)
        {
            for (int i = 0; i < m_cfg.Length; i++)
            {
                DB_DEV_Config cfg = m_cfg[i];
                if (cfg != null && cfg.Available && cfg.Position == m_position)
                    paint_ub(g, ref area, i == m_channelizer ? Color.Red : Color.DarkBlue, cfg, i == m_channelizer);
            }
        }
        if (m_pt != null)
            paint_coordinates(this[(float)m_pt.Value.X] + " MHz");
    }

    private void editor_MouseMove(object sender, MouseEventArgs e)
    {
        m_pt = e.Location;
        Invalidate();
    }
}
