/// <summary>
/// Unity's layer numbers.
/// </summary>
public enum Layer
{
    Default = 0
}
