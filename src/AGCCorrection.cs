/*
 * Converts between raw register values and decibel figures for several tuner families. The
 * DataRange subclasses override convert_from and convert_to as inverse mappings over their
 * register range. The CAgcCorrection implementations map AGC words through getUsrValue and
 * getCfgValue and report step size and tilt limits. BCMAgcCorrection keeps state between calls:
 * getUsrValue records in m_absolute which encoding it saw, and getCfgValue encodes back in that
 * form, so it must follow the matching getUsrValue.
 */
using System;

public class ENTDacAttenuation : DataRange, CAgcCorrection {
  public ENTDacAttenuation() : base(0, 31) {
    decimal step = new decimal(0.25);
    m_increment = step;
    m_decimal = 2;
  }

  // CAgcCorrection implementation

  public virtual decimal getStep() {
    return m_increment;
  }

  public virtual bool hasAbsoluteValues() {
    return m_absolute;
  }

  /// <summary>
  /// Raises the current level by up to 4 dB without passing -22 and returns the change: at -24 the
  /// target -20 is capped to -22, so the result is 2.
  /// </summary>
  public virtual decimal getPositiveTilt() {
    int max_delta = 4;
    int max_value = -22;

    decimal current = convert_from(m_db_value);
    decimal value = current + max_delta;
    if (value > max_value)
      value = max_value;
    return value - current;
  }

  /// <summary>
  /// Mirror of getPositiveTilt with a -30 floor: at -28 the target -32 is clamped to -30, giving
  /// -2.
  /// </summary>
  public virtual decimal getNegativeTilt() {
    int max_delta = 4;
    int max_value = -30;

    decimal current = convert_from(m_db_value);
    decimal value = current - max_delta;
    if (value < max_value)
      value = max_value;
    return value - current;
  }

  public virtual decimal getUsrValue(int agc, int frequency)
  {
    // Scales by 2048 (512 * 4); getCfgValue multiplies by the same factor, truncating toward zero.
    int max_value = 512 * 4;
    return new decimal(agc) / max_value;
  }

  public virtual int getCfgValue(decimal agc, int frequency)
  {
    int max_value = 512 * 4;
    return decimal.ToInt32(agc * max_value);
  }

  // protected

  protected override decimal convert_from(int value)
  {
    // Register 0 maps to -29.75 and 31 to -22, in 0.25 dB steps; convert_to computes (dB + 26) * 4
    // + 15, so -22 returns 31.
    int from_decimal = 26;
    int to_decimal = 4;
    decimal _dv = new decimal( (value - 15) ) / to_decimal;
    return _dv - from_decimal;
  }

  protected override int convert_to(decimal value)
  {
    int from_decimal = 15;
    int to_decimal = 4;
    int to_limit  = 26;
    decimal _max = to_limit;
    decimal _dn = (value + _max)*to_decimal + from_decimal;
    return decimal.ToInt32(_dn);
  }
}

public class BCMDacAttenuation
  : DataRange
{
  public BCMDacAttenuation() : base(0, 25) { }

  // protected

  protected override decimal convert_from(int value)
  {
    // Register 0 is -25 dB and 25 is -50; convert_to applies the same negation, so -30 gives 5.
    return -(decimal)(25 + value);
  }

  protected override int convert_to(decimal value)
  {
    int limit = 25;
    decimal _max = limit;
    return decimal.ToInt32(-(_max + value));
  }
}

public class BCMAgcCorrection
  : DataRange
  , CAgcCorrection
{
  public BCMAgcCorrection() : base(-96, 0) {
    decimal step = new decimal(0.1);
    m_increment = step;
    m_decimal = 1;
  }

  // CAgcCorrection implementation

  public virtual decimal getStep() {
    return m_increment;
  }

  public virtual bool hasAbsoluteValues() {
    return m_absolute;
  }

  public virtual decimal getPositiveTilt() {
    return convert_from(m_db_max);
  }

  public virtual decimal getNegativeTilt() {
    return convert_from(m_db_min);
  }

  public virtual decimal getUsrValue(int agc, int frequency) {
    // Words in this window are absolute: -358400 gives (-1024 + 700) / 10 = -32.4, and getCfgValue
    // turns -32.4 back into -358400. Integer division truncates toward zero, so remainders below
    // 512 are dropped.
    if (agc >= -519167 && agc <= -345089) {
      m_absolute = true;
      return new decimal(-1024 - agc/512) / 10;
    }
    else {
      m_absolute = false;
      // Relative form: -32768 reads as 0 and 0 reads as 6.4.
      return new decimal(agc + 32768) / 5120;
    }
  }

  public virtual int getCfgValue(decimal agc, int frequency) {
    if (m_absolute) {
      return (decimal.ToInt32(agc * -10) - 1024) * 512;
    }
    else {
      return decimal.ToInt32(agc * 5120 + -32768);
    }
  }

  // protected

  protected override decimal convert_from(int value) {
    // Device values are tenths of a dB: -96 gives -9.6.
    return (decimal)value / 10;
  }

  protected override int convert_to(decimal value) {
    decimal f = 10;
    return decimal.ToInt32(value * f);
  }

  private int get_hw_correction(int frequency) {
    return -32768;
  }
}

public class BCMPowerThreshold
  : DataRange {
  public BCMPowerThreshold() : base(367003, 1048575) { }

  public override int get() {
    return Enabled ? m_db_value : 0;
  }

  public override void set(int value) {
    base.set(value);
  }

  protected override decimal convert_from(int value)
  {
    // Rounds 20 * log10(value / 367002) to whole dB: 1048575 gives about 9.12, so 9, and
    // convert_to maps 9 back to about 1034350, so values do not round-trip exactly.
    return new decimal(Convert.ToInt32(Math.Log10((double)value/367002) * 20));
  }

  protected override int convert_to(decimal value)
  {
    return Convert.ToInt32(Math.Pow(10, decimal.ToDouble(value/20)) * 367002);
  }
}

public class MxlAgcCorrection : CAgcCorrection {

  public static int mxlOffset = (1<<19);

  public MxlAgcCorrection() {
  }

  public virtual decimal getStep() {
    decimal step = new decimal(0.1);
    return step;
  }

  public virtual bool hasAbsoluteValues() {
    return false;
  }

  public virtual decimal getPositiveTilt() {
    int mxlRfagcLoopMaxDelta = 4;
    return mxlRfagcLoopMaxDelta;
  }

  public virtual decimal getNegativeTilt() {
    int mxlRfagcLoopMaxDelta = -4;
    return mxlRfagcLoopMaxDelta;
  }

  public virtual decimal getUsrValue(int agc, int frequency) {
    int max_value = -5120;

    // Nonzero words are moved by 524288 toward the opposite sign before scaling: 519168 becomes
    // -5120, which divides to 1.0. getCfgValue reverses this, and 0 stays 0 both ways.
    if (agc > 0) {
      agc = agc - (1 << 19);
    }
    else if (agc < 0) {
      agc = agc + (1 << 19);
    }
    return new decimal(agc) / max_value;
  }

  public virtual int getCfgValue(decimal agc, int frequency) {
    int max_value = -5120;

    int cfg_value = decimal.ToInt32(agc * max_value);
    if (cfg_value > 0) {
      cfg_value -= (1 << 19);
    }
    else if (cfg_value < 0) {
      cfg_value += (1 << 19);
    }
    return cfg_value;
  }
}

public class MXLDacAttenuation : DataRange {
  public MXLDacAttenuation() : base(0, 31) {
    decimal step = 2;
    m_increment = step;
  }

  // protected

  protected override decimal convert_from(int value)
  {
    // Each register step is 2 dB below -15: 0 is -15 and 31 is -77. convert_to gives -(15 + dB) /
    // 2, so an odd value such as -16 truncates to 0.
    decimal dv = new decimal(-15 - (value << 1));
    return dv;
  }

  protected override int convert_to(decimal value)
  {
    int from_decimal = 2;
    int to_decimal = 15;
    decimal d = from_decimal;
    decimal _max = to_decimal;
    decimal ret = -(_max + value)/d;
    return decimal.ToInt32(ret);
    }
}
