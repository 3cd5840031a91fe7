namespace Norvilio.MatrixFramework;

public class MatrixTag
{
    public long Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public MatrixTagType Type { get; set; }
}

/// <summary>
/// A tag with the number of accounts (or environments) that carry it.
/// </summary>
public class MatrixTagAssociation
{
    public MatrixTag Tag { get; set; } = null!;

    public int Associations { get; set; }
}
