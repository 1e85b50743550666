/*
 * Plots reference transponders and user-band configurations on a frequency axis, building on
 * CPlot. CTabRefTp feeds it the configuration array, the selected channelizer, the satellite
 * position and a database entry. The position and database setters call Invalidate so the plot
 * repaints, while the channelizer setter leaves repainting to the caller. paint_tp and paint_ub
 * share one pen and change its colour, width and dash style as they draw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal partial class CTpEditor : CPlot
{
    private int m_channelizer;
    private DB_Ref_Transponder[] m_tp;
    private DB_DEV_Config[] m_cfg;
    private POSITION m_position;
    private Point? m_pt;

    public int Channelizer { set { m_channelizer = value; } get { return m_channelizer; } }

    /// <summary>
    /// Null entries and entries without transponders are ignored, keeping the previous transponder
    /// list.
    /// </summary>
    public DB_Ref_Entry Database { set { if (value != null) { DB_Ref_Transponder[] tp = value.Transponders; if (tp != null) { m_tp = tp;    Invalidate(); } } } }
    public POSITION Position { set { if (m_position != value) { m_position = value;    Invalidate(); } } }

    /// <summary>
    /// If the body throws, done stays false and the finally block disposes the partly built plot
    /// before the exception continues.
    /// </summary>
    public CTpEditor(CResource resource, Panel panel) : base(resource, panel, new CPlot.ScaleInfo(CBand.Ku().get_Frequency(BAND.LOW), 40, 100, CBand.Ku().get_Frequency(BAND.HIGH)), new CPlot.ScaleInfo())
    {
        bool done = false;
        try
        {
            Layout = GRID.CENTER;
            Database = null;
            
            Mouse = new MouseHandler(editor_MouseMove, editor_MouseDown, editor_MouseUp, editor_MouseLeave);
            done = true;
        }
        finally { if (!done) { Dispose(true); } }
    }

    public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap)
    {
        m_cfg = config;
    }

    /// <summary>
    /// Moves the zoom level by step, clamps it to -5 through 0, and sets the x-axis step for that
    /// level: -5 gives 1, -4 gives 5, -3 gives 10, -2 gives 25, -1 gives 50, 0 gives 100. Example:
    /// level -1 with step -3 becomes -4 and a step of 5, while level 0 with step +1 clamps back to
    /// 0. The clamped level is returned for the caller to keep.
    /// </summary>
    protected override int zoom(int index, int step)
    {
        index += step;

        ScaleInfo scale = ScaleInfoX;

        if (index <= -5) { scale.step = 1; index = -5; }
        else if (-4 == index) { scale.step = 5; }
        else if (-3 == index) { scale.step = 10; }
        else if (-2 == index) { scale.step = 25; }
        else if (-1 == index) { scale.step = 50; }
        else if (0 <= index) { scale.step = 100; index = 0; }

        Invalidate();

        return index;
    }

    /// <summary>
    /// Fills and outlines the trapezoid in black, then draws a thick light-gray tick at the middle
    /// of its top edge, between points 1 and 2, from the base to 4 pixels past the top.
    /// </summary>
    private void paint_tp(Graphics g, ref RectangleF area, PointF[] trapezoid, Brush brush)
    {
        Color color = Color.Black;

        m_pen.Color = color;
        m_pen.Width = 1;
        g.FillPolygon(brush, trapezoid);
        g.DrawLines(m_pen, trapezoid);

        color = Color.LightGray;

        m_pen.Color = color;
        m_pen.Width = 3;

        double x1 = trapezoid[2].X;
        float x2 = (float)((trapezoid[1].X + x1) * 0.5);

        double y1 = trapezoid[0].Y;
        float sy;
        // Screen y grows downward, so a base below the top means the shape points up and the tick
        // extends upward; otherwise it extends downward.
        if (y1 > trapezoid[1].Y) { sy = -4; }
        else { sy = 4; }

        g.DrawLine(m_pen, x2, (float)(trapezoid[1].Y + sy), x2, trapezoid[0].Y);    // DRAW TICK
    }

    /// <summary>
    /// Draws a user band as a bar 10 pixels beyond the trapezoid's top, above for vertical
    /// polarization and below for horizontal, with dashed edges back to the base and the
    /// channelizer label centred on the span.
    /// </summary>
    private void paint_ub(Graphics g, ref RectangleF area, Color color, DB_DEV_Config cfg, bool fill)
    {
        bool vert = cfg.Polarization == POLARIZATION.VERTICAL;
        decimal offset = cfg.Transponder;
        PointF[] trapezoid = Trapezoid((float)offset, cfg.Bandwidth, cfg.Bandwidth, vert);

        m_pen.Color = color;
        m_pen.Width = 2;

        RectangleF rect;
        float px0 = trapezoid[0].X;
        float px1 = trapezoid[3].X;
        float py;
        float pz;

        if (vert)
        {
            py = trapezoid[1].Y - 10;
            pz = py - 2;

            rect = new RectangleF(px0, py, px1 - px0, trapezoid[0].Y - py);
        }
        else
        {
            py = trapezoid[1].Y + 10;
            pz = (float)(py + 14);

            rect = new RectangleF(px0, trapezoid[0].Y, px1 - px0, py - trapezoid[0].Y);
        }

        if (fill)
        {
            // Clearing the top bit of the ARGB value drops an opaque alpha to half, e.g.
            // 0xFFFF0000 becomes 0x7FFF0000, so the fill is semi-transparent.
            Color value = Color.FromArgb(color.ToArgb() & 0x7FFFFFFF);
            using (Brush fillBrush = new SolidBrush(value))
                g.FillRectangle(fillBrush, rect);
        }

        float pw = py + 0;
        g.DrawLine(m_pen, px0, pw, px1, pw);

        m_pen.Width = 1;
        m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
        g.DrawLine(m_pen, px0, py, px0, trapezoid[0].Y);
        g.DrawLine(m_pen, px1, py, px1, trapezoid[0].Y);
        // The pen is shared with other painting, so its dash style is restored here.
        m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

        using (Brush textBrush = new SolidBrush(color))
            g.DrawString(cfg.Channelizer, m_bold, textBrush, (float)((px1 + px0) * 0.5), pz, m_format);
    }

    private void editor_MouseDown(object sender, MouseEventArgs e)
    {
        
    }
    private void editor_MouseUp(object sender, MouseEventArgs e)
    {
        
    }

    private void editor_MouseLeave(object sender, EventArgs e)
    {
        // Clears the last pointer position and repaints.
        m_pt = null;    Invalidate();
    }
}
