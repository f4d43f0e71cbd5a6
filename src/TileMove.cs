/*
 * Lets the player swipe a puzzle tile into the empty neighbouring slot. A pointer press starts a
 * drag, unless a tile is already moving, and Update ends it on mouse release. A swipe of at least
 * a tenth of the screen width picks the stronger axis as the direction. The tile then finds its
 * slot, asks Puzzle.checkDir for the neighbour and, if that slot is empty, reparents itself and
 * swaps the empty flags. It animates into place, then asks the puzzle to check for a win.
 * Puzzle.isMoving is shared by all tiles and blocks new drags while one tile moves.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class TileMove : MonoBehaviour,IPointerDownHandler
{
    public bool onDrag = false;
    Vector3 initPos;

    Vector3 startPos;
    Vector3 endPos;

    int slotID;

    /// <summary>
    /// Searches the scene on every access.
    /// </summary>
    Puzzle puzzle { get { return FindObjectOfType<Puzzle>(); } }

    /// <summary>
    /// A 1080 px wide screen needs a swipe of at least 108 px.
    /// </summary>
    float minDist { get { return Screen.width*0.1f; } }

    UnityEngine.UI.Selectable selectable { get { return GetComponent<UnityEngine.UI.Selectable>(); } }
    AdvancedButton adv { get { return GetComponent<AdvancedButton>(); } }

    IEnumerator anim;

    void Start()
    {
        // Resting local position inside a slot; move() animates toward it after each reparent.
        initPos = transform.localPosition;
    }

    void Update()
    {
        if (onDrag)
            if (Input.GetMouseButtonUp(0))
                OffClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (selectable.IsInteractable() && selectable.IsActive())
        {
            // Ignores presses while the button's UI is still animating.
            if (adv.ui == null || !adv.ui.inAnim)
                OnClick();
        }
    }

    public void OnClick()
    {
        if (puzzle.isMoving)
            return;

        onDrag = true;
        startPos = Input.mousePosition;
    }

    void OffClick() {
        endPos = Input.mousePosition;
        onDrag = false;
        // Min Distance
        if (Vector3.Distance(startPos, endPos) >= minDist)
        {
            // Orientation slide 
            float dirX = endPos.x - startPos.x;
            float dirY = endPos.y - startPos.y;

            Dir dir = Dir.Top;

            // When both distances are equal, the swipe counts as horizontal.
            if (Mathf.Max(Mathf.Abs(dirX), Mathf.Abs(dirY)) == Mathf.Abs(dirX))
            {
                //Horizontal
                if (dirX < 0) dir = Dir.Left;
                else dir = Dir.Right;
            }
            else if (dirY < 0) dir = Dir.Bottom;
            else dir = Dir.Top;

            // If the parent is not found among the slots, the slotID from the last swipe is used.
            for (int i = 0; i < puzzle.slots.Length; i++)
            {
                if (puzzle.slots[i].slot == transform.parent)
                {
                    slotID = i;
                    break;
                }
            }

            int targetSlot = puzzle.checkDir(slotID, dir);

            // No neighbour in that direction means the tile is at the board's edge, so nothing
            // moves.
            if (targetSlot == -1) return;

            if (puzzle.slots[targetSlot].isEmpty)
            {
                // SetParent keeps the world position here, so the tile starts where it was and
                // move() slides it into the new slot.
                transform.SetParent(puzzle.slots[targetSlot].slot);
                transform.localScale = Vector3.one;
                puzzle.slots[slotID].isEmpty = true;
                puzzle.slots[targetSlot].isEmpty = false;
                // Set before the animation so other tiles ignore swipes until it ends.
                puzzle.isMoving = true;
                StartCoroutine(anim = move());
            }
        }
    }

    void OnDisable()
    {
        // Stopping mid-move snaps the tile into its slot and clears isMoving, so the puzzle is not
        // left locked.
        if(anim != null)
        {
            StopCoroutine(anim);
            transform.localPosition = initPos;
            puzzle.isMoving = false;
            anim = null;
        }
    }

    IEnumerator move()
    {
        Vector3 from = transform.localPosition;
        Vector3 to = initPos;

        float time = 0.25f;
        float lerp = 0.0f;

        while(lerp < 1.0f)
        {
            // Takes 0.25 s whatever the frame rate; at 60 fps each frame adds about 0.067, so the
            // slide lasts about 15 frames.
            lerp += (1.0f / time) * Time.deltaTime;
            transform.localPosition = from + (to - from) * puzzle.moveCurve.Evaluate(lerp);
            yield return 0;
        }

        puzzle.isMoving = false;

        // Checked after every completed move, because any move can finish the puzzle.
        puzzle.CheckEndGame();

        anim = null;
    }
}
