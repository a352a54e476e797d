/// <summary>
/// Holds one MarkupTree reference, read and replaced through the Items property.
/// </summary>
public sealed class DocumentHolder {
        private MarkupTree items;
        public MarkupTree Items { get { return this.items; } set { this.items = value; } }
}
