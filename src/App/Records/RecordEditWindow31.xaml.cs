namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для RecordEditWindow31.xaml
    /// </summary>
    // Ввод, корректировка данных сотрудника
    public sealed partial class RecordEditWindow31
    {
    }

}
