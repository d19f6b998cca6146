/// <summary>
/// How a trigger's value is compared with an interest's value in MenuObserver.
/// </summary>
public enum Operator
{
    GREATER,
}
