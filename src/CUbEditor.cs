/*
 * Edits a set of user bands (DB_DEV_Config entries) drawn as trapezoids on the frequency axis of
 * the CPlot base. setConfig stores the bands and fits the x range to the first entry's output
 * range. zoom maps levels -5..0 to x steps from 1 to 100, which the base zoom buttons step
 * through. paint_ub draws each band with Trapezoid, using colors from the UbBrush indexers. Mouse
 * handlers are registered with the base view, Intersection classifies a point against a band's
 * trapezoid, and the UserBandModified and UserBandSelected events are exposed for listeners.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public partial class CUbEditor : CPlot
{
    public delegate void UserBandModifiedEventHandler(DB_DEV_Config ub);

    public delegate void UserBandSelectedEventHandler(DB_DEV_Config ub);

    /// <summary>
    /// The part of a band under a point, as returned by Intersection: its flat top, one of its
    /// sloped sides, or none.
    /// </summary>
    private enum POINTER
    {
        CENTER,
        LEFT,
        RIGHT,
        OUTSIDE
    }

    private UserBandModifiedEventHandler m_ubModified;

    private UserBandSelectedEventHandler m_ubSelected;

    /// <summary>
    /// setConfig sets this to -1; otherwise it is read and written only through the Channelizer
    /// property.
    /// </summary>
    private int m_channelizer;

    private Panel m_panel;

    private Point? m_pt;

    private Point? m_down;

    private POINTER m_pointer;

    private int m_freq;

    private int m_bw;

    private DB_DEV_Config[] m_config;

    private DB_DEV_Config m_selected;

    /// <summary>
    /// Extra width, in x units, added to each band's base beyond its bandwidth, so each sloped side
    /// spans half of it.
    /// </summary>
    private int m_gap;

    private CDevChannel.MODE m_mode;

    private string m_en50494;

    private string m_en50607;

    private string m_en50XXX;

    public event UserBandModifiedEventHandler UserBandModified
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            m_ubModified = (UserBandModifiedEventHandler)System.Delegate.Combine(m_ubModified, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            m_ubModified = (UserBandModifiedEventHandler)System.Delegate.Remove(m_ubModified, value);
        }
    }

    public event UserBandSelectedEventHandler UserBandSelected
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            m_ubSelected = (UserBandSelectedEventHandler)System.Delegate.Combine(m_ubSelected, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            m_ubSelected = (UserBandSelectedEventHandler)System.Delegate.Remove(m_ubSelected, value);
        }
    }

    /// <summary>
    /// Starts with an x axis from 900 to 2350 at 40 pixels per 100 units, and a default y scale
    /// that paint_grid leaves unlabelled. If anything in the body throws, the object disposes
    /// itself before the exception propagates.
    /// </summary>
    public CUbEditor(CResource resource, Panel panel)
        : base(resource, panel, new CPlot.ScaleInfo(900, 40, 100, 2350), new CPlot.ScaleInfo())
    {
        bool flag = false;
        try
        {
            m_config = new DB_DEV_Config[0];
            m_pointer = POINTER.OUTSIDE;
            m_pt = null;
            m_down = null;
            m_selected = null;
            m_en50494 = resource[CResource.STRING.STANDARD_50494];
            m_en50607 = resource[CResource.STRING.STANDARD_50607];
            m_en50XXX = resource[CResource.STRING.STANDARD_50XXX];
            Mouse = new MouseHandler(editor_MouseMove, editor_MouseDown, editor_MouseUp, editor_MouseLeave);
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                Dispose(disposing: true);
            }
        }
    }

    /// <summary>
    /// A non-empty config sets the x range to the first entry's output frequencies plus a 50-unit
    /// margin, so 950..2150 becomes 900..2200, and autoscaleX resets the zoom to level 0. An empty
    /// array keeps the previous range. The array is stored as given, and the channelizer is reset
    /// to -1.
    /// </summary>
    public void setConfig(CDevChannel.MODE mode, DB_DEV_Config[] config, int gap)
    {
        if (config.Length != 0)
        {
            ScaleInfo scaleInfoX = ScaleInfoX;
            scaleInfoX.min = config[0].Range.OutFreqMin - 50;
            scaleInfoX.max = config[0].Range.OutFreqMax + 50;
            autoscaleX();
        }

        m_channelizer = -1;
        m_mode = mode;
        m_gap = gap;
        m_config = config;
        Invalidate();
    }

    public int Channelizer
    {
        get
        {
            return m_channelizer;
        }
        set
        {
            m_channelizer = value;
        }
    }

    /// <summary>
    /// Adds step to the level, clamps the result to -5..0 and sets the matching x step: -5 is 1, -4
    /// is 5, -3 is 10, -2 is 25, -1 is 50 and 0 is 100. For example, zooming in from 0 gives -1 and
    /// step 50. graduation is unchanged, so the same range needs twice the width, and onPaint
    /// enables scrolling once it no longer fits.
    /// </summary>
    protected override int zoom(int index, int step)
    {
        index += step;
        ScaleInfo scaleInfoX = ScaleInfoX;
        if (index <= -5)
        {
            scaleInfoX.step = 1;
            index = -5;
        }
        else if (index == -4)
        {
            scaleInfoX.step = 5;
        }
        else
        {
            switch (index)
            {
                case -3:
                    scaleInfoX.step = 10;
                    break;
                case -2:
                    scaleInfoX.step = 25;
                    break;
                case -1:
                    scaleInfoX.step = 50;
                    break;
                default:
                    if (index >= 0)
                    {
                        scaleInfoX.step = 100;
                        index = 0;
                    }

                    break;
            }
        }

        Invalidate();
        return index;
    }

    /// <summary>
    /// Picks a fill for a band: the standard's color first, then the polarization's, then purple.
    /// Every access creates a new SolidBrush.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("UbBrush")]
    private Brush this[DB_DEV_Config cfg]
    {
        get
        {
            Brush brush = this[cfg._Standard];
            if (brush != null)
            {
                return brush;
            }

            brush = this[cfg.Polarization];
            if (brush != null)
            {
                return brush;
            }

            return new SolidBrush(Color.Purple);
        }
    }

    /// <summary>
    /// Vertical shares the EN50494 color and horizontal shares the EN50607 color; any other value
    /// gives null.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("UbBrush")]
    private Brush this[POLARIZATION polarization]
    {
        get
        {
            Brush result = null;
            switch (polarization)
            {
                case POLARIZATION.VERTICAL:
                    result = new SolidBrush(Color.FromArgb(224, 247, 172, 0));
                    break;
                case POLARIZATION.HORIZONTAL:
                    result = new SolidBrush(Color.FromArgb(224, 60, 218, 236));
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// The colors use alpha 224 of 255; any other standard gives null, so the caller falls back to
    /// the polarization.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("UbBrush")]
    private Brush this[STANDARD standard]
    {
        get
        {
            Brush result = null;
            switch (standard)
            {
                case STANDARD.EN50607:
                    result = new SolidBrush(Color.FromArgb(224, 60, 218, 236));
                    break;
                case STANDARD.EN50494:
                    result = new SolidBrush(Color.FromArgb(224, 247, 172, 0));
                    break;
                case STANDARD.EN50XXX:
                    result = new SolidBrush(Color.FromArgb(224, 85, 226, 69));
                    break;
            }

            return result;
        }
    }

    /// <summary>
    /// Ends a press but keeps the last pointer position.
    /// </summary>
    private void editor_MouseUp(object sender, MouseEventArgs e)
    {
        m_down = null;
        Invalidate();
    }

    /// <summary>
    /// Clears both the pointer and press positions, then repaints.
    /// </summary>
    private void editor_MouseLeave(object sender, EventArgs e)
    {
        m_pt = null;
        m_down = null;
        Invalidate();
    }

    /// <summary>
    /// Expects corners in Trapezoid order, with y growing downward: a point counts as inside when
    /// it lies between the top row ([1]) and the base row ([0]) and within the base columns. The
    /// sides are decided by x alone, so a point left of the top-left corner is LEFT even when it
    /// lies outside the slanted edge. For example, with corners at x 100, 104, 140 and 144, x 102
    /// is LEFT, 120 is CENTER, 142 is RIGHT and 150 is OUTSIDE.
    /// </summary>
    private POINTER Intersection(PointF[] trapezoid, float X, float Y)
    {
        if (Y < trapezoid[1].Y || Y > trapezoid[0].Y)
        {
            return POINTER.OUTSIDE;
        }

        if (X < trapezoid[0].X || X > trapezoid[3].X)
        {
            return POINTER.OUTSIDE;
        }

        if (X <= trapezoid[1].X)
        {
            return POINTER.LEFT;
        }

        if (X >= trapezoid[2].X)
        {
            return POINTER.RIGHT;
        }

        return POINTER.CENTER;
    }

    
    /// <summary>
    /// Draws one band as a trapezoid centered on the band's frequency, whose top width is the
    /// bandwidth and whose base adds m_gap, then a light gray center marker and stacked labels
    /// above the top. DrawLines leaves the base edge open. In DYNAMIC mode the labels are the
    /// channelizer in bold and the color argument, then the EN50494 and EN50607 texts in their
    /// standard colors; otherwise they are the channelizer and the transponder.
    /// </summary>
    private void paint_ub(Graphics g, ref RectangleF area, Brush brush, DB_DEV_Config cfg, Color color)
    {
        PointF[] array = Trapezoid((float)cfg.Frequency, cfg.Bandwidth, cfg.Bandwidth + m_gap, up: true);
        m_pen.Color = Color.Black;
        m_pen.Width = 1f;
        g.FillPolygon(brush, array);
        g.DrawLines(m_pen, array);
        m_pen.Color = Color.LightGray;
        m_pen.Width = 3f;
        float center = (float)((array[1].X + (double)array[2].X) * 0.5);
        g.DrawLine(m_pen, center, array[1].Y - 4f, center, array[0].Y);
        m_format.Alignment = StringAlignment.Center;
        // Far line alignment puts each label's bottom at its y, so the labels stack upward one
        // font height apart, starting 4 pixels above the top edge.
        m_format.LineAlignment = StringAlignment.Far;
        float top = array[1].Y - 4f;
        if (m_mode == CDevChannel.MODE.DYNAMIC)
        {
            g.DrawString(cfg.Channelizer, m_bold, new SolidBrush(color), center, top - m_font.Height * 2f, m_format);
            g.DrawString(cfg.EN50494, m_font, this[STANDARD.EN50494], center, top - m_font.Height, m_format);
            g.DrawString(cfg.EN50607, m_font, this[STANDARD.EN50607], center, top, m_format);
        }
        else
        {
            g.DrawString(cfg.Channelizer, m_bold, new SolidBrush(color), center, top - m_font.Height, m_format);
            g.DrawString(cfg.Transponder.ToString(), m_font, new SolidBrush(Color.Black), center, top, m_format);
        }
    }

}
