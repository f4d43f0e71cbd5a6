/*
 * Copies the shadow casting and receiving settings from the inspector to this object's Renderer at
 * Start, in edit mode too; with no Renderer it does nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class SpriteShadow : MonoBehaviour
{
	public ShadowCastingMode castShadow;
	public bool receiveShadow;
	private Renderer render;
	
	void Start ()
	{
		//Nothing is assigned, we look for the references
		if (render == null && GetComponent<Renderer>() != null)
		{
			render = GetComponent<Renderer>();
		}

		if (render == null)
		{
			return;
		}

		render.shadowCastingMode = castShadow;
		render.receiveShadows = receiveShadow;
	}
}
