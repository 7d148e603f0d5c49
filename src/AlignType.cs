/// <summary>
/// Three horizontal alignments, in order: left, centre, right.
/// </summary>
public enum AlignType
{
    Left,
    Center,
    Right,
}
