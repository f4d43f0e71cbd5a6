using System.Collections;
using UnityEngine;

/// <summary>
/// A slot of the 3D board. Its river's _DissolveAmount runs to 1 once water reaches it, after
/// delayAnimRiver, and back to 0 when the water is cut off; a hole shows on each side that wraps
/// to the opposite edge.
/// </summary>
public class BtnSlot3D : BtnSlot2D
{
    [Header("3D")]
    public Renderer river;
    public GameObject[] g_holes = new GameObject[2];
    public float timeAnimRiver = 0.3f;

    IEnumerator riverAnim;

    protected override void ShowRotation()
    {
        river.transform.localEulerAngles = new Vector3(0f, 90f * rotation, 0f);
    }

    /// <summary>
    /// During the tutorial only the slot under the hand turns, and the hand then moves on to the
    /// next slot to turn.
    /// </summary>
    public override void Turn(bool silent)
    {
        bool onTuto = Game.Instance.onTuto && Game3D.listTutoMoves.Count > 0;
        if (onTuto)
        {
            if (Game3D.listTutoMoves[0] != slotID)
                return;
            Game3D.listTutoMoves.RemoveAt(0);
        }

        base.Turn(silent);

        if (!onTuto)
            return;
        Transform hand = Game.game3D.tutoHand;
        if (Game3D.listTutoMoves.Count > 0)
        {
            hand.SetParent(Game.game3D.btns[Game3D.listTutoMoves[0]].transform);
            hand.localPosition = Vector3.zero;
        }
        else
            hand.gameObject.SetActive(false);
    }

    public override void SetBordures()
    {
        int hole = 0;
        for (int d = 0; d < 4; d++)
        {
            if (hole < g_holes.Length && IsWrap((Dir)d))
            {
                g_holes[hole].SetActive(true);
                g_holes[hole].transform.localEulerAngles = new Vector3(0f, (360 - 90 * d) % 360, 0f);
                hole++;
            }
        }
        for (; hole < g_holes.Length; hole++)
            g_holes[hole].SetActive(false);
    }

    public override void SetColor()
    {
        if (linkedToStart)
        {
            river.material.color = ShownWaterColor();
            Game3D.timeAnimRivers = Mathf.Max(Game3D.timeAnimRivers, delayAnimRiver + timeAnimRiver);
        }

        if (riverAnim != null)
            StopCoroutine(riverAnim);
        StartCoroutine(riverAnim = AnimRiver(linkedToStart ? 1f : 0f, linkedToStart ? delayAnimRiver : 0f));
    }

    IEnumerator AnimRiver(float to, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        float from = river.material.GetFloat("_DissolveAmount");
        for (float t = 0f; t < 1f; t += Time.deltaTime / timeAnimRiver)
        {
            river.material.SetFloat("_DissolveAmount", Mathf.Lerp(from, to, t));
            yield return null;
        }
        river.material.SetFloat("_DissolveAmount", to);
        riverAnim = null;
    }
}
