// The page info of the report windows that call it PageSettings: the same margins, line height,
// header texts, captions and detail lines as GridRow.
global using PageSettings = GridRow;
