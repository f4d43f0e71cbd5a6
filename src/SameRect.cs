using UnityEngine;

//Set the full RectTransform of this object to the same of the one set in SameRect Object Component
[ExecuteInEditMode]
public class SameRect : MonoBehaviour
{
	public RectTransform target;
	public RectTransform rect;

	private void Update()
	{
		if (rect != null && target != null)
		{
			// Only a position change triggers a full copy. A size or anchor change alone is picked
			// up only on the next OnEnable.
			if (rect.localPosition != target.localPosition)
			{
				SetRect();
			}
		}
	}

	private void OnEnable()
	{
		SetRect();
	}

	private void SetRect()
	{
		if (target == null)
		{
			return;
		}

		if (rect == null)
		{
			rect = GetComponent<RectTransform>();
		}

		rect.anchorMin = target.anchorMin;
		rect.anchorMax = target.anchorMax;
		rect.pivot = target.pivot;
		rect.localPosition = target.localPosition;
		rect.offsetMin = target.offsetMin;
		rect.offsetMax = target.offsetMax;
		rect.sizeDelta = target.sizeDelta;
		rect.localRotation = target.localRotation;
		rect.localScale = target.localScale;
	}
}
