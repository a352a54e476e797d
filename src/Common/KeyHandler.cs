/// <summary>Runs when a form field's shortcut key is pressed or its button is clicked (a picker, a lookup).</summary>
public delegate bool KeyHandler();
