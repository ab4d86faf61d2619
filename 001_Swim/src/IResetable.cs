/// <summary>
/// A pooled component that puts itself back to its first state before it is used again.
/// </summary>
public interface IResetable
{
    void reset();
}
