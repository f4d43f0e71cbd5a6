namespace Cloud
{
    /// <summary>
    /// The version of a saved copy handed to DataBehaviour.sync.
    /// </summary>
    public class DataVersion
    {
        public int number;

        public DataVersion(int number)
        {
            this.number = number;
        }
    }
}
