/*
 * Holds a description, a Locked flag and an array of transponder records, and offers factory
 * methods that build preset entries. Each factory call creates a new instance with its own array,
 * so changing one result never touches another. Empty gives a locked entry described as "None"
 * with no records. Astra gives a locked entry with a fixed table.
 */
using System;

/// <summary>
/// Represents a satellite location (Astra, Hotbird, etc)
/// </summary>
[Serializable]
public class DB_Ref_Entry
{
    #region Constructors
    /// <summary>
    /// A new entry starts unlocked with a zero-length array, so Transponders is never null right
    /// after construction.
    /// </summary>
    public DB_Ref_Entry(String description)
    {
        Description = description;
        Locked = false;
        Transponders = new DB_Ref_Transponder[0];
    }
    #endregion
    /// <summary>
    /// With [Serializable], runtime serialization stores all three public fields.
    /// </summary>
    public String Description;
    /// <summary>
    /// Nothing in this class reads the flag; it is only set here.
    /// </summary>
    public Boolean Locked;
    /// <summary>
    /// The array is replaced as a whole, as Astra does, rather than grown in place.
    /// </summary>
    public DB_Ref_Transponder[] Transponders;

    #region Methods
    /// <summary>
    /// Falls back to an empty string when Description is null, so callers never get null.
    /// </summary>
    public override string ToString()
    {
        return Description ?? "";
    }

    #region Predefined DB_Ref_Entries
    public static DB_Ref_Entry Empty()
    {
        DB_Ref_Entry outEntry = new DB_Ref_Entry("None");
        outEntry.Locked = true; // Can't delete
        return outEntry;
    }

    /// <summary>
    /// The entry is built fresh on every call, so edits to its array do not affect later calls.
    /// </summary>
    public static DB_Ref_Entry Astra()
    {
        DB_Ref_Entry outEntry = new DB_Ref_Entry("ASTRA 1KR/1L/1M/1N (19.2E)");
        outEntry.Locked = true;
        // Rows run in ascending order of their first argument. The second argument is always
        // 22000, 23500, 27500, 29700 or 30000, and the third is always 35, 20 or 25. Every row
        // with 29700 has 25 as its third argument. The polarization mostly alternates but not
        // always; for example, 10847 and 10876 are both HORIZONTAL.
        outEntry.Transponders = new DB_Ref_Transponder[]
        {
            new DB_Ref_Transponder(10729, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10744, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10758, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10773, 22000, 20, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10788, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10803, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10818, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10832, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10847, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10876, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10891, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10906, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10921, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10936, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10964, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(10979, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(10994, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11038, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11053, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11068, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11082, 22000, 20, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11097, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11112, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11127, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11141, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11156, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11171, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11186, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11229, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11244, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11259, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11273, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11288, 22000, 20, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11303, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11318, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11332, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11347, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11362, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11377, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11391, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11421, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11436, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11464, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11479, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11494, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11509, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11523, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11538, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11568, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11582, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11597, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11612, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11627, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11641, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11671, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11686, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11720, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11739, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11758, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11778, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11798, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11817, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11836, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11856, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11876, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11895, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11914, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11934, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11954, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(11973, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(11992, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12012, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12032, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12051, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12070, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12090, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12110, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12129, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12148, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12168, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12188, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12207, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12226, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12246, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12266, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12285, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12304, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12324, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12344, 30000, 20, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12363, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12382, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12402, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12422, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12441, 29700, 25, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12460, 27500, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12480, 27500, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12515, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12522, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12545, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12552, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12574, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12581, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12604, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12610, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12633, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12640, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12663, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12670, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12692, 22000, 35, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12699, 22000, 35, POLARIZATION.HORIZONTAL),
            new DB_Ref_Transponder(12722, 23500, 20, POLARIZATION.VERTICAL),
            new DB_Ref_Transponder(12728, 22000, 35, POLARIZATION.HORIZONTAL),
        };
        return outEntry;
    }
    #endregion
    #endregion
}
