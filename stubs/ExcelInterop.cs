// Stand-in for Microsoft.Office.Interop.Excel (the Excel host program's COM interop assembly is not
// served by the registry). It declares only the members the program calls; on a machine with Excel
// the program gets the running Excel through COM, and these are the shapes its code is written against.
using System.Collections;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        bool Visible { get; set; }
        bool DisplayAlerts { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Application : _Application
    {
    }

    public interface Workbooks : IEnumerable
    {
        Workbook Add(object Template);
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
        void Close();
    }

    public interface _Workbook
    {
        Sheets Worksheets { get; }
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Workbook : _Workbook
    {
    }

    public interface Sheets : IEnumerable
    {
        object this[object Index] { get; }
        object Add(object Before, object After, object Count, object Type);
    }

    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Columns { get; }
    }

    public interface Range
    {
        dynamic this[object RowIndex, object ColumnIndex] { get; set; }
        object Value2 { get; set; }
        object Text { get; }
        object get_Value(object RangeValueDataType);
        Interior Interior { get; }
        object AutoFit();
    }

    public interface Interior
    {
        object Color { get; set; }
    }

    public enum XlFileFormat
    {
        xlDBF4 = 11,
        xlCSVWindows = 23,
        xlExcel5 = 39,
        xlHtml = 44,
        xlWorkbookNormal = -4143,
        xlOpenXMLWorkbook = 51,
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1,
        xlShared = 2,
        xlExclusive = 3,
    }

    public enum XlPlatform
    {
        xlMacintosh = 1,
        xlWindows = 2,
        xlMSDOS = 3,
    }
}
