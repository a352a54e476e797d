// The names the program gives the Excel interop types (stubs/ExcelInterop.cs stands in for them).
global using ExcelApplication = Microsoft.Office.Interop.Excel.Application;
global using ExcelApplication2 = Microsoft.Office.Interop.Excel._Application;
global using ExcelWorkbook = Microsoft.Office.Interop.Excel.Workbook;
global using ExcelFileFormat = Microsoft.Office.Interop.Excel.XlFileFormat;
global using ExcelFlag = Microsoft.Office.Interop.Excel.XlSaveAsAccessMode;
global using ExcelConstants = Microsoft.Office.Interop.Excel.XlPlatform;
global using CellAccessor = Microsoft.Office.Interop.Excel.Range;
