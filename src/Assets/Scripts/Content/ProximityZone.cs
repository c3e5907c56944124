using System;

// A range around a world object whose crossing by the player calls back.
public class ProximityZone
{
    public string tag;
    public float range;
    public Action onProximityZoneEnter;
    public Action onProximityZoneExit;
}
