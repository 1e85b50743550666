/// <summary>
/// Progress callback that takes an int named promil.
/// </summary>
public delegate void ProgressDelegate(int promil);
