using UnityEngine;

[ExecuteInEditMode]
public class MeshSortingOrder : MonoBehaviour
{
	public int orderInLayer; //displayed in the inspector
	private MeshRenderer mesh;
	public string sortingLayerName = "Default";
	
	void Awake ()
	{
		//Nothing is assigned, we look for the references
		if (mesh == null && GetComponent<MeshRenderer>() != null)
		{
			mesh = GetComponent<MeshRenderer>();
		}

		// Reassigns only when a value differs, so the Awake that ExecuteInEditMode runs in the
		// editor leaves an already matching renderer untouched.
		if (mesh != null && (mesh.sortingLayerName != sortingLayerName || mesh.sortingOrder != orderInLayer))
		{
			mesh.sortingLayerName = sortingLayerName;
			mesh.sortingOrder = orderInLayer;
		}
	}
}
