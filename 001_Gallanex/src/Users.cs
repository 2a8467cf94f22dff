namespace Gallanex
{
    /// <summary>
    /// A stored user record: login, password hash and profile list, each kept encrypted.
    /// </summary>
    public class Users
    {
        public long Id { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string ProfilsJSon { get; set; }
    }
}
