/// <summary>
/// Which items a selection list loads. The first six are the item categories, in the order of
/// the category codes that ReportBuilder.LoadTargetCollection indexes by <c>(int)kind</c>;
/// the others load every item, every consumable or every loan without a category filter.
/// </summary>
public enum CategoryKind
{
    Segment = 0,
    Type = 1,
    Class = 2,
    Group = 3,
    Security = 4,
    Form = 5,
    Todos = 6,
    TodosConsumibles = 7,
    TodosPrestamos = 8,

    All = Todos,
}
