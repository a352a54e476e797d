// Two record editors walk the form's fields as FieldBinding (to lock their editors): the same
// type as InputField.
global using FieldBinding = InputField;
