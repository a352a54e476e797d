// The windows that call the form RecordForm give its load step (LoadAction, OnRefresh) as
// RefreshHandler: the same delegate as LoadHandler.
global using RefreshHandler = LoadHandler;
