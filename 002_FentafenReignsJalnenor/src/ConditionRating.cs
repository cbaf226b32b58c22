/// <summary>
/// Three enums describing a rating condition: its kind, its status and its comparison operator.
/// </summary>
public enum ConditionRatingType
{
    CustomVar,
    Death,
    RunLength
}

public enum ConditionRatingStatus
{
    Required,
    EitherOf
}

public enum ConditionRatingOperator
{
    None,
    LessThan,
    Equals,
    GreaterThan
}
