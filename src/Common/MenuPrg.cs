/// <summary>Opens the window or runs the program of a menu row: its name, caption, argument, tag and mode.</summary>
public delegate void MenuPrg(string name, string caption, string argument, string tag, int mode);
