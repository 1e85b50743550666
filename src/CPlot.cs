/*
 * Draws a scrollable, zoomable 2-D chart inside a host Panel. The constructor adds a view panel,
 * plus zoom buttons and a horizontal scroll bar along the bottom 25 pixels, and each repaint of
 * the view copies a BufferedGraphics off-screen buffer to the screen. Two ScaleInfo objects map
 * values to pixels: PixelX and PixelY convert forward and the CoordinateX indexer converts back.
 * The horizontal scroll offset m_translateX is recomputed on every paint and is added by the
 * drawing helpers, not by PixelX. Derived classes override zoom to change the x step and paint to
 * draw with the protected paint_* helpers, which draw into m_bufGfx (so they work only after
 * onPaint has allocated it) and overwrite the shared Pen and StringFormat settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public class CPlot : IDisposable
{
    /// <summary>
    /// Receives the buffer's Graphics and the plot rectangle m_rect, which leaves out the 40-pixel
    /// label margins on the left and at the bottom.
    /// </summary>
    public delegate void PaintEventHandler(Graphics g, RectangleF area);

    /// <summary>
    /// Takes the current zoom level and a change to apply, and returns the new level; autoscaleX
    /// calls zoom(0, 0) to reset it.
    /// </summary>
    public delegate int ZoomEventHandler(int index, int step);

    /// <summary>
    /// Linear axis scale: graduation pixels correspond to step value units, counted from min at the
    /// left or bottom edge of the plot area; max is the last value the axis has to reach.
    /// </summary>
    public class ScaleInfo
    {
        public int min;

        public int max;

        public int graduation;

        public int step;

        public ScaleInfo(int min, int graduation, int step, int max)
        {
            this.min = min;
            this.max = max;
            this.graduation = graduation;
            this.step = step;
        }

        
        /// <summary>
        /// Defaults to a 0..1 range with graduation 0, which makes paint_grid skip the ticks and
        /// labels for that axis.
        /// </summary>
        public ScaleInfo()
        {
            min = 0;
            max = 1;
            graduation = 0;
            step = 1;
        }
    }

    /// <summary>
    /// Bundles optional view mouse handlers; the Mouse property skips any null member.
    /// </summary>
    protected class MouseHandler
    {
        public MouseEventHandler Move;

        public MouseEventHandler Down;

        public MouseEventHandler Up;

        public EventHandler Leave;

        public MouseHandler(MouseEventHandler move, MouseEventHandler down, MouseEventHandler up, EventHandler leave)
        {
            Move = move;
            Down = down;
            Up = up;
            Leave = leave;
        }
    }

    /// <summary>
    /// One entry drawn by paint_legend: a 20x10 swatch in the given shape and color, followed by
    /// the name.
    /// </summary>
    protected class Legend
    {
        public enum Shape
        {
            Line,
            Rectangle,
            Symbol
        }

        public Shape shape;

        public Color color;

        public string name;

        public Legend(Shape shape, Color color, string name)
        {
            this.shape = shape;
            this.color = color;
            this.name = name;
        }
    }

    /// <summary>
    /// BOTTOM puts the x axis on the plot's bottom edge and CENTER puts it halfway up; see
    /// GridOrigin.
    /// </summary>
    protected enum GRID
    {
        BOTTOM,
        CENTER
    }

    private PaintEventHandler m_paint;

    private GRID m_layout;

    private Panel m_view;

    private Button m_zoomIn;

    private Button m_zoomOut;

    private HScrollBar m_hScrollBar;

    /// <summary>
    /// Shared application buffer manager; only the buffers it allocates are disposed here, never
    /// the manager.
    /// </summary>
    private BufferedGraphicsContext m_bufGfxMgr;

    private BufferedGraphics m_bufGfx;

    /// <summary>
    /// Size of the current buffer; -1 forces an allocation on the first paint.
    /// </summary>
    private int m_width;

    private int m_height;

    /// <summary>
    /// Plot area within the view, recomputed whenever the buffer is reallocated.
    /// </summary>
    private RectangleF m_rect;

    /// <summary>
    /// Current zoom level returned by zoom; 0 after construction.
    /// </summary>
    private int m_scale;

    /// <summary>
    /// Scroll-bar position divided by 91; onPaint multiplies it by the overflow width.
    /// </summary>
    private float m_scrollX;

    /// <summary>
    /// Horizontal pixel shift added to x positions; it is zero whenever the x range fits in the
    /// plot width.
    /// </summary>
    private float m_translateX;

    private ScaleInfo m_scaleInfo_x;

    private ScaleInfo m_scaleInfo_y;

    /// <summary>
    /// Shared by all drawing helpers; each helper sets the width and color it needs and leaves them
    /// changed afterwards.
    /// </summary>
    protected Pen m_pen;

    protected Font m_font;

    protected Font m_bold;

    protected StringFormat m_format;

    /// <summary>
    /// Raised by the default paint implementation; a subclass that overrides paint bypasses it
    /// unless it calls the base.
    /// </summary>
    protected event PaintEventHandler Paint
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add
        {
            m_paint = (PaintEventHandler)System.Delegate.Combine(m_paint, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove
        {
            m_paint = (PaintEventHandler)System.Delegate.Remove(m_paint, value);
        }
    }

    protected GRID Layout
    {
        get
        {
            return m_layout;
        }
        set
        {
            m_layout = value;
        }
    }

    /// <summary>
    /// The point where the x axis meets the y axis: the left edge at the bottom, or at the vertical
    /// middle for GRID.CENTER. For example, with Top 0 and Bottom 300, CENTER gives y 150.
    /// </summary>
    protected PointF GridOrigin
    {
        get
        {
            float x = m_rect.Left;
            float y = m_rect.Bottom;
            if (m_layout == GRID.CENTER)
            {
                double bottom = m_rect.Bottom;
                double half = (bottom - m_rect.Top) * 0.5;
                y = (float)(m_rect.Top + half);
            }

            PointF result = new PointF(x, y);
            return result;
        }
    }

    
    /// <summary>
    /// Maps an x value to a pixel column without the scroll shift. For example, with min 900,
    /// graduation 40 and step 100, the value 1150 gives 250*40/100 = 100 pixels right of the plot's
    /// left edge.
    /// </summary>
    protected float PixelX(float value)
    {
        double left = m_rect.Left;
        ScaleInfo scaleInfoX = m_scaleInfo_x;
        return (float)((double)((float)value - scaleInfoX.min) * (double)scaleInfoX.graduation / scaleInfoX.step + left);
    }

    
    /// <summary>
    /// The same mapping for y, measured upward from the plot's bottom edge because screen y grows
    /// downward.
    /// </summary>
    protected float PixelY(float value)
    {
        double bottom = m_rect.Bottom;
        ScaleInfo scaleInfoY = m_scaleInfo_y;
        return (float)(bottom - ((double)value - (double)scaleInfoY.min) * scaleInfoY.graduation / (double)scaleInfoY.step);
    }

    /// <summary>
    /// Inverse of PixelX with the scroll shift included: turns a view x pixel back into an axis
    /// value. The pixel offset is truncated to int and the rest uses integer arithmetic, so the
    /// result is a whole value, and graduation must be nonzero. For example, with left 40, shift
    /// -120 and pixel 140: (100 + 120) * 100 / 40 + 900 = 1450.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CoordinateX")]
    protected int this[float index]
    {
        get
        {
            double offset = index - (double)m_rect.Left;
            ScaleInfo scaleInfoX = m_scaleInfo_x;
            return (int)(offset - (double)m_translateX) * scaleInfoX.step / scaleInfoX.graduation + scaleInfoX.min;
        }
    }

    protected float TranslateX => m_translateX;

    protected ScaleInfo ScaleInfoX => m_scaleInfo_x;

    protected ScaleInfo ScaleInfoY => m_scaleInfo_y;

    protected RectangleF Rectangle => m_rect;

    /// <summary>
    /// Write-only. Each assignment adds the non-null handlers to the view's events and removes
    /// none, so assigning twice makes each handler run twice.
    /// </summary>
    protected MouseHandler Mouse
    {
        set
        {
            if (value.Move != null)
            {
                m_view.MouseMove += value.Move;
            }

            if (value.Down != null)
            {
                m_view.MouseDown += value.Down;
            }

            if (value.Up != null)
            {
                m_view.MouseUp += value.Up;
            }

            if (value.Leave != null)
            {
                m_view.MouseLeave += value.Leave;
            }
        }
    }

    /// <summary>
    /// Sets the cursor shown over the plot view only, not over the buttons or the scroll bar.
    /// </summary>
    protected Cursor Cursor
    {
        set
        {
            m_view.Cursor = value;
        }
    }

    /// <summary>
    /// Lays out the view above a 25-pixel bottom strip that holds the zoom-in and zoom-out buttons
    /// at x 5 and 35, and a scroll bar that fills the rest of the width from x 65. The ScaleInfo
    /// objects are kept by reference, so later changes to their fields change the plot.
    /// </summary>
    public CPlot(CResource resource, Panel panel, ScaleInfo x, ScaleInfo y)
    {
        m_scale = 0;
        m_scaleInfo_x = x;
        m_scaleInfo_y = y;
        m_bufGfxMgr = BufferedGraphicsManager.Current;
        m_zoomIn = new Button();
        m_zoomOut = new Button();
        m_hScrollBar = new HScrollBar();
        m_view = new CDoubleBufferedPanel();
        panel.Controls.Add(m_zoomIn);
        panel.Controls.Add(m_zoomOut);
        panel.Controls.Add(m_hScrollBar);
        panel.Controls.Add(m_view);
        int buttonTop = panel.Height - 25;
        m_zoomIn.Location = new Point(5, buttonTop);
        m_zoomIn.Size = new Size(25, 23);
        m_zoomIn.UseVisualStyleBackColor = true;
        m_zoomIn.Image = resource[CResource.ICON.ZOOM_IN];
        m_zoomIn.Text = null;
        m_zoomIn.Click += button_zoom_in_Click;
        m_zoomOut.Location = new Point(35, buttonTop);
        m_zoomOut.Size = new Size(25, 23);
        m_zoomOut.UseVisualStyleBackColor = true;
        m_zoomOut.Image = resource[CResource.ICON.ZOOM_OUT];
        m_zoomOut.Text = null;
        m_zoomOut.Click += button_zoom_out_Click;
        m_hScrollBar.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        m_hScrollBar.Location = new Point(65, buttonTop);
        m_hScrollBar.Size = new Size(panel.Width - 65, 23);
        m_hScrollBar.Scroll += hScrollBar_Scroll;
        m_view.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
        m_view.Location = new Point(0, 0);
        m_view.Size = new Size(panel.Width, buttonTop);
        // -1 never equals a real width, so the first paint always allocates the buffer.
        m_width = -1;
        m_height = -1;
        Color black = Color.Black;
        m_pen = new Pen(black);
        m_font = new Font("arial", 8f, FontStyle.Regular);
        m_bold = new Font("arial", 8f, FontStyle.Bold);
        m_format = new StringFormat();
        m_view.Paint += onPaint;
    }

    /// <summary>
    /// Disposes the off-screen buffer if one was allocated; Dispose calls it.
    /// </summary>
    private void clean()
    {
        BufferedGraphics bufGfx = m_bufGfx;
        if (bufGfx != null)
        {
            bufGfx.Dispose();
        }
    }

    public void Invalidate()
    {
        m_view.Invalidate();
    }

    
    /// <summary>
    /// Fits an x scale into the plot width. It first stores a fallback with min truncated to a
    /// multiple of graduationX, then tries step sizes. For example, with width 400, min 0, max 10,
    /// stepX 5 and graduationX 30, i = 1 gives 400*1/(10*5)*5 = 40, so the scale becomes graduation
    /// 40, step 1, min 0, and value 10 lands at 400 pixels. If no i qualifies, the fallback stays.
    /// It reads m_rect, which is set by a paint.
    /// </summary>
    protected void autoscaleX(int graduationX, int stepX, int min, int max)
    {
        m_scaleInfo_x.min = min / graduationX * graduationX;
        m_scaleInfo_x.graduation = graduationX;
        m_scaleInfo_x.step = stepX;
        // A zero range would divide by zero in the loop, so it is widened to one unit.
        if (max == min)
        {
            max = min + 1;
        }

        int i = 1;
        if (1 <= stepX)
        {
            do
            {
                // Tries step sizes 1..stepX and takes the first whose pixel spacing reaches
                // graduationX. The spacing is computed from the view width.
                int spacing = (int)m_rect.Width * i / ((max - min) * stepX) * stepX;
                if (spacing >= graduationX && spacing != 0)
                {
                    m_scaleInfo_x.min = min;
                    m_scaleInfo_x.graduation = spacing;
                    m_scaleInfo_x.step = i;
                    break;
                }

                i++;
            }
            while (i <= stepX);
        }
    }

    
    /// <summary>
    /// Resets the zoom level through zoom(0, 0), then raises graduation so that the whole min..max
    /// range covers at least the view's client width. For example, with width 500, step 100 and
    /// range 1000, spacing is 50 pixels per step: a smaller graduation is raised to 50, and a
    /// larger one is kept, with the scroll bar taking up the overflow.
    /// </summary>
    public void autoscaleX()
    {
        m_scale = zoom(0, 0);
        System.Drawing.Rectangle rectangle = m_view.ClientRectangle;
        ScaleInfo scaleInfo = m_scaleInfo_x;
        int max = scaleInfo.max;
        int min = scaleInfo.min;
        if (max > min)
        {
            int spacing = rectangle.Width * scaleInfo.step / (max - min);
            scaleInfo = m_scaleInfo_x;
            if (scaleInfo.graduation < spacing)
            {
                scaleInfo.graduation = spacing;
            }
        }
    }

    /// <summary>
    /// Only records the new position; onPaint turns it into m_translateX when it repaints.
    /// </summary>
    private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
    {
        if (e.OldValue != e.NewValue)
        {
            m_scrollX = e.NewValue / 91f;
            m_view.Invalidate();
        }
    }

    /// <summary>
    /// Zooming in lowers the level and zooming out raises it; the override of zoom sets the limits,
    /// and with the base zoom nothing changes.
    /// </summary>
    private void button_zoom_in_Click(object sender, EventArgs e)
    {
        m_scale = zoom(m_scale, -1);
    }

    private void button_zoom_out_Click(object sender, EventArgs e)
    {
        m_scale = zoom(m_scale, 1);
    }

    /// <summary>
    /// Reallocates the buffer and m_rect when the view width has changed, or when the width is the
    /// same but the height is zero; otherwise the existing buffer is reused. It then works out the
    /// scroll shift, lets paint draw into the buffer, and copies the buffer to the screen.
    /// </summary>
    private void onPaint(object sender, PaintEventArgs e)
    {
        Size size = m_view.Size;
        bool reallocate = true;
        if (m_width == size.Width)
        {
            Size size2 = m_view.Size;
            int width = (size2.Height == 0 ? 1 : 0);
            m_height = width;
            reallocate = width != 0;
        }

        BufferedGraphics bufGfx;
        if (reallocate)
        {
            Size size3 = m_view.Size;
            m_width = size3.Width;
            Size size4 = m_view.Size;
            m_height = size4.Height;
            // The plot area leaves room on the left for the y labels and below for the x labels
            // and the legend, which are drawn into the same buffer.
            System.Drawing.Rectangle client = m_view.ClientRectangle;
            m_rect = new RectangleF(client.Left + 40, client.Top, client.Width - 40, client.Height - 40);
            bufGfx = m_bufGfx;
            if (bufGfx != null)
            {
                bufGfx.Dispose();
            }

            System.Drawing.Rectangle targetRectangle = new System.Drawing.Rectangle(0, 0, m_width, m_height);
            BufferedGraphics bufGfx2;
            using (Graphics target = m_view.CreateGraphics())
                bufGfx2 = m_bufGfxMgr.Allocate(target, targetRectangle);
            m_bufGfx = bufGfx2;
            bufGfx2.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        }

        // Scrolling is needed only when the last x value lands past the plot's right edge. For
        // example, with Left 40, Width 360 and maxX 600, the overflow is 360 - 600 = -240, and an
        // m_scrollX of 0.5 shifts everything 120 pixels to the left.
        float maxX = PixelX(m_scaleInfo_x.max);
        if (maxX > m_rect.Right)
        {
            m_hScrollBar.Enabled = true;
            double overflow = (int)(m_rect.Width - (double)maxX);
            m_translateX = (float)(m_scrollX * overflow);
        }
        else
        {
            m_hScrollBar.Enabled = false;
            // When the range fits, any stored scroll position is ignored.
            m_translateX = 0f;
        }

        bufGfx = m_bufGfx;
        paint(bufGfx.Graphics, m_rect);
        bufGfx = m_bufGfx;
        bufGfx.Render(e.Graphics);
    }

    /// <summary>
    /// Draws a cross with arms 3 pixels long, centered on a point given in view pixels.
    /// </summary>
    protected
    void paint_pixel(float x, float y)
    {
        m_bufGfx.Graphics.DrawLine(m_pen, x - 3f, y, x + 3f, y);
        m_bufGfx.Graphics.DrawLine(m_pen, x, y - 3f, x, y + 3f);
    }

    /// <summary>
    /// Writes the text at the view's top-left corner.
    /// </summary>
    protected
    void paint_coordinates(string coordinates)
    {
        m_format.Alignment = StringAlignment.Near;
        m_format.LineAlignment = StringAlignment.Near;
        m_bufGfx.Graphics.DrawString(coordinates, m_font, Brushes.Black, 0f, 0f, m_format);
    }

    /// <summary>
    /// Draws 3-pixel axes, then 1-pixel ticks and gray labels for each axis whose graduation is
    /// nonzero. axisX and axisY add full-length grid lines at each labelled position.
    /// </summary>
    protected
    void paint_grid(bool axisX, bool axisY)
    {
        PointF gridOrigin = GridOrigin;
        Pen pen = m_pen;
        Color black = Color.Black;
        pen.Color = black;
        m_pen.Width = 3f;
        m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, gridOrigin.Y, m_rect.Right, gridOrigin.Y);
        m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, m_rect.Top, m_rect.Left, m_rect.Bottom);
        m_pen.Width = 1f;
        if (m_scaleInfo_x.graduation != 0)
        {
            m_format.Alignment = StringAlignment.Center;
            m_format.LineAlignment = StringAlignment.Near;
            // Runs while value < max + step, so a max that falls on a step also gets a label.
            // Ticks are shifted by m_translateX; those left of the plot are skipped, but those
            // past the right edge are still drawn.
            for (int value = m_scaleInfo_x.min; value < m_scaleInfo_x.max + m_scaleInfo_x.step; value += m_scaleInfo_x.step)
            {
                float x = (float)(m_translateX + (double)PixelX(value));
                if (x >= m_rect.Left)
                {
                    m_bufGfx.Graphics.DrawLine(m_pen, x, gridOrigin.Y, x, gridOrigin.Y + 4f);
                    m_bufGfx.Graphics.DrawString(value.ToString(), m_font, Brushes.Gray, x, gridOrigin.Y + 4f, m_format);
                    if (axisX)
                    {
                        m_bufGfx.Graphics.DrawLine(m_pen, x, m_rect.Bottom, x, m_rect.Top);
                    }
                }
            }
        }

        if (m_scaleInfo_y.graduation != 0)
        {
            m_format.Alignment = StringAlignment.Far;
            m_format.LineAlignment = StringAlignment.Center;
            // Walks pixel rows upward by graduation and converts each row back to a value. For
            // example, with graduation 20, step 5 and min 0, the row 40 pixels above the bottom is
            // labelled 10.
            for (float y = m_rect.Bottom; y >= m_rect.Top; y -= m_scaleInfo_y.graduation)
            {
                m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left - 4f, y, m_rect.Left, y);
                double height = (double)m_rect.Bottom - y;
                float label = (float)(m_scaleInfo_y.step * height / m_scaleInfo_y.graduation + m_scaleInfo_y.min);
                string text = label.ToString();
                // A label whose text contains '.' gets neither text nor a grid line; its tick has
                // already been drawn.
                if (text.IndexOf('.') < 0)
                {
                    m_bufGfx.Graphics.DrawString(text, m_font, Brushes.Gray, m_rect.Left - 4f, y, m_format);
                    if (axisY)
                    {
                        m_bufGfx.Graphics.DrawLine(m_pen, m_rect.Left, y, m_rect.Right, y);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lays the entries out left to right in one row, 22 pixels below the plot's bottom edge. Each
    /// entry takes the 20-pixel swatch, its name and a 20-pixel gap, and the row does not wrap.
    /// </summary>
    protected
    void paint_legend(Legend[] legend)
    {
        PointF point = new PointF(m_rect.X, m_rect.Bottom + 22f);
        m_format.Alignment = StringAlignment.Near;
        m_format.LineAlignment = StringAlignment.Center;
        foreach (Legend entry in legend)
        {
            RectangleF rectangleF = new RectangleF(point.X, point.Y - 5f, 20f, 10f);
            switch (entry.shape)
            {
                case Legend.Shape.Line:
                    {
                        // Line entries leave m_pen at width 3 in the entry color.
                        m_pen.Width = 3f;
                        m_pen.Color = entry.color;
                        float middle = rectangleF.Top + rectangleF.Height * 0.5f;
                        m_bufGfx.Graphics.DrawLine(m_pen, rectangleF.Left, middle, rectangleF.Right, middle);
                        break;
                    }
                case Legend.Shape.Rectangle:
                    {
                        m_pen.Width = 1f;
                        m_pen.Color = Color.Black;
                        using (Brush brush = new SolidBrush(entry.color))
                            m_bufGfx.Graphics.FillRectangle(brush, rectangleF);
                        m_bufGfx.Graphics.DrawRectangle(m_pen, rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
                        break;
                    }
                // Symbol entries draw the text XX in the entry color at the swatch position
                // instead of a shape.
                case Legend.Shape.Symbol:
                    using (Brush brush = new SolidBrush(entry.color))
                        m_bufGfx.Graphics.DrawString("XX", m_font, brush, point, m_format);
                    break;
            }

            point.X += rectangleF.Width;
            m_bufGfx.Graphics.DrawString(entry.name, m_font, Brushes.Black, point, m_format);
            SizeF sizeF = m_bufGfx.Graphics.MeasureString(entry.name, m_font, point, m_format);
            point.X += sizeF.Width + 20f;
        }
    }

    
    /// <summary>
    /// The vertical counterpart of the four-argument autoscaleX, fitting the range into the plot
    /// height instead of the width.
    /// </summary>
    protected void autoscaleY(int graduationY, int stepY, int min, int max)
    {
        m_scaleInfo_y.min = min / graduationY * graduationY;
        m_scaleInfo_y.graduation = graduationY;
        m_scaleInfo_y.step = stepY;
        if (max == min)
        {
            max = min + 1;
        }

        int i = 1;
        if (1 <= stepY)
        {
            do
            {
                int spacing = (int)m_rect.Height * i / ((max - min) * stepY) * stepY;
                if (spacing >= graduationY && spacing != 0)
                {
                    m_scaleInfo_y.min = min;
                    m_scaleInfo_y.graduation = spacing;
                    m_scaleInfo_y.step = i;
                    break;
                }

                i++;
            }
            while (i <= stepY);
        }
    }

    /// <summary>
    /// The base plot has no zoom levels: it returns the level unchanged and ignores step.
    /// </summary>
    protected virtual int zoom(int index, int step)
    {
        return index;
    }

    /// <summary>
    /// onPaint calls this with the buffer's Graphics after setting the scroll shift; the default
    /// raises the Paint event.
    /// </summary>
    protected virtual void paint(Graphics g, RectangleF area)
    {
        m_paint?.Invoke(g, area);
    }

    /// <summary>
    /// Returns the four corners of a trapezoid standing on the x axis, in view pixels with the
    /// scroll shift applied: [0] base left, [1] top left, [2] top right, [3] base right. top and
    /// bottom are widths in x units, split evenly around center. For example, center 1200, top 36
    /// and bottom 40 give x values 1180, 1182, 1218 and 1220.
    /// </summary>
    protected
    PointF[] Trapezoid(float center, int top, int bottom, bool up)
    {
        PointF gridOrigin = GridOrigin;
        float apex;
        if (up)
        {
            // With up, the flat top sits at half the distance between the plot top and the origin
            // row.
            apex = (float)((gridOrigin.Y - m_rect.Top) * 0.5);
        }
        else
        {
            apex = (float)(m_rect.Top + (gridOrigin.Y + (double)m_rect.Bottom) * 0.5);
        }

        PointF[] array = new PointF[4];
        double halfBottom = bottom * 0.5;
        double halfTop = top * 0.5;
        array[0] = new PointF((float)(PixelX((float)(center - halfBottom)) + (double)m_translateX), gridOrigin.Y);
        array[1] = new PointF((float)(PixelX((float)(center - halfTop)) + (double)m_translateX), apex);
        array[2] = new PointF((float)(PixelX((float)(center + halfTop)) + (double)m_translateX), apex);
        array[3] = new PointF((float)(PixelX((float)(center + halfBottom)) + (double)m_translateX), gridOrigin.Y);
        return array;
    }

    /// <summary>
    /// Releases the buffer and the GDI objects created in the constructor; the child controls added
    /// to the host panel are not disposed here.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            clean();
            m_pen.Dispose();
            m_font.Dispose();
            m_bold.Dispose();
            m_format.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
