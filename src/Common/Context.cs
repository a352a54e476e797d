/// <summary>A second step that a form field's shortcut runs after (or instead of) its key handler.</summary>
public delegate bool Context();
