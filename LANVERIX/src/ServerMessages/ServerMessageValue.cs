namespace LANVERIX.ServerMessages
{
    /// <summary>
    /// One key=value pair of a message; Value is written with ToString.
    /// </summary>
    public class ServerMessageValue
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public ServerMessageValue(string name, object value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
