namespace Norvilio.MatrixFramework;

public enum MatrixTagType
{
    Account,
    Browser,
}
