/*
 * Sends a left click on this object's collider to its BtnSlot3D as Turn(false). It ignores the
 * click while the game is paused, the solution is shown, the first tutorial step is active or
 * clicks are locked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotCollider : MonoBehaviour
{
    public BtnSlot3D Sslot;

    void OnMouseOver()
    {
        if (Game.GamePaused() || Game.Instance.solution || Game.Instance.firstStepTuto || Game.clickLocked)
            return;

        if (Input.GetMouseButtonDown(0))
            Click();
    }

    void Click()
    {
        Sslot.Turn(false);
    }
}
