/// <summary>
/// How FramedDecoder reads a frame from a stream.
/// </summary>
internal enum ReadOptions
{
    None
}
