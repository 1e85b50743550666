/*
 * Reads HTML-like markup one chunk at a time and uses it to fill transponder lists in a Windows
 * Forms editor. CXml.Read pulls characters from a StreamReader and classifies each chunk as text,
 * element, end element or one of several special kinds. It keeps a parent-linked stack of open
 * elements, whose table, row and cell tags drive row and column counters and the NodeEnter and
 * NodeLeave events. CDbManager loads lists from a local database file, shows the selected one in a
 * grid and switches the UI between read-only and editing modes. On import it subscribes to those
 * events, so each table row after a header row containing "Frequency" becomes a transponder.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

#region XML parsing

/// <summary>
/// Create one instance per file, call Read until it returns false, then Close. Row and Column are
/// counted as the tags arrive: rows start at 1 on the first tr after a table, and cells start at 1
/// on the first td after a tr.
/// </summary>
public class CXml
{
	// ===============
	// =    Types    =
	// ===============

	public enum XmlNodeType
	{
		/// <summary>
		/// Values are distinct bits, though Read assigns one of them at a time.
		/// </summary>
		None			= 0,
		DocumentType	= 0x0001,
		Comment			= 0x0002,
		Element			= 0x0004,
		EndElement		= 0x0008,
		Text			= 0x0010,
		Metadata		= 0x0020,
		Script			= 0x0040,
	}

	/// <summary>
	/// Element kinds that Open recognises from lowercase tag names; NONE covers every other tag,
	/// and nodes of that kind raise no events.
	/// </summary>
	public enum NODE
	{
		NONE	= 0,
		HTML	= 1,
		HEAD	= 2,
		TITLE	= 3,
		BODY	= 4,
		TABLE	= 5,
		LINE	= 6,
		COLUMN	= 7,
	}

	/// <summary>
	/// One open element on the parser's stack; Parent points to the enclosing open element, with
	/// null above the outermost.
	/// </summary>
	public class XmlNode
	{
		public NODE		Node;
		public string	Tag;
		public XmlNode	Parent;


		public XmlNode(string tag)
		{
			Node	= NODE.NONE;
			Tag		= tag;
			Parent	= null;
		}
	}

	// =================
	// =    Runtime    =
	// =================

	public delegate void NodeEventHandler(CXml.XmlNode node, int row, int column);
	/// <summary>
	/// Raised by Open after the counters are updated for the new element, for recognised kinds
	/// only.
	/// </summary>
	public event NodeEventHandler NodeEnter;
	/// <summary>
	/// Raised by Close for each recognised element popped, innermost first.
	/// </summary>
	public event NodeEventHandler NodeLeave;

	/// <summary>
	/// Kind of the chunk produced by the last Read; None after the end of input.
	/// </summary>
	private XmlNodeType		m_nodeType;
	/// <summary>
	/// Innermost open element, or null when none is open.
	/// </summary>
	private XmlNode			m_node;
	private int				m_row;
	private int				m_column;
	private StreamReader	m_reader;
	/// <summary>
	/// Tag-name characters of the last element, without the leading '&lt;' or '/'.
	/// </summary>
	private List<char>		m_tag;
	/// <summary>
	/// Text of a text chunk, or for an element the characters after its tag name, such as
	/// attributes; control characters are never stored.
	/// </summary>
	private List<char>		m_data;


	// ================
	// =    Access    =
	// ================

	public XmlNodeType NodeType { get { return m_nodeType; }}
	/// <summary>
	/// Each access builds a new string from a buffer that the next Read clears.
	/// </summary>
	public string Tag { get { return new string(m_tag.ToArray()); }}
	public string Value { get { return new string(m_data.ToArray()); }}
	public int Row { get { return m_row; }}
	public int Column { get { return m_column; }}
	

	// =====================
	// =    Constructors   =
	// =====================

	public CXml(string filename)
	{
		m_nodeType	= XmlNodeType.None;
		m_row		= 0;
		m_column	= 0;
		// The file stays open until Close is called.
		m_reader	= new StreamReader(filename);
		m_tag		= new List<char>();
		m_data		= new List<char>();
	}


	// ===============
	// =    Parser   =
	// ===============

	public bool Read()
	{
		char	letter;
		string	key;
		int		n;
		int		read;
		bool	is_tag;
		TextReader	reader;

		reader				= m_reader;
		m_nodeType			= XmlNodeType.None;
		// Cleared on every call so Tag and Value describe only the chunk just read.
		m_tag.Clear();
		m_data.Clear();

		is_tag	= false;
		n		= 0;
		// A negative result means end of input: the loop is skipped, the kind stays None and Read
		// returns false.
		read	= reader.Read();
		if (read >= 0)
		{
			// read the whole buffer until we found a node
			do
			{
				letter	= (char)read;
				// Control characters such as line breaks are dropped and also end a tag name, so
				// "<td\n class" still yields the tag "td".
				if (!char.IsControl(letter))
				{
					if (m_nodeType == XmlNodeType.None)
					{
						// The first visible character decides the kind: '<' starts an element and
						// is not stored, while anything else starts a text run and is stored
						// below.
						if (letter == '<')
						{
							m_nodeType	= XmlNodeType.Element;
							is_tag		= true;
							continue;
						}
						m_nodeType	= XmlNodeType.Text;
					}
					else if (m_nodeType == XmlNodeType.Element || m_nodeType == XmlNodeType.EndElement)
					{
						// n counts stored characters, so a slash only marks an end tag right after
						// '<'; e.g. "</tr>" gives EndElement with tag "tr".
						if (letter == '/' && n == 0)
						{
							m_nodeType	= XmlNodeType.EndElement;
							continue;
						}
						// The closing '>' ends the chunk and is not stored.
						if (letter == '>')
							break;
						if (is_tag)
						{
							// The first whitespace ends the tag name; later characters fall
							// through into m_data.
							if (char.IsWhiteSpace(letter))
							{
								is_tag	= false;
							}
							else
							{
								n++;
								m_tag.Add(letter);
							}
							continue;
						}
					}
					
					n++;
					m_data.Add(letter);
				}
				else
				{
					is_tag	= false;
				}
				// stop at end of text
				if (m_nodeType == XmlNodeType.Text && (ushort)reader.Peek() == '<')
				{
					break;
				}
			}
			while ((read = reader.Read()) >= 0);
		}
		
		// keyword
		key		= new string(m_tag.ToArray()).ToLower();
		// Special tags replace Element or EndElement and are therefore never pushed. A comment is
		// only recognised when the tag name is exactly "!--", that is "<!--" followed by
		// whitespace or a control character.
		if (key == "!doctype")
		{
			m_nodeType = XmlNodeType.DocumentType;
		}
		else if (key == "!--")
		{
			m_nodeType = XmlNodeType.Comment;
		}
		else if (key == "meta")
		{
			m_nodeType = XmlNodeType.Metadata;
		}
		else if (key == "script")
		{
			m_nodeType = XmlNodeType.Script;
		}

		// Only plain start and end tags change the element stack.
		switch (m_nodeType)
		{
			case XmlNodeType.Element:
				Open(key);
				break;
			case XmlNodeType.EndElement:
				Close(key);
				break;
			default:
				break;
		}

		// True for any chunk read, including text made only of spaces.
		return (m_nodeType != XmlNodeType.None);
	}
		

	public void Close()
	{
		// After this the reader is closed, so Read can no longer be used.
		m_reader.Close();
	}


	// ================
	// =    Helpers   =
	// ================

	private void Open(string tag)
	{
		// Every start tag is pushed, recognised or not, so its end tag can later find it by name.
		XmlNode	node	= new XmlNode(tag);
		node.Parent		= m_node;
		m_node			= node;
		if (tag == "html")
		{
			node.Node	= NODE.HTML;
		}
		else if (tag == "head")
		{
			node.Node	= NODE.HEAD;
		}
		else if (tag == "body")
		{
			node.Node	= NODE.BODY;
		}
		else if (tag == "title")
		{
			node.Node	= NODE.TITLE;
		}
		else if (tag == "table")
		{
			node.Node	= NODE.TABLE;
			// A table restarts both counters, including when it is nested inside another table.
			m_row		= 0;
			m_column	= 0;
		}
		else if (tag == "tr")
		{
			node.Node	= NODE.LINE;
			// Row numbers start at 1, leaving 0 free to mean no row.
			m_row++;
			m_column	= 0;
		}
		else if (tag == "td")
		{
			node.Node	= NODE.COLUMN;
			// Only td advances the column; other cell tags are not counted.
			m_column++;
		}
		if (node.Node != NODE.NONE)
		{
			NodeEnter?.Invoke(node, m_row, m_column);
		}
	}

	private void Close(string tag)
	{
		XmlNode node	= m_node;
		// Searches outwards from the innermost element for the nearest open element with this tag;
		// an end tag with no match leaves the stack untouched.
		while (node != null && node.Tag != tag)
		{
			node	= node.Parent;
		}
		
		if (node != null && m_node != node.Parent)
		{
			// Pops every element down to and including the match, so elements left unclosed inside
			// it, such as a td without its end tag, still get their NodeLeave in order.
			do
			{
				XmlNode	back	= m_node;
				if (back.Node != NODE.NONE)
				{
					NodeLeave?.Invoke(back, m_row, m_column);
					// Counters are cleared after the table's own NodeLeave, so that handler still
					// sees the last row and column.
					if (m_node.Node == NODE.TABLE)
					{
						m_row		= 0;
						m_column	= 0;
					}
				}
				m_node	= m_node.Parent;
			}
			while (m_node != node.Parent);
		}
	}
}

#endregion


#region Database manager

/// <summary>
/// Drives the transponder list editor: lists come from "transponders.db" at construction, the
/// selector chooses which one the grid shows, and the buttons move between read-only and editing
/// modes through setMode. Changes stay in m_entries until save writes them to the file; back and
/// save also pass them to DatabaseUpdate listeners.
/// </summary>
public class CDbManager
{
	// ===============
	// =    Types    =
	// ===============

	public delegate void DatabaseEditedEventHandler();
	/// <summary>
	/// Listeners receive the whole current array of lists.
	/// </summary>
	public delegate void DatabaseUpdateEventHandler(DB_Ref_Entry[] entries);

	/// <summary>
	/// Holds the controls the host form created, so this class wires them up instead of building
	/// its own.
	/// </summary>
	public class Data
	{
		// ================
		// =    Access    =
		// ================

		// UI
		public Panel					panel;
		public ToolStripComboBox		selector;
		public ToolStripButton 			add;
		public ToolStripButton 			del;
		public ToolStripButton			copy;
		public ToolStripButton			edit;

		public Panel					control;
		public TextBox					name;
		public Button					apply;
		public Button					cancel;
		public Button					import;
		public DataGridView				grid;
		public DataGridViewTextBoxColumn	frequency;
		public DataGridViewTextBoxColumn	country;
		public DataGridViewTextBoxColumn	provider;
		public DataGridViewComboBoxColumn	polarization;
		public DataGridViewTextBoxColumn	rollOff;
		public DataGridViewTextBoxColumn	symbolRate;
		public Button					db_import;
		public Button					db_export;
		public Button					back;
		public Button					save;
	}

	/// <summary>
	/// UNKNOWN is the start value and the value cancel forces, so setMode runs its READ_ONLY path
	/// in both cases.
	/// </summary>
	private enum MODE
	{
		UNKNOWN	= 0,
		READ_ONLY,
		ADD,
		EDIT,
		COPY,
	}


	// =================
	// =    Runtime    =
	// =================

	public 	event DatabaseUpdateEventHandler	DatabaseUpdate;
	public 	event DatabaseEditedEventHandler	DatabaseEdited;

	private	Data				m_data;
	private	MODE				m_mode;
	private	CLocalDb			m_db;
	/// <summary>
	/// Runtime array of every list, replaced by a new array on add, delete, reload or import, and
	/// kept in the same order as the selector items.
	/// </summary>
	private	DB_Ref_Entry[]		m_entries;
	/// <summary>
	/// List shown in the grid: the selected one, or in ADD mode a new one not yet in m_entries.
	/// </summary>
	private DB_Ref_Entry		m_entry;
	/// <summary>
	/// Kind of the innermost recognised element during an import.
	/// </summary>
	private CXml.NODE			m_node;
	/// <summary>
	/// Row holding the "Frequency" header in the current table, 0 when none has been seen.
	/// </summary>
	private	int					m_row_header;
	/// <summary>
	/// Transponder being filled for the current data row, null outside one.
	/// </summary>
	private	DB_Ref_Transponder	m_tp;
	private	Image				m_imgAdd;
	private	Image				m_imgDel;


	// =====================
	// =    Constructors   =
	// =====================

	public CDbManager(CResource resource, Data data)
	{
		m_data		= data;
		m_mode		= MODE.UNKNOWN;
		m_db		= new CLocalDb("transponders.db");
		m_entries	= m_db.load();
		ToolTip	tooltip	= new ToolTip();

		m_data.grid.ColumnHeaderMouseClick	+= onColumnHeaderMouseClick;
		m_data.polarization.ValueType		= typeof(POLARIZATION);
		m_data.polarization.DataSource		= Enum.GetValues(typeof(POLARIZATION));
		m_data.grid.MouseDown				+= onMouseDown;

		m_data.selector.Items.AddRange(m_entries);
		m_data.selector.SelectedIndexChanged	+= onSelectedIndexChanged;
		// Setting the index raises SelectedIndexChanged, which sets m_entry and fills the grid.
		m_data.selector.SelectedIndex			= 0;

		m_imgAdd	= resource.get(CResource.ICON.ROW_ADD);
		m_imgDel	= resource.get(CResource.ICON.ROW_DEL);

		m_data.add.Image		= resource.get(CResource.ICON.BUTTON_ADD);
		m_data.add.Click		+= onClick;
		m_data.add.ToolTipText	= "Add new empty Transponder list";

		m_data.del.Image		= resource.get(CResource.ICON.BUTTON_DEL);
		m_data.del.Click		+= onClick;
		m_data.del.ToolTipText	= "Delete the selected list";

		m_data.edit.Image		= resource.get(CResource.ICON.BUTTON_EDIT);
		m_data.edit.Click		+= onClick;
		m_data.edit.ToolTipText	= "Edit the selected list";

		m_data.copy.Image		= resource.get(CResource.ICON.BUTTON_COPY);
		m_data.copy.Click		+= onClick;
		m_data.copy.ToolTipText	= "Duplicate the selected Entry";

		m_data.apply.Image		= resource.get(CResource.ICON.TICK);
		m_data.apply.Text		= null;
		m_data.apply.Click		+= onClick;
		tooltip.SetToolTip(m_data.apply, "Apply the modification to the runtime database");

		m_data.cancel.Image		= resource.get(CResource.ICON.CROSS);
		m_data.cancel.Text		= null;
		m_data.cancel.Click		+= onClick;
		tooltip.SetToolTip(m_data.cancel, "Cancel the modification to the runtime database");

		m_data.import.Image		= resource.get(CResource.ICON.TABLE_IMPORT);
		m_data.import.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.import.Text		= "Import from LyngSat";
		m_data.import.Click		+= onClick;
		tooltip.SetToolTip(m_data.import, "1) Go to www.lyngsat.com and select the requested transponder list\n2) Click right with the mouse ans select 'View source'\n3) Save as HTML file only\n4) Use this button to load the file");

		m_data.back.Image		= resource.get(CResource.ICON.ARROW_RETURN);
		m_data.back.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.back.Text		= "Go back";
		m_data.back.Click		+= onClick;
		tooltip.SetToolTip(m_data.back, "Local modifications will be lost");

		m_data.save.Image		= resource.get(CResource.ICON.DB_IMPORT);
		m_data.save.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.save.Text		= "Update database";
		m_data.save.Click		+= onClick;
		tooltip.SetToolTip(m_data.save, "Save runtime database");

		m_data.db_import.Image		= resource.get(CResource.ICON.DB_IMPORT);
		m_data.db_import.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.db_import.Text		= "Import database";
		m_data.db_import.Click		+= onClick;
		tooltip.SetToolTip(m_data.db_import, "Load the runtime database from a local backup");

		m_data.db_export.Image		= resource.get(CResource.ICON.DB_EXPORT);
		m_data.db_export.ImageAlign	= ContentAlignment.MiddleLeft;
		m_data.db_export.Text		= "Export database";
		m_data.db_export.Click		+= onClick;
		tooltip.SetToolTip(m_data.db_export, "Create a local backup of the runtime database");

		m_data.copy.Visible	= false;
		// m_mode is still UNKNOWN here, so this call runs the full READ_ONLY setup.
		setMode(MODE.READ_ONLY);
		Visible	= false;
	}

	
	// ================
	// =    Access    =
	// ================

	public DB_Ref_Entry[] Entries { get { return m_entries; }}


	// ====================
	// =    Visibility    =
	// ====================

	public bool Visible
	{
		get
		{
			return m_data.panel.Visible;
		}
		set
		{
			// Brought to front before it is shown so sibling controls do not cover it.
			m_data.panel.BringToFront();
			m_data.panel.Visible	= value;
		}
	}
	
	
	// ===============
	// =    Logic    =
	// ===============

	private void setMode(MODE mode)
	{
		MODE	previous	= m_mode;
		// Calling with the current mode does nothing.
		if (previous != mode)
		{
			if (mode == MODE.READ_ONLY)
			{
				if (previous == MODE.ADD)
				{
					// Leaving ADD appends the new list to the runtime array and the selector, then
					// selects it at the position PushBack returned.
					m_entry.Description		= m_data.name.Text;
					RefEntryList	entries		= new RefEntryList(m_entries);
					int		index		= entries.PushBack(m_entry);
					m_entries			= (DB_Ref_Entry[])entries;
					m_data.selector.Items.Add(m_entry);
					m_data.selector.SelectedIndex	= index;
				}
				// m_mode still holds the previous mode here. The loop finds the edited list by
				// reference and assigns it back to its slot, so the selector shows the new
				// description.
				if (m_mode == MODE.EDIT)
				{
					m_entry.Description		= m_data.name.Text;
					for (int i = 0; i < m_data.selector.Items.Count; ++i)
					{
						DB_Ref_Entry	entry	= m_entry;
						if (m_data.selector.Items[i] == entry)
						{
							m_data.selector.Items[i]	= entry;
						}
					}
				}
				m_data.selector.Enabled	= true;
				m_data.add.Enabled	= true;
				// Refreshes the grid and the del and edit buttons, which stay disabled for locked
				// lists.
				onSelectedIndexChanged(null, null);
				m_data.copy.Enabled	= true;
				m_data.control.Enabled	= false;
				m_data.grid.ReadOnly		= true;
				m_data.back.Enabled		= true;
				m_data.save.Enabled		= true;
				m_data.db_import.Enabled	= true;
				m_data.db_export.Enabled	= true;
			}
			else
			{
				if (mode == MODE.ADD)
				{
					// Only ADD starts a new list; EDIT and COPY change m_entry in place.
					m_entry	= new DB_Ref_Entry("New Transponder List");
					display(m_entry);
				}
				// While editing, the controls that switch lists or touch the database are
				// disabled, and only the control panel and the grid accept input.
				m_data.selector.Enabled	= false;
				m_data.add.Enabled		= false;
				m_data.del.Enabled		= false;
				m_data.edit.Enabled		= false;
				m_data.copy.Enabled		= false;
				m_data.control.Enabled	= true;
				m_data.grid.ReadOnly	= false;
				m_data.back.Enabled		= false;
				m_data.save.Enabled		= false;
				m_data.db_import.Enabled	= false;
				m_data.db_export.Enabled	= false;
			}
			m_mode	= mode;
		}
	}

	private void display(DB_Ref_Entry entry)
	{
		m_data.name.Text		= entry.Description;
		m_data.grid.DataSource	= entry.Transponders;
	}


	// ====================
	// =    Interfaces    =
	// ====================

	private void onSelectedIndexChanged(object sender, EventArgs e)
	{
		// SelectedIndex is -1 when nothing is selected.
		Int32	index	= m_data.selector.SelectedIndex;
		if (index >= 0 && index < m_entries.Length)
		{
			DB_Ref_Entry	entry	= m_entries[index];
			m_entry					= entry;
			m_data.del.Enabled		= !entry.Locked;
			m_data.edit.Enabled		= !m_entry.Locked;
			display(m_entry);
		}
	}

	private void onClick(object sender, EventArgs e)
	{
		Data data	= m_data;
		if (sender == data.add)
		{
			setMode(MODE.ADD);
		}
		else if (sender == data.edit)
		{
			setMode(MODE.EDIT);
		}
		else if (sender == data.copy)
		{
			setMode(MODE.COPY);
		}
		else if (sender == data.apply)
		{
			setMode(MODE.READ_ONLY);
		}
		else if (sender == data.del)
		{
			if (Module1.askYesNo(m_data.panel, "You are about to remove the entry: \"" + m_entry.Description + "\"\nDo you want to continue ?"))
			{
				RefEntryList	entries	= new RefEntryList(m_entries);
				// The list is found by reference; a negative result leaves the lists and the
				// selector unchanged.
				int	index	= entries.RemoveElementAt(entries.Find(m_entry));
				if (index >= 0)
				{
					m_entries = (DB_Ref_Entry[])entries;
					m_data.selector.Items.RemoveAt(index);
					// Selects the entry before the removed one, or the new first entry when the
					// first was removed.
					m_data.selector.SelectedIndex	= (index > 0 || m_entries.Length == 0) ? index - 1 : 0;
				}
			}
		}
		else if (sender == data.cancel)
		{
			// Cancel reloads from the database file and clears the mode first, so setMode still
			// runs its READ_ONLY path even if the mode was already READ_ONLY. The selector is
			// filled again and keeps its position, or the last list when fewer were reloaded.
			int	index	= m_data.selector.SelectedIndex;
			m_entries		= m_db.load();
			m_data.selector.Items.Clear();
			m_data.selector.Items.AddRange(m_entries);
			m_data.selector.SelectedIndex	= Math.Min(index, m_entries.Length - 1);
			m_mode			= MODE.UNKNOWN;
			setMode(MODE.READ_ONLY);
		}
		else if (sender == data.import)
		{
			CFileDialog	fd	= new CFileDialog();
			string	filename	= fd.open("Selecting Input file", CFileDialog.EXT.HTML);
			if (filename != null)
			{
				// Parsed rows are appended to m_entry, the list being edited; the import button
				// sits in the control panel, which is enabled only outside READ_ONLY.
				CXml xml	= new CXml(filename);
				xml.NodeEnter	+= onNodeEnter;
				xml.NodeLeave	+= onNodeLeave;
				parse(xml);
				xml.Close();
			}
		}
		else if (sender == data.back)
		{
			// Publishes the runtime lists without writing the database file, then hides the
			// editor.
			DatabaseUpdate?.Invoke(m_entries);
			DatabaseEdited?.Invoke();
			Visible = false;
		}
		else if (sender == data.save)
		{
			// Publishes the lists and writes them to the database file.
			DatabaseUpdate?.Invoke(m_entries);
			m_db.save(m_entries);
		}
		else if (sender == data.db_import)
		{
			CFileDialog	d	= new CFileDialog();
			string	filename = d.open("Import database", CFileDialog.EXT.DB);
			DB_Ref_Entry[]	entries	= m_db.load(filename);
			// A null result leaves the current lists untouched.
			if (entries != null)
			{
				m_entries	= entries;
				m_data.selector.Items.Clear();
				m_data.selector.Items.AddRange(m_entries);
				// Guarded because an imported database may hold no lists.
				if (m_entries.Length > 0) m_data.selector.SelectedIndex	= 0;
				DatabaseUpdate?.Invoke(m_entries);
			}
		}
		else if (sender == data.db_export)
		{
			CFileDialog		d	= new CFileDialog();
			CFileDialog.File	f	= d.save("export database", new CFileDialog.EXT[] { CFileDialog.EXT.DB });
			if (f != null)
			{
				m_db.save(f.name, m_entries);
			}
		}
	}

	private void onMouseDown(object sender, MouseEventArgs e)
	{
		// The menu is rebuilt on every right press so its items match the current mode and row
		// count; a disabled item gets no handler.
		if (e.Button == MouseButtons.Right)
		{
			CContextMenu.Item[]	items	= new CContextMenu.Item[2];
			bool insert	= false;
			bool remove	= false;
			if (m_mode != MODE.READ_ONLY)
			{
				insert	= true;
				remove	= m_entry.Transponders.Length > 0;
			}
			items[0]	= new CContextMenu.Item(m_imgAdd, "Insert", ((insert) ? new EventHandler(onRowInserted) : null));
			items[1]	= new CContextMenu.Item(m_imgDel, "Delete", ((remove) ? new EventHandler(onRowDeleted) : null));
			// The previous menu is disposed before it is replaced.
			m_data.grid.ContextMenuStrip?.Dispose();
			m_data.grid.ContextMenuStrip	= new CContextMenu(items);
		}
	}

	private void onRowInserted(object sender, EventArgs e)
	{
		CTransponderList	transponders	= new CTransponderList(m_entry.Transponders);
		DataGridViewRow	row		= m_data.grid.CurrentRow;
		if (row != null)
		{
			// A blank transponder goes in at the current row's index, pushing that row down; with
			// no current row it is appended.
			transponders.InsertElementAt(row.Index, new DB_Ref_Transponder());
		}
		else
		{
			transponders.PushBack(new DB_Ref_Transponder());
		}
		m_entry.Transponders	= (DB_Ref_Transponder[])transponders;
		m_data.grid.DataSource	= m_entry.Transponders;
	}

	private void onRowDeleted(object sender, EventArgs e)
	{
		CTransponderList	transponders	= new CTransponderList(m_entry.Transponders);
		DataGridViewSelectedCellCollection	cells	= m_data.grid.SelectedCells;
		if (cells != null && cells.Count > 0)
		{
			// rows marks each index already handled, so a row with several selected cells is
			// removed once. Rows are looked up in the unchanged m_entry.Transponders and removed
			// by reference, because positions in the list shift as elements go.
			bool[]	rows	= new bool[m_entry.Transponders.Length];
			for (int i = 0; i < cells.Count; ++i)
			{
				int	index	= cells[i].RowIndex;
				if (!rows[index])
				{
					rows[index]		= true;
					DB_Ref_Transponder	tp	= m_entry.Transponders[index];
					transponders.RemoveElementAt(transponders.Find(tp));
				}
			}
		}
		else
		{
			DataGridViewRow	row	= m_data.grid.CurrentRow;
			if (row != null)
			{
				DB_Ref_Transponder	tp	= m_entry.Transponders[row.Index];
				transponders.RemoveElementAt(transponders.Find(tp));
			}
		}
		m_entry.Transponders	= (DB_Ref_Transponder[])transponders;
		m_data.grid.DataSource	= m_entry.Transponders;
	}


	private void onColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
	{
		// Any header other than the five checked sorts by frequency. Sorting rearranges the bound
		// array in place, so the grid only needs repainting.
		CSortTransponder.MODE	mode	= CSortTransponder.MODE.FREQUENCY;
		if (e.ColumnIndex == m_data.country.Index)
		{
			mode	= CSortTransponder.MODE.COUNTRY;
		}
		else if (e.ColumnIndex == m_data.provider.Index)
		{
			mode	= CSortTransponder.MODE.PROVIDER;
		}
		else if (e.ColumnIndex == m_data.polarization.Index)
		{
			mode	= CSortTransponder.MODE.POLARIZATION;
		}
		else if (e.ColumnIndex == m_data.rollOff.Index)
		{
			mode	= CSortTransponder.MODE.ROLL_OFF;
		}
		else if (e.ColumnIndex == m_data.symbolRate.Index)
		{
			mode	= CSortTransponder.MODE.SYMBOL_RATE;
		}
		Array.Sort(m_entry.Transponders, new CSortTransponder(mode));
		m_data.grid.Invalidate();
	}

	/// <summary>
	/// Reads the whole file and feeds title and cell text into m_entry, while onNodeEnter and
	/// onNodeLeave set m_node and m_tp and commit each finished row. Column numbers start at 1, so
	/// a column left at 0 never matches a cell.
	/// </summary>
	private void parse(CXml xml)
	{
		int		column_frequency	= 0;
		int		column_sr			= 0;
		int		column_provider		= 0;
		int		line				= 0;

		// Text before the first recognised element is ignored.
		m_node		= CXml.NODE.NONE;
		if (xml.Read())
		{
			do
			{
				switch (m_node)
				{
					case CXml.NODE.TITLE:
						if (xml.NodeType == CXml.XmlNodeType.Text)
						{
							// Each text chunk in the title overwrites the description, so the last
							// one wins.
							m_entry.Description	= xml.Value;
						}
						break;
					case CXml.NODE.COLUMN:
						if (xml.NodeType == CXml.XmlNodeType.Text)
						{
							string	text	= xml.Value;
							int		row		= xml.Row;
							int		column	= xml.Column;
							// A cell reading exactly "Frequency" marks the header row. SR is
							// assumed to share that column until an "SR" header cell in the same
							// row says otherwise; provider stays unset unless a "Provider" header
							// follows.
							if (text == "Frequency")
							{
								m_row_header		= row;
								column_frequency	= column;
								column_sr			= column;
								column_provider		= 0;
							}
							else if (m_row_header == row && text.StartsWith("Provider"))
							{
								column_provider	= column;
							}
							else if (m_row_header == row && text.StartsWith("SR"))
							{
								column_sr	= column;
							}
							else if (m_tp != null)
							{
								if (column != column_frequency && column != column_sr)
								{
									if (column == column_provider)
									{
										// Each text chunk in the provider cell overwrites the
										// previous one.
										m_tp.Provider	= text;
									}
								}
								else
								{
									string[]	ret	= CStringConverter.splitXmlSpace(text);
									if (column == column_frequency)
									{
										if (ret.Length > 1 && (ret[1] == "V" || ret[1] == "H" || ret[1] == "R" || ret[1] == "L"))
										{
											double	frequency;
											if (double.TryParse(ret[0], out frequency))
											{
												m_tp.Frequency	= frequency;
											}
											m_tp.Polarization	= (ret[1] == "V" || ret[1] == "R") ? POLARIZATION.VERTICAL : POLARIZATION.HORIZONTAL;
											line	= 0;
										}
										line++;
										if (line == 2)
										{
											if (!text.StartsWith("tp"))
											{
												m_tp.Country	= text;
												line	= 3;
											}
										}
										else if (line == 3)
										{
											m_tp.Country	= text;
										}
									}
									if (column == column_sr)
									{
										int	count	= ret.Length;
										if (count != 0)
										{
											int	symbolRate;
											if (column_sr == column_frequency)
											{
												// With SR sharing the frequency column, only tokens
												// beginning "SR" and an integer count; e.g. "SR",
												// "27500" gives 27500.
												if (count > 1 && ret[0] == "SR" && m_tp.SymbolRate == 0 && int.TryParse(ret[1], out symbolRate))
												{
													m_tp.SymbolRate	= symbolRate;
												}
											}
											else
											{
												// In its own column the first token is cut at the
												// first '-', so "27500-3/4" gives 27500. The
												// SymbolRate == 0 test keeps the first value found
												// in the row.
												ret[0]	= ret[0].Split(new char[] { '-' })[0];
												if (m_tp.SymbolRate == 0 && int.TryParse(ret[0], out symbolRate))
												{
													m_tp.SymbolRate	= symbolRate;
												}
											}
										}
									}
								}
							}
						}
						break;
					default:
						break;
				}
			}
			while (xml.Read());
		}
		// Imported lists are unlocked, so del and edit are enabled for them.
		m_entry.Locked	= false;
		display(m_entry);
	}

	private void onNodeEnter(CXml.XmlNode node, int row, int column)
	{
		// Unrecognised tags raise no event, so m_node stays on the enclosing cell for text inside
		// links or other inline tags.
		m_node	= node.Node;
		if (m_node == CXml.NODE.TABLE)
		{
			m_row_header	= 0;
			m_tp			= null;
		}
		else if (m_node == CXml.NODE.LINE)
		{
			// A row gets a fresh transponder only after this table's header row; the header row
			// and earlier rows get null and are ignored.
			m_tp	= ((m_row_header != 0 && row > m_row_header) ? new DB_Ref_Transponder() : null);
		}
	}

	private void onNodeLeave(CXml.XmlNode node, int row, int column)
	{
		CTransponderList	list;
		DB_Ref_Transponder	tp;

		// Falls back to the parent's kind, which is NONE when the parent is an unrecognised tag.
		m_node	= ((node.Parent != null) ? node.Parent.Node : CXml.NODE.NONE);
		if (node.Node == CXml.NODE.LINE)
		{
			tp		= m_tp;
			if (tp != null)
			{
				// A row is kept only when both frequency and symbol rate were parsed; in either
				// case m_tp is cleared for the next row.
				if (tp.Frequency != 0.0 && tp.SymbolRate != 0)
				{
					list	= new CTransponderList(m_entry.Transponders);
					list.PushBack(m_tp);
					m_entry.Transponders	= (DB_Ref_Transponder[])list;
				}
				m_tp					= null;
			}
		}
		if (node.Node == CXml.NODE.TABLE)
		{
			// Forgets the header, so a following table must present its own header row.
			m_row_header	= 0;
		}
	}
}

#endregion
