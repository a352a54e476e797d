// The menu's record editor (WindowLauncher.OpenWindow02) is the command window: the list that the menu row names, with its insert, change, delete and action keys.
global using RecordEditorWindow = App.Records.CommandWindow;
