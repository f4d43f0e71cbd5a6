/*
 * Sizes the cells of a GridLayoutGroup so that nbColumns by nbLines cells fill the RectTransform
 * inside its padding. This runs each time the object is enabled, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SetGrid : MonoBehaviour
{
	public int nbColumns = 3;
	public int nbLines = 3;

	/// <summary>
	/// Adds a GridLayoutGroup if none exists, so Set always has one to size.
	/// </summary>
	GridLayoutGroup grid { get { return GetComponent<GridLayoutGroup>() ? GetComponent<GridLayoutGroup>() : gameObject.AddComponent<GridLayoutGroup>(); } }
	RectTransform rect { get { return GetComponent<RectTransform>(); } }

	private void OnEnable()
	{
		Set();
	}

	private void Set()
	{
		//Container size
		Vector2 size = new Vector2((rect.rect.size.x - grid.padding.left - grid.padding.right) / nbColumns, (rect.rect.size.y - grid.padding.top - grid.padding.bottom) / nbLines);
		// For example, a width of 300 with padding of 10 on each side and 3 columns gives cells
		// 93.33 wide.
		grid.cellSize = size;
	}
}
