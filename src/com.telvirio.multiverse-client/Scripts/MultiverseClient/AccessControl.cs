// What the signed-in user may do in this world, by the role handed in with the sign-in.
public class AccessControl
{
    public enum Role { Visitor, Creator, Editor }

    private static Role CurrentRole()
    {
        User.UserInfo user = ClientServices.Get().User().GetCurrentUser();
        return user == null ? Role.Visitor : user.role;
    }

    public bool CanCreateWorldContent()
    {
        return CurrentRole() != Role.Visitor;
    }

    public bool CanEditWorld()
    {
        return CurrentRole() != Role.Visitor;
    }

    public bool CanEditWorldObject(WorldObject worldObject)
    {
        Role role = CurrentRole();
        return role == Role.Editor || (role == Role.Creator && worldObject.creator.Value.ToString() == ClientServices.Get().User().GetCurrentUser().email);
    }

    public bool CanDeleteWorldObject(WorldObject worldObject)
    {
        return CanEditWorldObject(worldObject);
    }
}
