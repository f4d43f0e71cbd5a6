using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Button that plays its clip on a tap and takes no tap while the UI animates.
/// </summary>
public class AdvancedButton : Button
{
    public UI ui;
    public RefAudioClip clipSound;

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (ui != null && ui.inAnim)
            return;

        if (IsActive() && IsInteractable() && clipSound != null && clipSound.clip != null)
            SoundEventManager.I.PlayMulti(clipSound, 0f);

        base.OnPointerClick(eventData);
    }
}
