/*
 * Pools this object's child images as click bubbles, each hidden at zero scale until needed. Click
 * takes the first idle child, stores a tint from the target element, and starts StartAnim.
 * StartAnim reparents the bubble under the target at the touch point, then grows and tints it over
 * timeAnim. Reset then hides the bubble and returns it here. Zero scale is what marks a bubble as
 * free, so a bubble can only be reused once Reset has run for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class ButtonBubble : MonoBehaviour
{
	public AnimationCurve curveScale = AnimationCurve.Linear(0,0, 1,1);
	public Vector3 scaleFrom;
	public Vector3 scaleTo;
	
	public AnimationCurve curveColor = AnimationCurve.Linear(0,0, 1,1);
	public Color colorFrom;
	public Color colorTo;
	public float alphaFrom;
	public float alphaTo = 0.5f;
	
	public float timeAnim;
	
	private Color targetImageColor;
	/// <summary>
	/// rects and imgs are filled in the same child order in Awake, so an index names the same
	/// bubble in both lists.
	/// </summary>
	List<RectTransform> rects = new List<RectTransform>();
	List<Image> imgs = new List<Image>();
	public Camera cameraUI;

	void Awake()
	{
		foreach (Transform child in transform)
		{
			rects.Add(child.GetComponent<RectTransform>());
			imgs.Add(child.GetComponent<Image>());
		}
		
		for (int i = 0; i < rects.Count; i++) 
		{
			Reset(i);
		}
	}
	
	public void Click(Transform target, ElementsChildColors targetColor, int touchID)
	{
		int targetZero = -1;
		for (int i = 0; i < rects.Count; i++) 
		{
			// If every bubble is mid-animation, none has zero scale and the click shows nothing.
			if (rects[i].localScale == Vector3.zero)
			{
				targetZero = i;
				break;
			}
		}
		
		if (targetZero == -1)
			return;
		
		// A white, affected element takes its tint from the centre pixel of its sprite texture;
		// any other element takes the graphic's current color.
		if (targetColor.NormalColor == Color.white && targetColor.Affected)
		{
			Texture2D tex = targetColor.GElement.GetComponent<Image>().sprite.texture;
			targetImageColor = tex.GetPixel(tex.width/2, tex.height/2);
		}
		else
			targetImageColor = targetColor.GElement.color;
		
		
		// A mouse click with no touches stops here after the tint is stored. touchID must be below
		// touchCount because it indexes Input.touches.
		if (Input.touchCount == 0)
			return;
		Vector2 clickPosition = cameraUI.ScreenToWorldPoint(Input.touches[touchID].position);
		
		StartCoroutine(StartAnim(targetZero, target, clickPosition));
	}
	
	IEnumerator StartAnim(int id, Transform target, Vector2 pos)
	{
		rects[id].SetParent(target);
		rects[id].position = pos;
		// World position is set first and local z is zeroed afterwards, which keeps the touch
		// point's x and y while flattening the bubble into the target's plane.
		rects[id].localPosition = new Vector3(rects[id].localPosition.x, rects[id].localPosition.y, 0);
		float lerp = 0;
		float targetSize = target.GetComponent<RectTransform>().sizeDelta.x;
		// A zero or negative width in sizeDelta is replaced by the parent's width plus that
		// sizeDelta width.
		if (targetSize <= 0)
		{
			RectTransform targetRect = target.GetComponent<RectTransform>();
			targetSize = targetRect.parent.GetComponent<RectTransform>().sizeDelta.x + targetRect.sizeDelta.x;
		}
		// Target width over half the bubble width: a 200-wide target and a 100-wide bubble give
		// 200 / 50 = 4, so the end scale is scaleTo × 4.
		float scaleRatio = targetSize / (rects[id].sizeDelta.x - ((50f * rects[id].sizeDelta.x)/ 100));
		
		while (lerp < 1f)
		{
			lerp += 1/timeAnim * Time.deltaTime;
			lerp = Mathf.Clamp01(lerp);
			
			// The colour runs from the sampled colour at 50% brightness to 75%; for example, red
			// 0.8 goes from 0.4 to 0.6. Alpha runs from alphaFrom to alphaTo. This also overwrites
			// the public colorFrom, which Reset reuses.
			colorFrom = new Color(targetImageColor.r - ((50f * targetImageColor.r)/ 100), 
			                      targetImageColor.g - ((50f * targetImageColor.g)/ 100), 
			                      targetImageColor.b - ((50f * targetImageColor.b)/ 100), 
			                      targetImageColor.a);
			
			colorTo = new Color(targetImageColor.r - ((25f * targetImageColor.r)/ 100), 
			                    targetImageColor.g - ((25f * targetImageColor.g)/ 100), 
			                    targetImageColor.b - ((25f * targetImageColor.b)/ 100), 
			                    targetImageColor.a);
			
			rects[id].localScale = scaleFrom + (scaleTo * scaleRatio - scaleFrom) * curveScale.Evaluate(lerp);
			imgs[id].color = new Color(colorFrom.r + (colorTo.r - colorFrom.r) * curveColor.Evaluate(lerp),
			                           colorFrom.g + (colorTo.g - colorFrom.g) * curveColor.Evaluate(lerp),
			                           colorFrom.b + (colorTo.b - colorFrom.b) * curveColor.Evaluate(lerp), 
			                           alphaFrom + (alphaTo - alphaFrom) * curveColor.Evaluate(lerp));
			
			yield return 0;
		}
		Reset(id);
	}

	/// <summary>
	/// Parents the bubble back here and moves it to the world origin. It clears alpha and scale, so
	/// Click sees the bubble as idle again.
	/// </summary>
	void Reset(int id)
	{
		if (rects[id].parent != transform)
		{
			rects[id].SetParent(transform);
		}
		rects[id].position = Vector3.zero;
		
		imgs[id].color = new Color(colorFrom.r, colorFrom.g, colorFrom.b, 0);
		rects[id].localScale = Vector3.zero;
	}
}
