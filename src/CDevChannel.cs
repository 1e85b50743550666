/// <summary>
/// Groups four channel configurations, one per MODE, each built by Config's constructor with a flag
/// bitmask chosen from its mode. map starts at 0, and the cfg array is assigned from outside.
/// getItemsCount counts the cfg entries that are Available and whose Group shares a bit with
/// outMask, and returns 0 while cfg is null. ToString(i) labels entry i with the mode name and
/// index, for example FIXED2. For an available entry it appends fields by mode: frequency, group,
/// bandwidth and pin for DYNAMIC and FIXED; frequency, AGC and bandwidth for ALIGN; then position,
/// transponder and polarization for ALIGN and FIXED. SCR adds nothing.
/// </summary>
public class CDevChannel
{
    public enum MODE
    {
        ALIGN, FIXED, DYNAMIC, SCR
    }

    public Config Align;
    public Config Fixed;
    public Config Dynamic;
    public Config SatCR;

    public CDevChannel()
    {
        Align = new Config(CDevChannel.MODE.ALIGN);
        Fixed = new Config(CDevChannel.MODE.FIXED);
        Dynamic = new Config(CDevChannel.MODE.DYNAMIC);
        SatCR = new Config(CDevChannel.MODE.SCR);
    }

    public class Config
    {
        public static int FLAG_NONE = 0;
        public static int FLAG_STANDARD = 1 << 0;
        public static int FLAG_FREQ = 1 << 1;
        public static int FLAG_BW = 1 << 2;
        public static int FLAG_PIN = 1 << 3;
        public static int FLAG_TRANSPONDER = 1 << 4;
        public static int FLAG_POSITION = 1 << 5;
        public static int FLAG_POLARIZATION = 1 << 6;
        public static int FLAG_POWER = FLAG_NONE;
        public static int FLAG_AGC = 1 << 8;

        public static int ODU_UB_CSS = FLAG_FREQ | FLAG_BW | FLAG_AGC;
        public static int ODU_UB_ALIGN = FLAG_FREQ | FLAG_BW | FLAG_AGC;
        public static int ODU_FIXED_FREQ = FLAG_TRANSPONDER | FLAG_POSITION | FLAG_POLARIZATION;


        public MODE mode;
        public uint flag;
        public uint map;
        public DB_DEV_Config[] cfg;

        public Config(MODE mode)
        {
            this.mode = mode;
            map = 0;

            switch (mode)
            {
                case MODE.ALIGN:
                    flag = (uint)(ODU_UB_ALIGN | FLAG_TRANSPONDER | FLAG_POLARIZATION);
                    break;

                case MODE.FIXED:
                    flag = (uint)(ODU_FIXED_FREQ | ODU_UB_CSS);
                    break;

                case MODE.DYNAMIC:
                    flag = (uint)(ODU_UB_CSS | FLAG_STANDARD | FLAG_PIN);
                    break;

                case CDevChannel.MODE.SCR:
                    flag = (uint)(FLAG_BW | FLAG_FREQ);
                    break;

                default:
                    flag = 0;
                    break;
            };
        }

        public int getItemsCount(uint outMask)
        {
            int carray = 0;
            DB_DEV_Config[] tmp = cfg;

            if(tmp != null)
            {
                for(int i = 0; i < tmp.Length; ++i)
                {
                    if(tmp[i].Available && (tmp[i].Group & outMask) != 0)
                        ++carray;
                }
            }
                
            return carray;
        }

        public string ToString(int i)
        {
            string text = mode.ToString() + i;
                    
            if(cfg[i].Available)
            {
                decimal Frequency, Transponder, AGC;
                bool bFreq = (mode == MODE.DYNAMIC || mode == MODE.FIXED) ? true : false;
                bool bAGC = (mode == MODE.ALIGN) ? true : false;
                bool bSat = (mode == MODE.ALIGN || mode == MODE.FIXED) ? true : false;

                if(bFreq)
                {
                    Frequency = cfg[i].Frequency;
                    text += " = " +
                        Frequency.ToString() + ", " +
                        cfg[i].Group.ToString() + ", " +
                        cfg[i].Bandwidth.ToString() + ", " +
                        cfg[i].Pin.ToString();
                }

                if(bAGC)
                {
                    AGC = cfg[i].AGC;
                    Frequency = cfg[i].Frequency;
                    text += " = " +
                        Frequency.ToString() + ", " +
                        AGC.ToString() + ", " +
                        cfg[i].Bandwidth.ToString();
                }

                if(bSat)
                {
                    Transponder = cfg[i].Transponder;
                    text += " => " +
                        cfg[i].Position.ToString() + ", " +
                        Transponder.ToString() + ", " +
                        cfg[i].Polarization.ToString();
                }
            }

            return text;
        }
    }
}
