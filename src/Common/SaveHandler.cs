/// <summary>Saves (or runs) a form after all its fields were checked; true when the window may close.</summary>
public delegate bool SaveHandler();
