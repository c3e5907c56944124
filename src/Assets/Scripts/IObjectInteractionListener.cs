/// <summary>
/// Receives the selections, which may be null, and the proximity-zone crossings that
/// ObjectInteraction reports to each registered listener.
/// </summary>
public interface IObjectInteractionListener
{
    void OnObjectSelected(WorldObject target);

    void OnObjectProximityZoneEntered(WorldObject o, ProximityZone zone);

    void OnObjectProximityZoneExited(WorldObject o, ProximityZone zone);
}
