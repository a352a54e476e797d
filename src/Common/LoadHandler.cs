/// <summary>Fills a form when it opens (FormController.OnLoad); true when the form could be filled.</summary>
public delegate bool LoadHandler();
