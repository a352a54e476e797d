// The windows that call the form RecordForm give a field's shortcut keys as KeyBinding (key,
// handler, trigger): the same type as ShortcutBinding2.
global using KeyBinding = ShortcutBinding2;
