/// <summary>
/// Event-style callback that passes a sender and a CRequest.
/// </summary>
public delegate void RequestEventHandler(object sender, CRequest request);
