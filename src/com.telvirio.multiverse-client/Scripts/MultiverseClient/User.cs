using System;

// The signed-in user. Sign-in is a service this program can't reach: the start hands in the email, token, role and the token's server.
public class User
{
    public class UserInfo
    {
        public string email;
        public AccessControl.Role role;
    }

    private UserInfo currentUser;
    private string token;
    private Uri server;

    public void SignIn(string email, string token, AccessControl.Role role, Uri server = null)
    {
        // A null email means a visitor: no current user and the role is dropped, but token and
        // server are still kept.
        this.currentUser = email == null ? null : new UserInfo { email = email, role = role };
        this.token = token;
        this.server = server;
    }

    public UserInfo GetCurrentUser()
    {
        return currentUser;
    }

    public string GetToken()
    {
        return token;
    }

    // The server the token was issued for.
    public Uri GetServer()
    {
        return server;
    }
}
