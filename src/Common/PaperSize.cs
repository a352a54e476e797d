// The sheet a page writer's pages are laid out on: A4, turned upright.
public enum PaperSize
{
    A4
}
