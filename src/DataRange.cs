/*
 * Keeps an integer value clamped to the range from min to max. The value and its bounds are
 * exposed as decimals through convert_from and convert_to, which subclasses can override to scale
 * them. The base class uses a step of 1 and no decimal places.
 */
using System;

public class DataRange
{

    protected decimal m_increment;
    protected int m_decimal, m_db_min, m_db_max, m_db_value;
    protected bool m_absolute;

    public DataRange(int min, int max)
    {
        Enabled = true;

        var increment = (decimal)1;
        m_increment = increment;
        m_decimal = 0;
        m_db_min = min;
        m_db_max = max;
        m_absolute = false;

        set(min);
    }
    
    private bool m_enabled;
    public virtual bool Enabled { get { return m_enabled; } set { m_enabled = value; } }

    public decimal Increment {
        get { return m_increment; }
    }

    public int DecimalPlaces {
        get { return m_decimal; }
    }

    public decimal Min {
        get { return convert_from(m_db_min); }
    }

    public decimal Max {
        get { return convert_from(m_db_max); }
    }

    public decimal Data {
        get { return convert_from(m_db_value); }
        set { set(convert_to(value)); }
    }

    public virtual int get()
    {
        return m_db_value;
    }

    public virtual void set(int value)
    {
        // Clamps into range: with min 0 and max 10, set(-3) stores 0 and set(15) stores 10.
        value = (value >= m_db_min) ? (value) : (m_db_min);
        value = (value <= m_db_max) ? (value) : (m_db_max);
        m_db_value = value;
    }


    protected virtual decimal convert_from(int value)
    {
        return (decimal)value;
    }

    protected virtual int convert_to(decimal value)
    {
        // Decimal.ToInt32 truncates toward zero, so setting Data to 2.7 stores 2 before clamping.
        return Decimal.ToInt32(value);
    }
}
