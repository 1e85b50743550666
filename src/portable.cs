/*
 * Collects the small helper types of a satellite-receiver configuration tool: a segmented progress
 * tracker, a flicker-reduced panel, local oscillator and band arithmetic, frequency range limits,
 * and per-channel configuration and status records. CProgress chains CAtom segments, and every
 * Step change on a segment is forwarded to one public Notify handler. CRange combines a CBand and
 * an LO into transponder and intermediate frequency limits. DB_DEV_Config uses its CRange to clamp
 * and round the values assigned to it. Several property setters only raise change events and store
 * nothing, so the handlers decide whether the backing field is updated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/**
 * Vereinfacht die Anzeige des Fortschritts mit Prozentwert und Balken
 */
public class CProgress
{
    /**
     * Erzeugt die Fortschrittsanzeige.
     */
    public CProgress() {
        m_cnt     = 0;
        // The delegate is bound once here and handed to every segment, but onAtomUpdated reads
        // Notify only when it is called, so a handler attached after add() still receives updates.
        m_notify = onAtomUpdated;
    }
    /**
     * Fügt neuen Arbeitsschritt hinzu.
     * @param text   - Beschreibung
     * @param count  - Anzahl Einzelschritte
     */
    public void add(String text, int count)
    {
        // Start is the running total of all earlier step counts, e.g. add("a", 10) then add("b",
        // 30) gives Starts 0 and 10 and a Count of 40.
        AtomList atom = new AtomList(text, (int)m_cnt, count, m_notify);
        // m_head is null both before the first add and after jump() has passed every segment; in
        // either case the new segment becomes the current one and the stale m_tail is simply
        // replaced.
        if( m_head == null )
            m_head = atom;
        else
            m_tail.Next = atom;
        m_tail  = atom;
        // The total keeps the steps of segments already jumped past, so Percent's denominator
        // always covers the whole job.
        m_cnt   += (uint)count;
    }

    private System.Action<CAtom> m_notify;
    /// <summary>
    /// Called with the CAtom whose step changed; it may stay null, in which case updates are
    /// dropped.
    /// </summary>
    public System.Action<CAtom> Notify;

    /// <summary>
    /// Current segment; jump() moves it along the chain, and segments before it are no longer
    /// reachable from here.
    /// </summary>
    private AtomList m_head;
    private AtomList m_tail;
    private uint m_cnt;

    private class AtomList {
        public AtomList(String text, int start, int count, System.Action<CAtom> notify) {
            // A null description is stored as empty, so the Text property still yields a string
            // for this segment.
            Text  = (text == null) ? "" : text;
            Start = (uint)start;
            Atom  = new CAtom((uint)count);
            Atom.Notify = notify;
            Next  = null;
        }

        public string Text;
        public uint   Start;
        public CAtom  Atom;
        public AtomList Next;
    }

    /**
     * Anzeige des kumulierten Fortschrittsbalken abfragen (in Prozent).
     */
    public int Percent {
        get {
            uint cnt = m_cnt;
            if( cnt != 0 ) {
                AtomList atom = m_head;
                if( atom != null ) {
                    // Uses only the head segment, whose Start is the running sum of the step
                    // counts of all earlier segments. Example: segments of 10 and 30 steps with
                    // the second at step 15 give (15 + 10) * 100 / 40 = 62.
                    return (int)(((atom.Atom.Step + m_head.Start) * 100 / m_cnt));
                }
                // Every segment has been jumped past: the whole progress is done.
                return 100;
            }
            // m_cnt is zero here, so a tracker with no steps reports 0 instead of dividing by
            // zero.
            return (int)cnt;
        }
    }
    /**
     * Anzeige des aktuell bearbeiteten Arbeitsschrittes abfragen.
     */
    public String Text {
        // With segment text "Flash" and atom text "block 3" this gives "Flash: block 3", without
        // atom text just "Flash", and with no segment left an empty string.
        get {
            AtomList l_head = m_head;
            if (l_head != null && l_head.Text != null)
            {
                CAtom atom = m_head.Atom;
                return (atom != null && atom.Text != null) ? m_head.Text + ": " + atom.Text : m_head.Text;
            }
            else
                return "";
        }
    }
    /**
     * Fortschrittsanzeige zum nächsten Arbeitsschritt weiterschalten.
     * Alle Einzelschritte werden als bearbeitet markiert.
     */
    public bool jump()
    {
        AtomList atom = m_head;
        if( atom == null )
            return false;
        // Assigning through Step clamps the value and fires the atom's own Notify while this
        // segment is still the head, so a handler reading Percent at that moment sees (Count +
        // Start) * 100 / total; onAtomUpdated then reports the same atom to Notify once more.
        m_head.Atom.Step = atom.Atom.Count;
        onAtomUpdated(m_head.Atom);
        // From here on Percent, Text and Atom refer to the next segment; false is returned only
        // when no segment was left to complete.
        m_head = m_head.Next;
        return true;
    }
    /**
     * Gesamtanzahl der Einzelschritte.
     */
    public uint Count {
        get {
            return m_cnt;
        }
    }
    /**
     * Abfrage, welcher Arbeitsschritt momentan bearbeitet wird.
     */
    public CAtom Atom {
        // Null once every segment has been jumped past; setStep and setPercent accept that null
        // and do nothing.
        get {
            AtomList atom = m_head;
            return atom != null ? atom.Atom : null;
        }
    }
    //------------------

    private void onAtomUpdated(CAtom atom) {
        if( Notify != null) {
            Notify(atom);
        }
    }

    /// <summary>
    /// One segment of the progress: a step counter from 0 to Count plus an optional min/max window
    /// used only by the Percent setter.
    /// </summary>
    public class CAtom {
        public System.Action<CAtom> Notify;

        /// <summary>
        /// The window starts as the full range 0..count, so Percent initially maps 0..100 onto all
        /// steps.
        /// </summary>
        public CAtom(uint count) {
            m_step  = 0U;
            m_count = count;
            m_min   = 0U;
            m_max   = count;
        }

        /**
         * Anzeige des aktuellen Fortschrittsbalkens abfragen (in Schritten).
         */
        public uint Step {
            get {
                return m_step;
            }
            set {
                uint max = m_count;
                // Values above Count are clamped, e.g. Count 10 and an assigned 15 store 10;
                // Notify fires on every assignment, even if the step did not change.
                m_step = value <= max ? value : max;
                if( Notify != null )
                    Notify(this);
            }
        }
        /**
         * Anzeige des aktuellen Arbeitsfortschritts abfragen (in Prozent).
         */
        public uint Percent {
            set {
                uint min  = m_min;
                // Maps a percentage into the window, e.g. min 50, max 150, value 40 gives 100 * 40
                // / 100 + 50 = 90; results above Count are clamped by Step.
                Step = (m_max - min) * value / 100 + min;
            }
        }
        /**
         * Anzahl der Einzelschritte abfragen.
         */
        public uint Count {
            get {
                return m_count;
            }
        }
        /**
         * Grenzen genauder einstellen.
         * Da die Arbeitsschritte oft ungleich aufgeteilt sind,
         * kann hier die Wachstumsrate beeinflusst werden.
         * Aufsetzpunkt ist der aktuelle Step-Zähler, als maximale
         * Anzahl ist das count-Feld angesetzt.
         */
        public void setBoundaries(uint min, uint max) {
            // The window can never start below the current step or end above Count, e.g. step 30,
            // count 100 and setBoundaries(10, 150) give min 30 and max 100, after which Percent =
            // 50 sets Step 65.
            uint cnt = m_step;
            min = min >= cnt ? min : cnt;
            cnt = m_count;
            max = max <= cnt ? max : cnt;
            m_min = min;
            m_max = max;
        }
        /**
         * Fortschrittsanzeiger auf eine gewünschte Position bringen.
         */
        public static void setStep(CAtom atom, String text, int step) {
            // A null atom is ignored; the text is set before the step so Notify handlers already
            // see it, and a negative step turns into a large uint that Step clamps to Count.
            if (atom != null) {
                atom.Text = text;
                atom.Step = (uint)step;
            }
        }

        /**
         * Fortschrittsanzeiger auf eine gewünschte Position bringen.
         */
        public static void setPercent(CAtom atom, String text, int percent)
        {
            // Same as setStep, but the position is given as a percentage of the boundaries window.
            if (atom != null) {
                atom.Text = text;
                atom.Percent = (uint)percent;
            }
        }

        private uint m_step;
        private uint m_count;

        private uint m_min;
        private uint m_max;
        /// <summary>
        /// Detail shown after the segment description in CProgress.Text; null means no detail.
        /// </summary>
        public string Text;
    }
}

/// <summary>
/// Panel whose painting is done by the control itself into an off-screen buffer and only during
/// WM_PAINT, which avoids the flicker of a separate background erase.
/// </summary>
public class CDoubleBufferedPanel : System.Windows.Forms.Panel
{
    public CDoubleBufferedPanel()
    {
        // If SetStyle or UpdateStyles throws, the finally block disposes the half-built panel
        // before the exception leaves the constructor.
        Boolean success = false;
        try
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);

            // Applies the changed style bits to the control so they take effect at once.
            this.UpdateStyles();

            success = true;
        }
        finally
        {
            if (!success)
                this.Dispose(true);
        }
    }
}
/*============*/
// Local Oscillator Frequency
/*============*/
public class LO {

    /// <summary>
    /// Oscillator frequency in MHz used for the LOW band; m_high is the one used for the HIGH band,
    /// and single-oscillator settings store the same value in both.
    /// </summary>
    private int m_low;
    private int m_high;

    /// <summary>
    /// Each factory returns a new instance, so a later set() on one never affects another.
    /// </summary>
    static public LO LO_9750_10600() { return new LO(9750, 10600); }
    static public LO LO_10400() { return new LO(10400, 10400); }
    static public LO LO_10750() { return new LO(10750, 10750); }

    /// <summary>
    /// Copies both frequencies; a null argument throws NullReferenceException.
    /// </summary>
    public LO(LO @ref) {
        m_low   = @ref.m_low;
        m_high  = @ref.m_high;
    }
    public LO(int low, int high) {
        m_low   = low;
        m_high  = high;
    }

    /// <summary>
    /// Compares by value; two nulls are equal through ReferenceEquals, and exactly one null is
    /// unequal.
    /// </summary>
    public static bool operator ==(LO lo1, LO lo2)
    {
        if (object.ReferenceEquals(lo1, lo2))
        {
            return true;
        }
        // Casting to object makes these null tests use reference comparison instead of calling
        // this operator again.
        if (((object)lo1 == null) || ((object)lo2 == null))
        {
            return false;
        }

        return (lo1.m_low == lo2.m_low) &&
                (lo1.m_high == lo2.m_high);
    }

    public static bool operator !=(LO lo1, LO lo2)
    {
        return !(lo1 == lo2);
    }

    /// <summary>
    /// The attribute names the indexer property "Frequency" for other .NET languages; BAND.LOW
    /// picks the low oscillator and any other value the high one.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Frequency")]
    public int this[BAND band]
    {
        get {
            return (band == BAND.LOW ? m_low : m_high);
        }
    }

    public int getLow() {
        return m_low;
    }
    public int getHigh() {
        return m_high;
    }
    /// <summary>
    /// Changes this instance in place; a CRange built with it keeps the limits it computed in its
    /// constructor.
    /// </summary>
    public void set(int low, int high) {
        m_low   = low;
        m_high  = high;
    }

    /// <summary>
    /// Gives e.g. "9750/10600 MHz" for two oscillators and "10400 MHz" when both are equal.
    /// </summary>
    public override string ToString() {
        String str;
        int low  = m_low;
        int high = m_high;
        str = low.ToString();
        if( low != high )
            str += "/" + high;
        return str + " MHz";
    }
};
/*===========*/
// Kanalbänder
/*===========*/
public class CBand
{
    /// <summary>
    /// Protected, so instances come from Ku() or from subclasses; low and high are the band edges
    /// and split is the first frequency of the HIGH band.
    /// </summary>
    protected CBand(int low, int split, int high) {
        m_low   = low;
        m_split = split;
        m_high  = high;
    }
    static public CBand Ku() { return new CBand(10700, 11700, 12900); }

    public int get_Frequency(BAND band)
    {
        return (band == BAND.LOW ? m_low : m_high);
    }

    public int Split {
        get {
            return m_split;
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Band")]
    public BAND this[int freq] {
        get {
            // The split frequency itself counts as HIGH: for Ku, 11700 gives HIGH and 11699 gives
            // LOW.
            BAND band = freq >= m_split ? BAND.HIGH : BAND.LOW;
            return band;
        }
    }

    /// <summary>
    /// Subtracts the oscillator of the frequency's band, e.g. Ku with LO 9750/10600: 12000 gives
    /// 12000 - 10600 = 1400, and 11000 gives 11000 - 9750 = 1250.
    /// </summary>
    public int getIF(LO lo, int frequency) {
        BAND band = frequency >= m_split ? BAND.HIGH : BAND.LOW;
        return frequency - lo[band];
    }
    protected int m_low;
    protected int m_split;
    protected int m_high;
};

public class RefreshGrid
{
    //------------------

    public RefreshGrid(int column, int row) {
        // Both flags set means one cell at column c, row r is to be refreshed.
        this.column = true;
        this.row    = true;
        this.c      = column;
        this.r      = row;
    }
    /// <summary>
    /// Column-only form: row is false and r is left at 0.
    /// </summary>
    public RefreshGrid(int column) {
        this.column = true;
        this.row    = false;
        this.c      = column;
        this.r      = 0;
    }
    public delegate void EventHandler(RefreshGrid r);

    public bool column;
    public int c;
    public bool row;
    public int r;
};

/// <summary>
/// Plain record of what was found about a connected programmer; nothing here fills or checks it.
/// </summary>
public class ProgrammerInfo
{
    public bool     detected;
    public uint     count;
    public uint     usbInstance;
    public ushort   firmware;
}

/// <summary>
/// Plain status record whose properties only store and return their values.
/// </summary>
public class DLNB_Status
{
    private int m_VersionID;

    public int VersionID
    {
        get { return m_VersionID; }
        set { m_VersionID = value; }
    }
    private int m_HWID;

    public int HWID
    {
        get { return m_HWID; }
        set { m_HWID = value; }
    }

    private bool m_UpdatedOnce;

    public bool UpdatedOnce
    {
        get { return m_UpdatedOnce; }
        set { m_UpdatedOnce = value; }
    }
}
/// <summary>
/// Display row for one user band: its name, three state images, a frequency and a switch count, all
/// stored as given.
/// </summary>
public class DB_UB_Status
{
    private String m_UB;

    public String UB
    {
        get { return m_UB; }
        set { m_UB = value; }
    }
    private System.Drawing.Image m_Available;

    public System.Drawing.Image Available
    {
        get { return m_Available; }
        set { m_Available = value; }
    }
    private System.Drawing.Image m_Used;

    public System.Drawing.Image Used
    {
        get { return m_Used; }
        set { m_Used = value; }
    }
    private System.Drawing.Image m_Protected;

    public System.Drawing.Image Protected
    {
        get { return m_Protected; }
        set { m_Protected = value; }
    }
    private int m_Frequency;

    public int Frequency
    {
        get { return m_Frequency; }
        set { m_Frequency = value; }
    }
    private int m_Switches;

    public int Switches
    {
        get { return m_Switches; }
        set { m_Switches = value; }
    }
}
public class DB_UB_Config
{
    public delegate void FrequencyChangedEventHandler(DB_UB_Config sender, decimal frequency);

    private bool m_Selected;

    public bool Selected
    {
        get { return m_Selected; }
        set { m_Selected = value; }
    }
    private String m_UB;

    public String UB
    {
        get { return m_UB; }
        set { m_UB = value; }
    }
    private System.Drawing.Image m_Available;

    public System.Drawing.Image Available
    {
        get { return m_Available; }
        set { m_Available = value; }
    }
    private System.Drawing.Image m_Used;

    public System.Drawing.Image Used
    {
        get { return m_Used; }
        set { m_Used = value; }
    }
    private System.Drawing.Image m_Protected;

    public System.Drawing.Image Protected
    {
        get { return m_Protected; }
        set { m_Protected = value; }
    }
    public event DB_UB_Config.FrequencyChangedEventHandler FrequencyChanged;

    /// <summary>
    /// The event is copied to a local before the null test, so a handler removed between the test
    /// and the call cannot cause a null invocation.
    /// </summary>
    protected void raise_FrequencyChanged(DB_UB_Config value0, decimal value1)
    {
        DB_UB_Config.FrequencyChangedEventHandler l_FrequencyChangedEvent = FrequencyChanged;
        if (l_FrequencyChangedEvent != null)
            l_FrequencyChangedEvent(value0, value1);
    }

    public decimal Frequency
    {
        get { return this.frequency; }

        // The setter stores nothing: it only raises FrequencyChanged with the new value, so the
        // getter changes only when a handler or other code writes the frequency field.
        set
        {
            DB_UB_Config.FrequencyChangedEventHandler l_FrequencyChangedEvent = FrequencyChanged;
            if (l_FrequencyChangedEvent != null)
                l_FrequencyChangedEvent(this, value);
        }
    }

    public delegate void TransponderChangedEventHandler(DB_UB_Config sender, decimal transponder);

    public event DB_UB_Config.TransponderChangedEventHandler TransponderChanged;

    protected void raise_TransponderChanged(DB_UB_Config value0, decimal value1)
    {
        DB_UB_Config.TransponderChangedEventHandler l_TransponderChangedEvent = TransponderChanged;
        if (l_TransponderChangedEvent != null)
            l_TransponderChangedEvent(value0, value1);
    }

    public decimal Transponder
    {
        get { return this.transponder; }

        // Like Frequency, this only raises TransponderChanged; the transponder field keeps its old
        // value unless a handler writes it.
        set
        {
            DB_UB_Config.TransponderChangedEventHandler l_TransponderChangedEvent = TransponderChanged;
            if (l_TransponderChangedEvent != null)
                l_TransponderChangedEvent(this, value);
        }
    }

    public delegate void PositionChangedEventHandler(DB_UB_Config sender, POSITION position);

    public event DB_UB_Config.PositionChangedEventHandler PositionChanged;

    protected void raise_PositionChanged(DB_UB_Config value0, POSITION value1)
    {
        DB_UB_Config.PositionChangedEventHandler l_PositionChangedEvent = PositionChanged;
        if (l_PositionChangedEvent != null)
            l_PositionChangedEvent(value0, value1);
    }

    public POSITION Position
    {
        get { return this.position; }

        // Only raises PositionChanged; the stored position field is not written here.
        set
        {
            DB_UB_Config.PositionChangedEventHandler l_PositionChangedEvent = PositionChanged;
            if (l_PositionChangedEvent != null)
                l_PositionChangedEvent(this, value);
        }
    }

    public delegate void PolarizationChangedEventHandler(DB_UB_Config sender, POLARIZATION position);

    public event DB_UB_Config.PolarizationChangedEventHandler PolarizationChanged;

    protected void raise_PolarizationChanged(DB_UB_Config value0, POLARIZATION value1)
    {
        DB_UB_Config.PolarizationChangedEventHandler l_PolarizationChangedEvent = PolarizationChanged;
        if (l_PolarizationChangedEvent != null)
            l_PolarizationChangedEvent(value0, value1);
    }

    public POLARIZATION Polarization
    {
        get { return this.polarization; }

        // Only raises PolarizationChanged; the stored polarization field is not written here.
        set
        {
            DB_UB_Config.PolarizationChangedEventHandler l_PolarizationChangedEvent = PolarizationChanged;
            if (l_PolarizationChangedEvent != null)
                l_PolarizationChangedEvent(this, value);
        }
    }

    public delegate void PinChangedEventHandler(DB_UB_Config sender, int pin);

    public event DB_UB_Config.PinChangedEventHandler PinChanged;

    protected void raise_PinChanged(DB_UB_Config value0, int value1)
    {
        DB_UB_Config.PinChangedEventHandler l_PinChangedEvent = PinChanged;
        if (l_PinChangedEvent != null)
            l_PinChangedEvent(value0, value1);
    }

    public int Pin
    {
        get { return this.pin; }

        // Only raises PinChanged; the stored pin field is not written here.
        set
        {
            DB_UB_Config.PinChangedEventHandler l_PinChangedEvent = PinChanged;
            if (l_PinChangedEvent != null)
                l_PinChangedEvent(this, value);
        }
    }

    /// <summary>
    /// Public backing fields read by the getters above; writing them directly raises no event.
    /// </summary>
    public STANDARD standard;
    public int ub;
    public decimal frequency;
    public decimal transponder;
    public POLARIZATION polarization;
    public POSITION position;
    public int pin;
}
/**
 * Kapselt Eigenschaften eines Frequenzbereiches ein.
 */
public class CRange
{
    /// <summary>
    /// Set by the caller after construction; getBandwidth clamps to BandwidthMin/Max, and
    /// DB_DEV_Config.Frequency clamps to OutFreqMin/Max.
    /// </summary>
    public int BandwidthMin;
    public int BandwidthMax;
    public int OutFreqMin;
    public int OutFreqMax;
    public CAgcCorrection AgcCorrection;

    private CBand   m_band;
    private LO      m_lo;

    private int     m_fLow;
    private int     m_fHigh;
    private int     m_tLow;
    private int     m_tHigh;

    //------------------

    public CRange(CBand band, LO lo) {
        // band and lo must not be null, since both are dereferenced below; the limits are computed
        // once here and are not recomputed if lo is changed later.
        m_band  = band;
        m_lo    = lo;
        m_tLow  = band.get_Frequency(BAND.LOW);
        // If the band starts below the low oscillator, the transponder range starts at the split
        // instead, e.g. Ku with a single 10750 LO gives 11700 rather than 10700.
        if( m_tLow < lo[BAND.LOW] )
            m_tLow = band.Split;
        m_tHigh = band.get_Frequency(BAND.HIGH);
        int f;
        f       = m_tLow;
        // Intermediate frequency limits use the oscillator of each edge's band, e.g. Ku with LO
        // 9750/10600 gives 10700 - 9750 = 950 and 12900 - 10600 = 2300; with a single 10750 LO
        // they are 950 and 2150.
        m_fLow  = f - lo[band[f]];
        f       = m_tHigh;
        m_fHigh = f - lo[band[f]];
    }
    /**
     * Aufruf der verwendeten LO-Frequenzen.
     */
    public LO Lo {
        get {
            return m_lo;
        }
    }

    /**
     * Bestimmung des Frequenzbandes zu einer Frequenz.
     */
    [System.Runtime.CompilerServices.IndexerName("Band")]
    public BAND this[int freq] {
        get {
            // Delegates to the band, so the split frequency belongs to HIGH.
            return m_band[freq];
        }
    }
    /**
     * Transponderbereich des LOW-Bandes.
     */
    public int TransponderMin {
        get {
            return m_tLow;
        }
    }
    /**
     * Transponderbereich des HIGH-Bandes.
     */
    public int TransponderMax {
        get {
            return m_tHigh;
        }
    }
    /**
     * Minimale Zwischenfrequenz.
     */
    public int FrequencyMin {
        get {
            return m_fLow;
        }
    }
    /**
     * Maximale Zwischenfrequenz.
     */
    public int FrequencyMax {
        get {
            return m_fHigh;
        }
    }
    /**
     * Frequenz im gültigen Wertebereich bringen.
     */
    public decimal getFrequency(decimal frequency) {
        // Clamps into FrequencyMin..FrequencyMax, e.g. with 950..2150 an input of 800 becomes 950
        // and 2200 becomes 2150.
        if( frequency < m_fLow )
            frequency = m_fLow;
        if( frequency > m_fHigh )
            frequency = m_fHigh;
        return frequency;
    }
    /**
     * Frequenz auf dem zugeordneten Transponder-Bereich ziehen.
     */
    public decimal getTransponder(decimal frequency) {
        if( frequency < m_tLow )
        {
            frequency = m_tLow;
        }
        if( frequency > m_tHigh )
        {
            frequency = m_tHigh;
        }
        return frequency;
    }
    /**
     * Bandbreite auf zulässigen Bereich bringen.
     */
    public int getBandwidth(int bandwidth) {
        // The minimum is applied first and the maximum second, so if BandwidthMin exceeds
        // BandwidthMax every input yields BandwidthMax.
        bandwidth = bandwidth >= BandwidthMin ? bandwidth : BandwidthMin;
        bandwidth = bandwidth <= BandwidthMax ? bandwidth : BandwidthMax;
        return bandwidth;
    }
}
/// <summary>
/// Configuration of one output channel; its setters clamp values through Range and report changes
/// through the events below.
/// </summary>
public class DB_DEV_Config
{
    public delegate void ConfigChangedEventHandler(DB_DEV_Config sender);

    public delegate void MapChangedEventHandler(DB_DEV_Config sender, int index);

    public event DB_DEV_Config.MapChangedEventHandler MapChanged;

    protected void raise_MapChanged(DB_DEV_Config value0, int value1)
    {
        DB_DEV_Config.MapChangedEventHandler l_MapChangedEvent = MapChanged;
        if (l_MapChangedEvent != null)
            l_MapChangedEvent(value0, value1);
    }

    public delegate void StandardChangedEventHandler(DB_DEV_Config sender, STANDARD standard);

    public event DB_DEV_Config.StandardChangedEventHandler StandardChanged;

    protected void raise_StandardChanged(DB_DEV_Config value0, STANDARD value1)
    {
        DB_DEV_Config.StandardChangedEventHandler l_StandardEvent = StandardChanged;
        if (l_StandardEvent != null)
            l_StandardEvent(value0, value1);
    }

    public event DB_DEV_Config.ConfigChangedEventHandler ConfigChanged;

    protected void raise_ConfigChanged(DB_DEV_Config value0)
    {
        DB_DEV_Config.ConfigChangedEventHandler l_ConfigChangedEvent = ConfigChanged;
        if (l_ConfigChangedEvent != null)
            l_ConfigChangedEvent(value0);
    }

    private String m_Channelizer;
    private String m_EN50494;
    private String m_EN50607;
    private System.Drawing.Image m_Checked;
    private POSITION m_Position;
    private POLARIZATION m_Polarization;
    private int m_Pin;

    /// <summary>
    /// Public fields with no logic attached; Range must be assigned before the Frequency,
    /// Bandwidth, Transponder or AGC setters are used, or they throw NullReferenceException.
    /// </summary>
    public bool Available;
    public int Group;

    public String Channelizer
    {
        get { return m_Channelizer; }
        set { m_Channelizer = value; }
    }

    public String EN50494
    {
        get { return m_EN50494; }
        set { m_EN50494 = value; }
    }

    public String EN50607
    {
        get { return m_EN50607; }
        set { m_EN50607 = value; }
    }

    public System.Drawing.Image Checked
    {
        get { return m_Checked; }
        set { m_Checked = value; }
    }

    public POSITION Position
    {
        get { return m_Position; }
        set { m_Position = value; }
    }

    public POLARIZATION Polarization
    {
        get { return m_Polarization; }
        set { m_Polarization = value; }
    }

    public int Pin
    {
        get { return m_Pin; }
        set { m_Pin = value; }
    }
    public CRange Range;
    public bool Handled;
    public int _Channel;

    /// <summary>
    /// Index of the Channel in the undelying graphic/data structure.
    /// </summary>
    public int _Index;

    /// <summary>
    /// The New Enumeration of all compatible/available standards.
    /// </summary>
    public STANDARD _Standard;

    public STANDARD Standard
    {
        get { return _Standard; }

        // Stores nothing: it raises StandardChanged and then ConfigChanged, so _Standard changes
        // only if a handler or other code writes it.
        set
        {
            DB_DEV_Config.StandardChangedEventHandler l_StandardEvent = StandardChanged;
            if (l_StandardEvent != null)
                l_StandardEvent(this, value);

            DB_DEV_Config.ConfigChangedEventHandler l_ConfigChangedEvent = ConfigChanged;
            if (l_ConfigChangedEvent != null)
                l_ConfigChangedEvent(this);
        }
    }

    public int Index
    {
        get { return _Index; }

        // Stores nothing: it raises MapChanged and then ConfigChanged, so _Index changes only if a
        // handler or other code writes it.
        set
        {
            DB_DEV_Config.MapChangedEventHandler l_MapChangedEvent = MapChanged;
            if (l_MapChangedEvent != null)
                l_MapChangedEvent(this, value);

            DB_DEV_Config.ConfigChangedEventHandler l_ConfigChangedEvent = ConfigChanged;
            if (l_ConfigChangedEvent != null)
                l_ConfigChangedEvent(this);
        }
    }

    public DB_DEV_Config(int index)
    {
        // The channel keeps the given index, while the Channelizer label counts from one, e.g.
        // index 0 gives "1".
        _Channel = index;
        m_Channelizer = (index + 1).ToString();
    }

    public decimal Frequency
    {
        get
        {
            return m_frequency;
        }
        set
        {
            int _8th = 8;
            // Clamps to the output limits of Range before rounding.
            if (value < Range.OutFreqMin)
                value = Range.OutFreqMin;

            if (value > Range.OutFreqMax)
                value = Range.OutFreqMax;

            const decimal _1by8th = decimal.One / 8;

            decimal dummy = 0;
            // Rounds to the 1/8 MHz grid: the casted product is truncated toward zero, and a
            // remainder above 0.062 moves up one eighth, e.g. 1234.07 gives 9872 / 8 = 1234.0 with
            // remainder 0.07, so 1234.125 is stored, while 1234.05 stays 1234.0.
            int truncint = (int)(value * _8th);
            decimal truncecMHz = truncint;
            m_frequency = truncecMHz;

            m_frequency = m_frequency / _8th;
            dummy = value - m_frequency;

            if (dummy > 0.062M)
            {
                m_frequency = m_frequency + _1by8th;
            }
            // ConfigChanged fires after every assignment, even if the rounded value did not
            // change.
            DB_DEV_Config.ConfigChangedEventHandler l_ConfigChangedEvent = ConfigChanged;
            if (l_ConfigChangedEvent != null)
                l_ConfigChangedEvent(this);
        }
    }

    public int Bandwidth
    {
        get
        {
            return m_bandwidth;
        }
        set
        {
            // Stored after clamping to Range.BandwidthMin..BandwidthMax, then ConfigChanged is
            // raised.
            m_bandwidth = Range.getBandwidth(value);

            DB_DEV_Config.ConfigChangedEventHandler l_ConfigChangedEvent = ConfigChanged;
            if (l_ConfigChangedEvent != null)
                l_ConfigChangedEvent(this);
        }
    }

    public decimal Transponder
    {
        get
        {
            return m_transponder;
        }
        set
        {
            int _8th = 8;
            // Clamps to the transponder range and then applies the same 1/8 MHz rounding as
            // Frequency, e.g. 11012.3 gives 11012.25; unlike Frequency, no event is raised.
            decimal _trans = Range.getTransponder(value);

            m_transponder = (decimal)(int)(_trans * _8th);
            m_transponder = m_transponder / _8th;
            decimal dummy = (_trans - m_transponder);

            if (dummy > 0.062M)
            {
                const decimal _1by8th = decimal.One / 8;
                m_transponder = m_transponder + _1by8th;
            }

        }
    }
    public decimal AGC
    {
        get
        {
            int ret = 0;
            // While the value is not valid, the getter returns 0 no matter what _AGC holds.
            if (m_AgcValid)
            {
                ret = this._AGC;
                // With a correction table, the raw value is converted for the user at the current
                // frequency, truncated to whole MHz.
                if (Range.AgcCorrection != null)
                    return Range.AgcCorrection.getUsrValue(ret, decimal.ToInt32(m_frequency));
            }

            decimal dret = new decimal(ret);
            return dret;
        }

        set
        {
            int i = 0;
            if (Range.AgcCorrection != null)
            {
                // With a correction table the entered value is converted at the current frequency;
                // otherwise it is truncated to an int, and decimal.ToInt32 throws
                // OverflowException outside the int range.
                this._AGC = Range.AgcCorrection.getCfgValue(value, decimal.ToInt32(m_frequency));
            }
            else
                this._AGC = decimal.ToInt32(value);

            // The value becomes valid once a nonzero value is set and stays valid after that;
            // setting 0 first leaves it invalid, and the bit-20 flag always follows the valid flag
            // here.
            byte tmpValid = (value != i || m_AgcValid) ? (byte)1 : (byte)0;
            m_AgcValid = tmpValid != 0;

            this.m_AgcBit20 = tmpValid != 0;
        }
    }

    public int Power
    {
        get { return m_power; }
        set { m_power = value; }
    }

    private decimal m_frequency;
    private int m_bandwidth;
    private decimal m_transponder;
    private int m_power;
    int _AGC;
    bool m_AgcValid;
    bool m_AgcBit20;
    public String Warnings;
    public String Errors;

    /// <summary>
    /// Returns the stored value without the validity check or correction that AGC applies.
    /// </summary>
    public int rawAGC() { return this._AGC; }

    public void setRawAgc(int a, bool bit20, bool thres)
    {
        this.m_AgcBit20 = bit20;

        if (thres)
        {
            // In threshold mode the reading is shifted and scaled, e.g. a = 1100 gives (1100 -
            // 1024) * 512 = 38912, and is marked valid.
            this._AGC = (a - 1024) * 512;
            this.m_AgcValid = true;
            return;
        }

        // Otherwise the value is kept as given but marked invalid, so AGC reads as 0; bit20 is
        // stored in both cases.
        this._AGC = a;
        this.m_AgcValid = false;
    }

    public bool AgcValid() { return this.m_AgcValid; }

    public bool AgcBit20() { return this.m_AgcBit20; }
}
/*
 * DBDev_Ref_Transponder
 */
[Serializable]
public class DB_Ref_Transponder
{
    /// <summary>
    /// Country and provider start as "Unknown" and are set later through their properties.
    /// </summary>
    public DB_Ref_Transponder(double frequency, int symbolRate, int rollOff, POLARIZATION polarization)
    {
        String unknown = "Unknown";
        this.m_Country = unknown; this.m_Provider = unknown;
        this.m_Frequency = frequency; this.m_SymbolRate = symbolRate; this.m_RollOff = rollOff;
        this.m_Polarization = polarization;
    }

    /// <summary>
    /// Parameterless constructor, as used by serializers; every number is 0 and polarization is
    /// VERTICAL.
    /// </summary>
    public DB_Ref_Transponder()
    {
        String unknown = "Unknown";
        this.m_Country = unknown; this.m_Provider = unknown;
        this.m_Frequency = 0; this.m_SymbolRate = 0; this.m_RollOff = 0;
        this.m_Polarization = POLARIZATION.VERTICAL;
    }

    private String m_Country;

    public String Country
    {
        get { return m_Country; }
        set { m_Country = value; }
    }

    private String m_Provider;

    public String Provider
    {
        get { return m_Provider; }
        set { m_Provider = value; }
    }

    private double m_Frequency;

    public double Frequency
    {
        get { return m_Frequency; }
        set { m_Frequency = value; }
    }

    private int m_SymbolRate;

    public int SymbolRate
    {
        get { return m_SymbolRate; }
        set { m_SymbolRate = value; }
    }

    private int m_RollOff;

    public int RollOff
    {
        get { return m_RollOff; }
        set { m_RollOff = value; }
    }

    private POLARIZATION m_Polarization;

    public POLARIZATION Polarization
    {
        get { return m_Polarization; }
        set { m_Polarization = value; }
    }

    /// <summary>
    /// Calculates the top of the Transponder Frequency Range.
    /// </summary>
    public int Top { get { return ((100 - m_RollOff) * m_SymbolRate / 100000); } }

    /// <summary>
    /// Calculcates the bottom of the Transponder Frequency Range.
    /// </summary>
    public int Bottom { get { return ((m_RollOff + 100) * m_SymbolRate / 100000); } }

    public override String ToString()
    {
        String str;
        int rolloff = m_RollOff;
        String tmpStr = "";
        if (rolloff != 0)
        {
            // The roll-off is kept in hundredths, e.g. 35 prints as "0.35" using the current
            // culture's decimal separator; a roll-off of 0 is left out of the text entirely.
            float f_rolloff = (float)((float)rolloff / 100.0);
            tmpStr = ", Roll Off: " + f_rolloff.ToString("F2");
        }
        // Any polarization other than VERTICAL is printed as HORIZONTAL.
        if (m_Polarization == POLARIZATION.VERTICAL)
            str = "VERTICAL";
        else
            str = "HORIZONTAL";
        int rate = m_SymbolRate;
        double frequency = m_Frequency;
        // Produces e.g. "Frequency: 11012.25MHz, Symbol Rate: 27500kS/s, Roll Off: 0.35,
        // Polarization: VERTICAL".
        return "Frequency: " + frequency + "MHz, Symbol Rate: " + rate + "kS/s" + tmpStr + ", Polarization: " + str;
    }
}
