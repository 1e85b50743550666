/// <summary>
/// Callback that takes one ProgrammerInfo and returns nothing.
/// </summary>
internal delegate void ProgrammerDetectionEventHandler(ProgrammerInfo pi);
