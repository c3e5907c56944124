/// <summary>
/// Implemented by code that is to be told about a changed WorldObject.
/// </summary>
public interface WorldObjectListener
{
    void OnWorldObjectChanged(WorldObject worldObject);
}
