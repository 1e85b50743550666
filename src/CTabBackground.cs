/*
 * Makes a panel a drop target for files: on drag-enter the copy effect is shown only when
 * Module1.checkDsqFile returns a path, and on drop that check runs again and the path goes to
 * LoadFile subscribers. The constructor wires the handlers at once, so Data.panel must be non-null
 * by then.
 */
using System;
using System.Windows.Forms;

public class CTabBackground
{
    public event LoadFileEventHandler LoadFile;
    private Data m_data;

    public CTabBackground(Data data)
    {
        m_data = data;

        m_data.panel.AllowDrop = true;
        m_data.panel.DragEnter += onDragEnter;
        m_data.panel.DragDrop += onDragDrop;
        m_data.panel.DragLeave += onDragLeave;
    }

    private void onDragEnter(object sender, DragEventArgs e)
    {
        if (Module1.checkDsqFile(e) != null)
        {
            e.Effect = DragDropEffects.Copy;
        }
    }

    private void onDragDrop(object sender, DragEventArgs e)
    {
        string filepath = Module1.checkDsqFile(e);
        if (filepath != null)
        {
            if (LoadFile != null)
            {
                LoadFile(filepath);
            }
        }
    }

    private void onDragLeave(object sender, EventArgs e)
    {
    }

    public class Data
    {
        public Panel panel;
        public PictureBox picture;
    }

    public delegate void LoadFileEventHandler(string filename);
}
