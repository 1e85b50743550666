/*
 * Describes one unit of work and links units into a singly linked chain through m_next. A request
 * carries its TYPE, a continue-on-error flag, a result code and optional payload fields such as a
 * filter chain, burn-in or callbacks. Each constructor sets only the fields its case needs. The
 * LIST constructor and pushBack append at the tail, back and getLastFilter walk to it, and
 * addFlagForFilters recurses along the chain. Filters form a separate chain through CFilter.Next,
 * headed by Filter.
 */
using System;
using System.Runtime.InteropServices;

public class CRequest
{
	public enum TYPE
    {
		EXIT,
		LIST,
		PROGRAMMER_DETECTION,
		PROGRAMMER_STATUS,
		PROGRAMMER_TIMINGS,
		PROGRAMMER_ENTER_PROG,
		PROGRAMMER_LEAVE_PROG,
		PROGRAMMER_SEND_FRAME,
		PROGRAMMER_LOAD,
		PROGRAMMER_FW_UPDATE,
		DEVICE_RESET,
		DEVICE_SEND_FRAME,
		DEVICE_PROBE,
		DEVICE_FAST_PROBE,
		DEVICE_LOAD,
		DEVICE_DUMP,
		SELFTEST_BURNIN,
		SELFTEST_LTL,
		SELFTEST_SPECTRUM,
		SCRIPT,
		SNIFFER_TASK
	}

	/// <summary>
	/// Callback slots and payload fields; which ones are set depends on the type and constructor
	/// used.
	/// </summary>
	public Action<CRequest> Done;

    public Action<CLongTermLog> LongTermLog;

    public CVersion.Probe Probe;

    public CDevice[] Devices;

    public CPic.Status Status;

    public uint[] Timings;

    public CFilter Filter;

    public CBurnIn BurnIn;

    public CSpectrum Spectrum;

    public string Filename;

    public uint ProgFirmware;

    public int ResultCode;

    private TYPE m_type;

    protected CRequest m_next;

    protected bool m_continueOnError;

    public CRequest(CRequest[] requests)
    {
        ResultCode = 0;
        m_type = TYPE.LIST;
        m_continueOnError = false;
        // Throws on an empty array. Each element may already head a chain, so the loop walks to
        // the end of element i's chain before linking element i+1. For example, [A, B] with A→A2
        // becomes this→A→A2→B.
        m_next = requests[0];
        int i = 0;
		if (i < requests.Length - 1)
		{
			do
			{
				CRequest req = requests[i];
				while (req.m_next != null)
				{
					req = req.m_next;
				}
				++i;
				req.m_next = requests[i];
			} while (i < requests.Length - 1);
		}
    }

    public CRequest(CBurnIn burnIn)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = TYPE.SELFTEST_BURNIN;
        m_next = null;
        m_continueOnError = false;
        BurnIn = burnIn;
    }

    public CRequest(CFilter[] filters)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = TYPE.DEVICE_SEND_FRAME;
        m_next = null;
        m_continueOnError = false;
        // Links the array into one filter chain headed by the first element and ended at the last.
        // An empty array throws.
        Filter = filters[0];
        for (int index = 0; index < filters.Length - 1; index++)
            filters[index].Next = filters[index + 1];
        filters[filters.Length - 1].Next = null;
    }

    public CRequest(CFilter filter, bool continueOnError)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = TYPE.DEVICE_SEND_FRAME;
        m_next = null;
        m_continueOnError = continueOnError;
        Filter = filter;
    }

    public CRequest(CFilter filter)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = TYPE.DEVICE_SEND_FRAME;
        m_next = null;
        m_continueOnError = false;
        Filter = filter;
    }

    public CRequest(TYPE type, bool contOnError)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = type;
        m_next = null;
        m_continueOnError = contOnError;
    }

    public CRequest(TYPE type)
    {
        ProgFirmware = 0u;
        ResultCode = 0;
        m_type = type;
        m_next = null;
        m_continueOnError = false;
    }

    public TYPE Type => m_type;

    public CRequest Next => m_next;

    public bool ContinueOnError()
    {
        return m_continueOnError;
    }

    public void Break()
    {
        m_continueOnError = false;
    }

    public CFilter getLastFilter()
    {
        CFilter filter;
        // With no following request, returns the tail of this request's own filter chain, or null
        // when there is none.
        if (m_next == null)
        {
            filter = Filter;
            if (filter != null)
            {
                while (filter.Next != null)
                {
                    filter = filter.Next;
                }
            }
        }
        else
        {
            // Otherwise only the last request in the chain is asked, so filters on intermediate
            // requests and on this one are not considered.
            CRequest cRequest = m_next;
            while (cRequest.m_next != null)
            {
                cRequest = cRequest.m_next;
            }
            filter = cRequest.getLastFilter();
        }

        return filter;
    }

    public void pushBack(CRequest elem)
    {
        if (m_next == null)
        {
            m_next = elem;
            return;
        }

        CRequest cRequest = m_next;
        while (cRequest.m_next != null)
        {
            cRequest = cRequest.m_next;
        }
        cRequest.m_next = elem;
    }

    public void addFlagForFilters(uint f)
    {
        // Applies the flag through each request's head filter, then recurses to the next request,
        // so the whole request chain is covered.
        Filter?.addFlagForAll(f);

        CRequest next = m_next;
        next?.addFlagForFilters(f);
    }

    public void pushFront(CFilter filter)
    {
        CFilter filter2 = Filter;
        if (filter2 != null)
        {
            // Puts the new filter at the head. When the chain was empty, the filter keeps whatever
            // Next it already had.
            filter.Next = filter2;
            Filter = filter;
            return;
        }
        Filter = filter;
    }

    public override string ToString()
    {
        switch (m_type)
        {
            case TYPE.EXIT:
                return "Exit";
            case TYPE.LIST:
                return "List";
            case TYPE.PROGRAMMER_DETECTION:
                return "Detection";
            case TYPE.PROGRAMMER_STATUS:
                return "Programmer Status";
            case TYPE.PROGRAMMER_TIMINGS:
                return "Programmer Timings";
            case TYPE.PROGRAMMER_ENTER_PROG:
                return "Enter prog mode";
            case TYPE.PROGRAMMER_LEAVE_PROG:
                return "Exit prog mode";
            case TYPE.PROGRAMMER_SEND_FRAME:
                return "Sending DiSEqC Frame";
            case TYPE.PROGRAMMER_LOAD:
                return "Loading from Programmer";
            case TYPE.PROGRAMMER_FW_UPDATE:
                return "Updating firmware of Programmer";
            case TYPE.DEVICE_RESET:
                return "Restarting Device";
            case TYPE.DEVICE_SEND_FRAME:
                return "Sending DiSEqC Frame";
            case TYPE.DEVICE_PROBE:
                return "Device Identification";
            case TYPE.DEVICE_FAST_PROBE:
                return "Device Identification (fast)";
            case TYPE.DEVICE_LOAD:
                return "Loading from Device";
            case TYPE.DEVICE_DUMP:
                return "Dump Device";
            case TYPE.SELFTEST_BURNIN:
                return "Reading Burn In data";
            case TYPE.SELFTEST_LTL:
                return "Reading Long Term Log";
            case TYPE.SELFTEST_SPECTRUM:
                return "Reading Spectrum Capture";
            default:
                // SCRIPT and SNIFFER_TASK fall through to here and show their enum names. Both
                // SEND_FRAME types share the same text.
                return m_type.ToString();
        }
    }

    /// <summary>
    /// Returns the last request after this one, or null when nothing follows. This request itself
    /// is never returned.
    /// </summary>
    protected CRequest back()
    {
        if (m_next == null)
        {
            return null;
        }
        CRequest cRequest = m_next;
        while (cRequest.m_next != null)
        {
            cRequest = cRequest.m_next;
        }
        return cRequest;
    }
}
