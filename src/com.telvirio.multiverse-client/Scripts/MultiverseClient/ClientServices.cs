/// <summary>
/// Holds one shared instance of each client service, created once with the class and reached
/// through Get. Every accessor returns that same object, so, for example, AccessControl and the
/// loaders all see the one User.
/// </summary>
public class ClientServices
{
    private static readonly ClientServices instance = new ClientServices();

    private readonly ResourceCache resourceCache = new ResourceCache();
    private readonly ResourceLoader resourceLoader = new ResourceLoader();
    private readonly User user = new User();
    private readonly AccessControl accessControl = new AccessControl();
    private readonly Notifications notifications = new Notifications();

    public static ClientServices Get()
    {
        return instance;
    }

    public ResourceCache ResourceCache()
    {
        return resourceCache;
    }

    public ResourceLoader ResourceLoader()
    {
        return resourceLoader;
    }

    public User User()
    {
        return user;
    }

    public AccessControl AccessControl()
    {
        return accessControl;
    }

    public Notifications Notifications()
    {
        return notifications;
    }
}
