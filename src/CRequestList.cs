/*
 * A LIST request that appends to its chain. It can attach a completion callback to its last
 * request and wrap a request between enter and leave programming-mode requests.
 */
using System;

internal class CRequestList : CRequest
{
    public CRequestList()
        : base(TYPE.LIST)
    {
    }

    public void setDoneAction(Action<CRequest> done)
    {
        CRequest cRequest = back();
        if (cRequest == null)
        {
            Done = done;
            return;
        }

        cRequest.Done = done;
    }

    public void createProgRequest(CRequest cfg)
    {
        pushBack(new CRequest(TYPE.PROGRAMMER_ENTER_PROG));
        // The leave request lands after any requests already chained behind cfg.
        pushBack(cfg);
        pushBack(new CRequest(TYPE.PROGRAMMER_LEAVE_PROG));
    }
}
