// The signed-in user. Sign-in is a service this program can't reach: the start hands in the email, token and role.
public class User
{
    public class UserInfo
    {
        public string email;
        public AccessControl.Role role;
    }

    private UserInfo currentUser;
    private string token;

    public void SignIn(string email, string token, AccessControl.Role role)
    {
        this.currentUser = email == null ? null : new UserInfo { email = email, role = role };
        this.token = token;
    }

    public UserInfo GetCurrentUser()
    {
        return currentUser;
    }

    public string GetToken()
    {
        return token;
    }
}
