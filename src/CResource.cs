/*
 * Loads the program's strings, images, icons, window icon and an optional firmware blob from
 * embedded resource sets into dictionaries keyed by the enums below, then serves them by enum
 * value. The constructor first reads a base set that writes every key, even with null, and then a
 * second set whose non-null entries replace the base ones. Each enum member's name is the resource
 * name looked up. The Get overloads, their lowercase twins and the indexers all read the same
 * dictionaries, and getAvailableFwVersion derives a version from the size of the firmware blob.
 */
using System.Collections.Generic; // Dictionary
using System.Drawing; // Icon, Image
using System.Reflection; // Assembly
using System.Resources; // ResourceManager

// Represents a resource interface.
public class CResource {
	// Resource enumerations.
	public enum ICON {
		/// <summary>
		/// Member names are used verbatim as resource names by update, so renaming a member changes
		/// which resource it loads.
		/// </summary>
		ARROW_RETURN, ARROW_RIGHT, BLANK, BRACKET, BUTTON_ADD, BUTTON_COPY, BUTTON_DEL, BUTTON_EDIT, PASTE, CROSS, DB_EXPORT,
		DB_IMPORT, EDIT, HELP, LEGACY, LOCK, ROW_DEL, ROW_ADD, TABLE_IMPORT, TABLE_EDIT, TICK, UNLOCK, WARNING, ZOOM_IN,
		ZOOM_OUT
	}
	
	public enum IMAGE {
		LOGO = 0, START = 1
	}
	
	/// <summary>
	/// Lookups go by member name, not position; a member with no matching resource reads back as
	/// null.
	/// </summary>
	public enum STRING {
		EMPTY,	PROGRAM_NAME, ABOUT, MANUFACTURER, URL, STANDARD_50494, STANDARD_50607, STANDARD_50XXX, 
		SAVE_TO_FILE, SAVE_TO_PROGRAMMER, SAVE_TO_DEVICE, 
		MENU_TASK, MENU_TASK_CREATE, MENU_TASK_EDIT, MENU_TASK_EDIT_FILE, MENU_TASK_EDIT_DEVICE, MENU_TASK_EDIT_PROGRAMMER,
		MENU_TASK_TEST, MENU_TASK_TEST_COMMUNICATION, MENU_TASK_TEST_UB, MENU_TASK_TEST_STATUS, 
		MENU_TASK_RESTORE, MENU_TASK_UPDATE, MENU_TASK_DLNB, MENU_TASK_RESTORE_PROGRAMMER, 
		MENU_SETUP, MENU_SETUP_MODE_UNICABLE, MENU_SETUP_MODE_UNICABLE_INDEPENDENT, MENU_SETUP_MODE_UNICABLE_SHARED,
		MENU_SETUP_MODE_UNICABLE_LEGACY, 
		MENU_SETUP_MODE_STATIC, MENU_SETUP_MODE_STATIC_INDEPENDENT, MENU_SETUP_MODE_STATIC_SHARED, 
		MENU_SETUP_MODE_STATIC_LEGACY, 
		MENU_SETUP_INPUT_QUATTRO, MENU_SETUP_INPUT_QUATTRO_A, MENU_SETUP_INPUT_QUATTRO_B, MENU_SETUP_INPUT_QUATTRO_C, 
		MENU_SETUP_INPUT_QUATTRO_D, MENU_SETUP_INPUT_SAT_ABCD, 
		MENU_SETUP_INPUT_WIDEBAND, MENU_SETUP_INPUT_WIDEBAND_AB, MENU_SETUP_INPUT_WIDEBAND_CD, 
		MENU_SETUP_LEGACY, MENU_SETUP_DISH_ALIGNMENT, MENU_SETUP_REMAP, MENU_SETUP_DLNB, MENU_SETUP_GAIN, 
		MENU_DEBUG, MENU_DEBUG_CONSOLE, MENU_DEBUG_PROGRAMMER, 
		MENU_DEBUG_SEND_DSQ, MENU_DEBUG_SEND_DSQ_GANG, MENU_DEBUG_GENERATE_SCRIPT, MENU_DEBUG_RUN_SCRIPT, 
		MENU_DEBUG_SELF_TEST, MENU_DEBUG_DUMP_CFG, MENU_DEBUG_GENERATE_FRAME, MENU_DEBUG_UPDATE_FOLDER, 
		MENU_HELP, MENU_HELP_ABOUT, MENU_HELP_F1,
		TOOLTIP_MENU_TASK, TOOLTIP_MENU_TASK_CREATE, TOOLTIP_MENU_TASK_EDIT, 
		TOOLTIP_MENU_TASK_EDIT_FILE, TOOLTIP_MENU_TASK_EDIT_DEVICE, TOOLTIP_MENU_TASK_EDIT_PROGRAMMER, 
		TOOLTIP_MENU_TASK_TEST, TOOLTIP_MENU_TASK_TEST_COMMUNICATION, TOOLTIP_MENU_TASK_TEST_UB, 
		TOOLTIP_MENU_TASK_TEST_STATUS, TOOLTIP_MENU_TASK_RESTORE, TOOLTIP_MENU_TASK_UPDATE, 
		TOOLTIP_MENU_TASK_DLNB, TOOLTIP_MENU_TASK_RESTORE_PROGRAMMER, 
		TOOLTIP_MENU_SETUP, TOOLTIP_MENU_SETUP_MODE_UNICABLE, TOOLTIP_MENU_SETUP_MODE_UNICABLE_INDEPENDENT, 
		TOOLTIP_MENU_SETUP_MODE_UNICABLE_SHARED, TOOLTIP_MENU_SETUP_MODE_UNICABLE_LEGACY, 
		TOOLTIP_MENU_SETUP_MODE_STATIC, TOOLTIP_MENU_SETUP_MODE_STATIC_INDEPENDENT, 
		TOOLTIP_MENU_SETUP_MODE_STATIC_SHARED, TOOLTIP_MENU_SETUP_MODE_STATIC_LEGACY, 
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO, TOOLTIP_MENU_SETUP_INPUT_QUATTRO_ABCD, TOOLTIP_MENU_SETUP_INPUT_QUATTRO_A, 
		TOOLTIP_MENU_SETUP_INPUT_QUATTRO_B, TOOLTIP_MENU_SETUP_INPUT_QUATTRO_C, TOOLTIP_MENU_SETUP_INPUT_QUATTRO_D,
		TOOLTIP_MENU_SETUP_INPUT_WIDEBAND, TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_AB, TOOLTIP_MENU_SETUP_INPUT_WIDEBAND_CD, 
		TOOLTIP_MENU_SETUP_LEGACY, TOOLTIP_MENU_SETUP_DISH_ALIGNMENT, TOOLTIP_MENU_SETUP_REMAP, TOOLTIP_MENU_SETUP_DLNB, 
		TOOLTIP_MENU_SETUP_GAIN,
		TOOLTIP_MENU_DEBUG, TOOLTIP_MENU_DEBUG_CONSOLE, TOOLTIP_MENU_DEBUG_PROGRAMMER, 
		TOOLTIP_MENU_DEBUG_SEND_DSQ, TOOLTIP_MENU_DEBUG_SEND_DSQ_GANG, TOOLTIP_MENU_DEBUG_GENERATE_SCRIPT, 
		TOOLTIP_MENU_DEBUG_RUN_SCRIPT, TOOLTIP_MENU_DEBUG_SELF_TEST, TOOLTIP_MENU_DEBUG_DUMP_CFG, 
		TOOLTIP_MENU_DEBUG_GENERATE_FRAME, TOOLTIP_MENU_DEBUG_UPDATE_FOLDER, 
		TOOLTIP_MENU_HELP, TOOLTIP_MENU_HELP_ABOUT, TOOLTIP_MENU_HELP_F1
	}


	// Resource members.
	private Icon mIcon;

	/// <summary>
	/// After construction each dictionary holds a key for every member of its enum, with null
	/// wherever no resource of the right type was found.
	/// </summary>
	private Dictionary<STRING, string> mStringEntries;
	private Dictionary<IMAGE, Image> mImageEntries;
	private Dictionary<ICON, Image> mIconEntries;

	/// <summary>
	/// Raw firmware bytes, set only during the base resource pass; stays null when that set has no
	/// byte-array entry under that name.
	/// </summary>
	private byte[] mPicFw = null;
	
	
	// Resource constructor.
	public CResource() {
		// Initialize.
		mStringEntries = new Dictionary<STRING, string>();
		mImageEntries  = new Dictionary<IMAGE, Image>();
		mIconEntries   = new Dictionary<ICON, Image>();

		// Load resource from manifest.
		update("UCIIP.generic", true);
		// The order matters: the base pass, with dflt true, writes every key, and this pass
		// overwrites only entries it actually contains; swapped, base values and their nulls would
		// replace the overrides.
		update("UCIIP.axing",   false);
	}
		
	/// <summary>
	/// Every ICON key exists after construction, so this returns the loaded image or null rather
	/// than throwing.
	/// </summary>
	public Image Get(ICON id) {
		return mIconEntries[id];
	}
	
	public Image Get(IMAGE id) {
		return mImageEntries[id];
	}
	
	public string Get(STRING id) {
		return mStringEntries[id];
	}

	// The views read the same entries through get and the indexers.
	public Image get(ICON id) { return Get(id); }
	public Image get(IMAGE id) { return Get(id); }
	public string get(STRING id) { return Get(id); }
	/// <summary>
	/// Indexers exist only for ICON and STRING; IMAGE values are read through Get or get.
	/// </summary>
	public Image this[ICON id] { get { return Get(id); } }
	public string this[STRING id] { get { return Get(id); } }

	public Icon Icon {
		get { return mIcon; }
		set { mIcon = value; }
	}

	/// <summary>
	/// Returns the held array itself, or null when no firmware was loaded.
	/// </summary>
	public byte[] getFwFile() {
		return mPicFw;
	}

	/// <summary>
	/// Maps blob size to a version: a blob longer than 133120 bytes reports 0x248, and a missing or
	/// smaller one reports 0, which About compares against the device firmware.
	/// </summary>
	public ushort getAvailableFwVersion() {
		byte[] data = mPicFw;

		if ((data != null) && (data.Length > 133120)) {
			return 0x248;
		}

		return 0;
	}
	
	/// <summary>
	/// Reads one resource set. With dflt true every enum key is written, so a missing resource
	/// stores null; with dflt false only resources that exist are written. A resource of the wrong
	/// type passes the null check, but the as cast stores null.
	/// </summary>
	private void update(string filename, bool dflt) {
		Assembly current = Assembly.GetExecutingAssembly();
		ResourceManager resource = new ResourceManager(filename, current);
		
		// Load strings.
		foreach (STRING entry in System.Enum.GetValues(typeof(STRING))) {
			object indice = resource.GetObject(entry.ToString());
			if (dflt || (indice != null)) mStringEntries[entry] = indice as string;
		}

		// Load images.
		foreach (IMAGE entry in System.Enum.GetValues(typeof(IMAGE)))	{
			object indice = resource.GetObject(entry.ToString());
			if (dflt || (indice != null)) mImageEntries[entry] = indice as Image;
		}
		
		// Load icons.
		foreach (ICON entry in System.Enum.GetValues(typeof(ICON))) {
			object indice = resource.GetObject(entry.ToString());
			if (dflt || (indice != null)) mIconEntries[entry] = indice as Image;
		}
		
		// Load application icon.
		object icon = resource.GetObject("icon");
		if (dflt || (icon != null)) {
			mIcon = icon as Icon;

			// The firmware blob is read only in the base pass, so a later set cannot replace it.
			if (dflt) {
				// If possible, load programmer firmware.
				object pic = resource.GetObject("ucII-programmer");
				if (pic != null) {
					mPicFw = pic as byte[];
				}
			}
		}
	}
}
