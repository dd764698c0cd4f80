/// <summary>
/// Two values, Corridor and Room, that tell the kinds of generated area apart.
/// </summary>
public enum Area
{
    Corridor,
    Room
}
