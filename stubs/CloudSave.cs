// Stand-in for the cloud save service (not the real one): the cloud copy of each DataBehaviour is
// a file under Application.persistentDataPath (TypeName.cloud). At start the saved bytes are
// handed to sync; whenever the data says it changed, the bytes that fill writes are stored.
using System.IO;
using Cloud;
using UnityEngine;

public class CloudSave : MonoBehaviour
{
    void Start()
    {
        foreach (DataBehaviour data in FindObjectsOfType<DataBehaviour>())
        {
            string path = CopyPath(data);
            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                data.sync(bytes, 0, bytes.Length, new DataVersion(1));
            }
            DataBehaviour saved = data;
            data.register_onchange(() => Store(saved));
        }
    }

    static string CopyPath(DataBehaviour data)
    {
        return Path.Combine(Application.persistentDataPath, data.GetType().Name + ".cloud");
    }

    static void Store(DataBehaviour data)
    {
        byte[] bytes = new byte[data.length()];
        data.fill(bytes, 0);
        File.WriteAllBytes(CopyPath(data), bytes);
    }
}
