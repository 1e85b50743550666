partial class CMemory {

  private partial class Sector
  {
    /// <summary>One 4 KiB sector from begin, belonging to block id.</summary>
    public Sector(int id, uint begin, Block.TYPE type)
      : base(begin, begin + (uint)SIZE - 1, type)
    {
      m_id = id;
    }
  }
}
