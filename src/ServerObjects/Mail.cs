namespace ServerObjects
{
    /// <summary>
    /// One mail entry of a server reply: a message to the player.
    /// </summary>
    public class Mail
    {
        public int ID;
        public string title;
        public string message;
    }
}
