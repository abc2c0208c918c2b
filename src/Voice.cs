/// <summary>
/// Five voice choices; Anyone is first, so it is the default value.
/// </summary>
public enum Voice
{
    Anyone,
    Anne,
    Belle,
    Erwan,
    Kim,
}
