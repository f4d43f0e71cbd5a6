using UnityEngine;

/// <summary>
/// The UI root. While inAnim is set, buttons take no tap and the level timer waits.
/// </summary>
public class UI : MonoBehaviour
{
    public bool inAnim;
}
