// The world that this process hosts, if any.
public static class WorldServices
{
    private static WorldManager worldManager;

    public static WorldManager GetWorldManager()
    {
        return worldManager;
    }

    public static void SetWorldManager(WorldManager manager)
    {
        worldManager = manager;
    }
}
