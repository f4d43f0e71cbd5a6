/*
 * On a click, unless the game is paused, showing the solution, in the first tutorial step or
 * click-locked, this plays a sound and buissonFX at the object. It then eases the object 0.02
 * local units along X (isSide) or Z from its Awake position over timeAnim seconds, and a new click
 * restarts the move.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0168
#pragma warning disable 0219

public class BuissonCollider : MonoBehaviour
{
	private IEnumerator curAnim;
	private Vector3 from;
	public float timeAnim = 0.5f;
	public AnimationCurve curve = AnimationCurve.Linear(0,0, 1,1);
	public bool isSide;
	public bool containSquirell;

	void Awake()
	{
		from = transform.localPosition;
	}

	void OnMouseOver()
	{
		if ((Game.GamePaused()) || (Game.Instance.solution) || (Game.Instance.firstStepTuto) || (Game.clickLocked))
		{
			return;
		}

		if (Input.GetMouseButtonDown(0)) 
		{
			if (curAnim != null)
			{
				StopCoroutine(curAnim);
				curAnim = null;
			}
			Sounds.Instance.PlaySoundMulti(SFX.Buisson);
			StartCoroutine(curAnim = Anim());
		
		}
	}

	IEnumerator Anim()
	{
		Game.game3D.buissonFX.transform.position = transform.position;
		Game.game3D.buissonFX.Play();

		Vector3 to = from + new Vector3(isSide ? 0.02f : 0, 0, isSide ? 0 : 0.02f);
		float lerp = 0;

		while ( lerp < 1f)
		{
			// Adds deltaTime/timeAnim each frame, so with timeAnim 0.5 lerp reaches 1 after about
			// 0.5 seconds.
			lerp += 1/timeAnim * Time.deltaTime;
			transform.localPosition = from + (to - from) * curve.Evaluate(lerp);
			yield return 0;
		}
		curAnim = null;
	}
}
