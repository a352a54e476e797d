// The windows that call the form RecordForm give its field checks as ActionHandler: the same
// delegate as ValidationHandler.
global using ActionHandler = ValidationHandler;
