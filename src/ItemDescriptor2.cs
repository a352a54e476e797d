/// <summary>
/// Stores two strings: Desc through a property, the note through GetNote and SetNote.
/// </summary>
public sealed class ItemDescriptor2 {
        private string desc;
        private string note;
        public string Desc { get { return this.desc; } set { this.desc = value; } }
        public string GetNote() { return this.note; }
        public void SetNote(string value) { this.note = value; }
}
