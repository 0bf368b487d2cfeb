namespace ServerObjects
{
    /// <summary>
    /// One mail entry of a server reply; nothing in the client reads its fields.
    /// </summary>
    public class Mail
    {
    }
}
