namespace Cloud
{
    /// <summary>
    /// A component whose data the cloud save keeps: fill writes length() bytes, sync reads them
    /// back, and register_onchange says when to store them again.
    /// </summary>
    public abstract class DataBehaviour : UnityEngine.MonoBehaviour
    {
        public abstract int length();

        public abstract void fill(byte[] data, int start);

        public abstract void sync(byte[] data, int start, int size, DataVersion exVersion);

        public abstract void register_onchange(System.Action onchange);
    }
}
