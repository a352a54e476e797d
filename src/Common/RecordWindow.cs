// The menu programs of the sixteen list reports (WindowLauncher.OpenWindow33 … 48) open the report collection window.
global using RecordWindow = App.Records.ReportCollectionWindow;
