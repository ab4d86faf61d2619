/// <summary>A bullet fired as one of a group (a spread): told its number in the group.</summary>
public interface IBulletOfGroup
{
    void SetNumber(int bulletNr);
}
