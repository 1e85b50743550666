/*
 * Passes one request at a time from posting threads to a waiting consumer, under the object's own
 * monitor. post stores a request only into an empty slot and pulses, while the Request getter
 * waits for one and then empties the slot. After an EXIT is posted, every later read yields a
 * fresh EXIT request.
 */
using System;
using System.Collections;
using System.Threading;

public class CIPC
{
    private CRequest m_req;

    private volatile bool m_exit;

    private Queue m_reqQueue;

    public CIPC()
    {
        m_req = null;
        m_exit = false;
    }

    public CRequest Request
    {
        get
        {
            CRequest req = null;            
            Monitor.Enter(this);
            // Once exit is flagged, any pending request is replaced by EXIT so the consumer stops.
            if (m_exit)
            {
                m_req = new CRequest(CRequest.TYPE.EXIT);
            }
            bool interrupted = false;
            // Waits only once. An interrupt makes the getter return null and drop whatever is in
            // the slot.
            if (m_req == null)
            {
                try
                {
                    Monitor.Wait(this);
                }
                catch (ThreadInterruptedException e2)
                {
					Console.WriteLine($"ProcessMessage interrupted {e2}");
					interrupted = true;
                }
            }
            if (!interrupted)
            {
                req = m_req;
            }
            m_req = null;
            Monitor.Exit(this);
            return req;
        }
    }

    public int post(CRequest req)
    {
        int result = -1;
        Monitor.Enter(this);
        if (req.Type == CRequest.TYPE.EXIT)
        {
            m_exit = true;
        }
        // Returns 0 when the request is stored and -1 when the slot is busy. A busy slot drops the
        // request, though an EXIT still sets the exit flag.
        if (m_req == null)
        {
            m_req = req;
            Monitor.Pulse(this);
            result = 0;
        }
        else if (req.Type == CRequest.TYPE.EXIT)
        {
            m_exit = true;
        }
        else
        {
			Console.WriteLine($"BUSY: {m_req}");
		}
        Monitor.Exit(this);
        return result;
    }

    public bool isExit()
    {
        return m_exit;
    }
}
