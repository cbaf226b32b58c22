/// <summary>
/// Enumerates two answer kinds, Death and Deed, numbered zero and one.
/// </summary>
public enum AnswerType
{
    Death, Deed
}
