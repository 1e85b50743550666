/// <summary>
/// Holds eight integer settings as Lo/Hi pairs for stbA, stbB, inputA and inputB, plus three
/// boolean switches: widebandMode, satCD and advanced. Every property passes straight through to
/// its private field with no validation, so any int is accepted and nothing checks that a Lo value
/// stays below its Hi value. The constructor sets every Lo value to 9750, every Hi value to 10600
/// and all three switches to false, so a fresh instance gives the same pair for all four slots. A
/// default can be changed by editing only the constructor.
/// </summary>
public class LOFConfig
{
  private int m_stbALofLo;
  private int m_stbALofHi;
  private int m_stbBLofLo;
  private int m_stbBLofHi;
  private int m_inputALofLo;
  private int m_inputALofHi;
  private int m_inputBLofLo;
  private int m_inputBLofHi;
  private bool m_widebandMode;
  private bool m_satCD;
  private bool m_advanced;
  public int stbALOFLo
  {
    get
    {
      return this.m_stbALofLo;
    }
    set
    {
      this.m_stbALofLo = value;
    }
  }

  public int stbALOFHi
  {
    get
    {
      return this.m_stbALofHi;
    }
    set
    {
      this.m_stbALofHi = value;
    }
  }

  public int stbBLOFLo
  {
    get
    {
      return this.m_stbBLofLo;
    }
    set
    {
      this.m_stbBLofLo = value;
    }
  }

  public int stbBLOFHi
  {
    get
    {
      return this.m_stbBLofHi;
    }
    set
    {
      this.m_stbBLofHi = value;
    }
  }

  public int inputALOFLo
  {
    get
    {
      return this.m_inputALofLo;
    }
    set
    {
      this.m_inputALofLo = value;
    }
  }

  public int inputALOFHi
  {
    get
    {
      return this.m_inputALofHi;
    }
    set
    {
      this.m_inputALofHi = value;
    }
  }

  public int inputBLOFLo
  {
    get
    {
      return this.m_inputBLofLo;
    }
    set
    {
      this.m_inputBLofLo = value;
    }
  }

  public int inputBLOFHi
  {
    get
    {
      return this.m_inputBLofHi;
    }
    set
    {
      this.m_inputBLofHi = value;
    }
  }

  public bool widebandMode
  {
    get
    {
      return this.m_widebandMode;
    }
    set
    {
      this.m_widebandMode = value;
    }
  }

  public bool satCD
  {
    get
    {
      return this.m_satCD;
    }
    set
    {
      this.m_satCD = value;
    }
  }

  public bool advanced
  {
    get
    {
      return this.m_advanced;
    }
    set
    {
      this.m_advanced = value;
    }
  }

  public LOFConfig()
  {
    this.m_stbALofLo = 9750;
    this.m_stbALofHi = 10600;
    this.m_stbBLofLo = 9750;
    this.m_stbBLofHi = 10600;
    this.m_inputALofLo = 9750;
    this.m_inputALofHi = 10600;
    this.m_inputBLofLo = 9750;
    this.m_inputBLofHi = 10600;
    this.m_widebandMode = false;
    this.m_satCD = false;
    this.m_advanced = false;
  }
}
