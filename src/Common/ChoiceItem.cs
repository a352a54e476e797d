// A choice of a combo box is a lookup entry (code and text): the windows that fill combo
// boxes call it ChoiceItem and hand the same lists to CommonHelpers.FindItemIndex.
global using ChoiceItem = LookupItem;
