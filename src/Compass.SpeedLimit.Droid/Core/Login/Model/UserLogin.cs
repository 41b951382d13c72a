namespace Compass.SpeedLimit.Droid.Core.Login.Model
{
    /// <summary>
    /// Holds a user name and password as plain string properties.
    /// </summary>
    public class UserLogin
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
