/// <summary>
/// Holds a configuration version number and four integer input settings, A through D. Each setting
/// is a plain get/set property with no validation, and every field starts at zero.
/// </summary>
public class InputConfig
{
  public uint cfgVersion;
  private int m_inputA;
  private int m_inputB;
  private int m_inputC;
  private int m_inputD;
  public int inputA
  {
    get
    {
      return this.m_inputA;
    }
    set
    {
      this.m_inputA = value;
    }
  }

  public int inputB
  {
    get
    {
      return this.m_inputB;
    }
    set
    {
      this.m_inputB = value;
    }
  }

  public int inputC
  {
    get
    {
      return this.m_inputC;
    }
    set
    {
      this.m_inputC = value;
    }
  }

  public int inputD
  {
    get
    {
      return this.m_inputD;
    }
    set
    {
      this.m_inputD = value;
    }
  }
}
