/// <summary>Checks a form field's value (the field is the form's current one); true when the value is right.</summary>
public delegate bool ValidationHandler();
