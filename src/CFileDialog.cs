/*
 * Wraps the Windows Forms open, save and folder dialogs, so callers get a plain path or a
 * name/extension pair, or null when the user cancels. Filter strings come from the EXT enum
 * through filter. The Previous File seeds the file name in both file dialogs and, when saving, the
 * preselected filter. Only the Previous setter changes it after construction, so callers must
 * store the last choice themselves.
 */
using System.Windows.Forms;

public class CFileDialog
{
    private CFileDialog.File m_previous;

    public CFileDialog.File Previous
    {
        get
        {
            return m_previous;
        }
        set
        {
            m_previous = value;
        }
    }

    public CFileDialog()
    {
        m_previous = new CFileDialog.File();
    }

    /// <summary>
    /// Builds a one-entry filter for a single extension.
    /// </summary>
    public string open(string title, CFileDialog.EXT ext)
    {
        CFileDialog.EXT[] ext1 = new CFileDialog.EXT[] { ext };
        return this.open(title, CFileDialog.filter(ext1));
    }

    public string open(string title, string filter)
    {
        using (OpenFileDialog openFileDialog = new OpenFileDialog())
        {
            openFileDialog.Filter = filter;
            openFileDialog.Title = title;
            openFileDialog.FileName = this.m_previous.name;
            // Any result other than OK, including Cancel, gives null.
            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return null;
            return openFileDialog.FileName;
        }
    }

    public string save(string description)
    {
        using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
        {
            folderBrowserDialog.Description = description;
            // An OK with an empty path also gives null, so callers only need to check for null.
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
                return null;
            else if (folderBrowserDialog.SelectedPath == "")
                return null;
            else
                return folderBrowserDialog.SelectedPath;
        }
    }

    public CFileDialog.File save(string title, CFileDialog.EXT[] ext)
    {
        using (SaveFileDialog saveFileDialog = new SaveFileDialog())
        {
            saveFileDialog.Filter = CFileDialog.filter(ext);
            saveFileDialog.Title = title;
            saveFileDialog.FileName = this.m_previous.name;
            // FilterIndex counts from 1. With ext {TXT, BIN} and a previous BIN choice, it becomes
            // 2. A previous ext not in the array leaves the dialog's default.
            for (int index = 0; index < ext.Length; ++index)
            {
                if (this.m_previous.ext == ext[index])
                    saveFileDialog.FilterIndex = index + 1;
            }
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return null;
            if (saveFileDialog.FileName == "")
                return null;
            int filterIndex = saveFileDialog.FilterIndex;
            // The returned extension follows the filter entry left selected in the dialog, not the
            // suffix typed into the file name.
            return new CFileDialog.File(saveFileDialog.FileName, ext[filterIndex - 1]);
        }
    }

    /// <summary>
    /// Builds a description|pattern list joined by "|". Appending to the null start yields just the
    /// text, and an empty array returns null. Any value without a case, such as LAST, makes the
    /// whole filter null.
    /// </summary>
    private static string filter(CFileDialog.EXT[] ext)
    {
        string str = null;
        for (int index = 0; index < ext.Length; ++index)
        {
            if (index > 0)
                str = str + "|";
            switch (ext[index])
            {
                case CFileDialog.EXT.TXT:
                    str = str + "Text File (*.txt)|*.txt";
                    break;
                case CFileDialog.EXT.BIN:
                    str = str + "Binary File (*.bin)|*.bin";
                    break;
                case CFileDialog.EXT.DSQ:
                    str = str + "DiSEqC File (*.dsq)|*.dsq";
                    break;
                case CFileDialog.EXT.LNB:
                    str = str + "dLNB File (*.lnb)|*.lnb";
                    break;
                case CFileDialog.EXT.DB:
                    str = str + "Database (*.db)|*.db";
                    break;
                case CFileDialog.EXT.HTML:
                    str = str + "HTML File (*.htm, *.html)|*.htm;*.html";
                    break;
                default:
                    return null;
            }
        }
        return str;
    }
    public class File
    {
        public string name = "";
        /// <summary>
        /// LAST stands for no choice yet and matches no filter entry.
        /// </summary>
        public CFileDialog.EXT ext = CFileDialog.EXT.LAST;

        public File()
        {
        }

        public File(string filename, CFileDialog.EXT extension)
        {
            this.name = filename;
            this.ext = extension;
        }
    }

    public enum EXT
    {
        TXT,
        BIN,
        DSQ,
        LNB,
        DB,
        HTML,
        LAST,
    }
}
