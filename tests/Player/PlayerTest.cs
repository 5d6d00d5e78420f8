using Tests.Library;

namespace Tests.PlayerJobs
{
    /// <summary>BackendTest without the server: a Client whose user id has no "@" (player data kept on the device only).</summary>
    public abstract class PlayerTest : BackendTest
    {
        protected PlayerTest() : base(server: false)
        {
            // Set in the constructor so every test here starts as a local driver.
            Client.UserId = "driver";
        }
    }
}
