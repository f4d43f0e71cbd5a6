/*
 * Recolours a list of child graphics and outlines, and can swap their sprites, as a button moves
 * between normal, highlighted, pressed and disabled. Pointer events drive the state, and Update
 * polls the interactable flag of an AdvancedButton or a Unity Button. When a Collider2D is
 * present, the AdvancedButton stays disabled until the mouse is held over the collider, and
 * pointer handlers ignore events until then. A press can also launch a ButtonBubble inside the
 * mask.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One recoloured child: its graphic and outline take the colour for the current state, and the
/// sprite is swapped only when the state's sprite fields allow it. Elements with Affected false are
/// never touched.
/// </summary>
[System.Serializable]
public class ElementsChildColors
{
	public Graphic GElement ;
	public Outline OElement ;
	public Color NormalColor ;
	public Color HighlightedColor ;
	public Color PressedColor ;
	public Color DisabledColor ;
	public Sprite NormalSprite;
	public Sprite HighlightedSprite;
	public Sprite PressedSprite;
	public Sprite DisabledSprite;
	public bool Affected;
}
/// <summary>
/// Only the four state colours, without target graphics or sprites.
/// </summary>
[System.Serializable]
public class ColorState
{
	public Color NormalColor ;
	public Color HighlightedColor ;
	public Color PressedColor ;
	public Color DisabledColor ;
}

[ExecuteInEditMode]
public class ButtonChangeChilds : MonoBehaviour, IEventSystemHandler, IPointerDownHandler , IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler 
{
	public enum buttonState {normal, highlighted, pressed, disabled};

	public AdvancedButton advancedButton;
	public Button button;
	/// <summary>
	/// Last interactable value seen; Update compares against it so colours are only reapplied when
	/// the flag changes. Both button kinds write this same field.
	/// </summary>
	private bool lastInteractable;
	/// <summary>
	/// Setting this forces one reapply on the next Update; whichever button check handles it first
	/// clears it.
	/// </summary>
	public bool forceUpdate;

	public List<ElementsChildColors> elements = new List<ElementsChildColors>();
	public bool needBubble;
	public Mask mask;
	public ButtonBubble bubblesFx;
	public Collider2D collid;
	/// <summary>
	/// When set, every affected element keeps its pressed colour whatever the requested state.
	/// </summary>
	public bool stayActif;
	/// <summary>
	/// True while the mouse is held over the collider and the AdvancedButton has been re-enabled
	/// for it.
	/// </summary>
	private bool onBtn;
	private bool pressed;

	void Update()
	{
		if (advancedButton != null)
		{
			if ((advancedButton.interactable != lastInteractable)||(forceUpdate))
			{
				isDisabled(!advancedButton.interactable);
				lastInteractable = advancedButton.interactable;
				forceUpdate = false;
			}
		}
		if (button != null)
		{
			if ((button.interactable != lastInteractable)||(forceUpdate))
			{
				isDisabled(!button.interactable);
				lastInteractable = button.interactable;
				forceUpdate = false;
			}
		}
		
	}
		 
	/// <summary>
	/// Looks up missing components and gives the AdvancedButton a UI reference. It applies the
	/// normal or disabled look at once. With a collider, it turns the AdvancedButton off until
	/// OnMouseOver re-enables it.
	/// </summary>
	void OnEnable()
	{
		if(GetComponent <Collider2D>())
			collid = GetComponent <Collider2D>();
	
		if (advancedButton == null)
		{
			advancedButton = GetComponent<AdvancedButton>();
			if ((advancedButton != null)&&(advancedButton.ui == null))
			{
				advancedButton.ui = FindObjectOfType<UI>();
			}
		}
		if (advancedButton != null)
		{
			if (advancedButton.ui == null)
			{
				advancedButton.ui = FindObjectOfType<UI>();
			}
			lastInteractable = advancedButton.interactable;
			isDisabled(!advancedButton.interactable);
		}
		if (button == null)
		{
			button = GetComponent<Button>();
		}
		if (button != null)
		{
			lastInteractable = button.interactable;
			isDisabled(!button.interactable);
		}
		
		if ((collid != null)&&(advancedButton != null)&&(advancedButton.enabled))
		{
			advancedButton.enabled = false;
			onBtn = false;
		}
	}
	
	/// <summary>
	/// Re-enables the AdvancedButton only while the left mouse button is held over the collider. If
	/// a press is already in progress, the pressed look is restored.
	/// </summary>
	void OnMouseOver()
	{
		if ((collid != null)&&(advancedButton != null)&&(!advancedButton.enabled)&&(Input.GetMouseButton(0)))
		{
			advancedButton.enabled = true;
			onBtn = true;
			if (pressed)
				switchColors(buttonState.pressed);
		}
	}
	
	/// <summary>
	/// Leaving the collider disables the AdvancedButton again and falls back to the normal or
	/// disabled look.
	/// </summary>
	void OnMouseExit()
	{
		if ((collid != null)&&(advancedButton != null)&&(advancedButton.enabled))
		{
			advancedButton.enabled = false;
			onBtn = false;
			isDisabled(!advancedButton.interactable);
		}
	}
	
	void isDisabled(bool disabled)
	{
		if (!disabled)
		{
			switchColors(buttonState.normal);
		}
		else
		{
			switchColors(buttonState.disabled);
		}
	}
	
	public void OnPointerEnter(PointerEventData eventData) 
	{
		// Collider-gated buttons ignore pointer events until OnMouseOver has switched them on.
		if ((collid != null)&&(advancedButton != null)&&(!advancedButton.enabled)&&(!onBtn))
			return;

		if ((advancedButton != null && advancedButton.interactable) || (button != null && button.interactable))
		{
			if (pressed)
				switchColors(buttonState.pressed);
			else
				switchColors(buttonState.highlighted);
		}
	}
	
	public void OnPointerDown(PointerEventData eventData) 
	{
		// Pressed is recorded before the gate, so OnMouseOver and OnPointerEnter can still show
		// the pressed look once the button becomes active.
		pressed = true;

		if ((collid != null)&&(advancedButton != null)&&(!advancedButton.enabled)&&(!onBtn))
			return;

		if ((advancedButton != null && advancedButton.interactable) || (button != null && button.interactable))
		{
			switchColors(buttonState.pressed);
			if (needBubble)
			{
				if (bubblesFx == null)
					bubblesFx = FindObjectOfType<ButtonBubble>();
				
				if (bubblesFx != null)
				{
					ElementsChildColors elementBubble = null;
					// on recherche l'element "foreground"
					foreach (ElementsChildColors element in elements)
					{
						if ((element.GElement != null) && (element.GElement.name == "foreground"))
						{
							elementBubble = element;
						}
					}
					// si etant pas trouvé, on prend l'element 0
					if (elementBubble == null)
					{
						elementBubble = elements[0];
					}
					// The newest touch is taken as the one that pressed. With no touches this is
					// -1, and Click returns before using it.
					int touchID = Input.touchCount - 1;
					
					// The bubble is parented under the mask's transform, which must be assigned
					// when needBubble is set.
					bubblesFx.Click(mask.transform, elementBubble, touchID);
				}
			}
		}
	}

	public void OnPointerExit(PointerEventData eventData) 
	{
		if ((collid != null)&&(advancedButton != null)&&(!advancedButton.enabled)&&(!onBtn))
			return;
		if (advancedButton != null)
		{
			isDisabled(!advancedButton.interactable);
		}
		if (button != null)
		{
			isDisabled(!button.interactable);
		}
	}
	
	public void OnPointerUp(PointerEventData eventData) 
	{
		pressed = false;
		if ((collid != null)&&(advancedButton != null)&&(!advancedButton.enabled)&&(!onBtn))
			return;
		if (advancedButton != null)
		{
			isDisabled(!advancedButton.interactable);
		}
		if (button != null)
		{
			isDisabled(!button.interactable);
		}
	}
	
	/// <summary>
	/// Applies one state to every affected element. The graphic takes the state colour, and the
	/// outline takes the same colour as its effect colour. Highlighted and pressed change sprites
	/// only when NormalSprite is set, falling back to it when their own sprite is missing. Normal
	/// and disabled swap whenever their own sprite is set.
	/// </summary>
	public void switchColors(buttonState state)
	{
		if (elements == null)
			return;

		if (stayActif)
		{
			foreach (ElementsChildColors element in elements)
			{
				if (element.Affected)
				{
					if (element.GElement != null)
						element.GElement.color = element.PressedColor;
					
					if (element.OElement != null)
						element.OElement.effectColor = element.PressedColor;
				}
			}
			return;
		}
		
		foreach (ElementsChildColors element in elements)
		{
			if (element.Affected)
			{
				switch (state) 
				{
				case buttonState.normal:
					if (element.GElement != null)
					{
						element.GElement.color = element.NormalColor;
						if (element.NormalSprite != null)
						{
							element.GElement.GetComponent<Image>().sprite = element.NormalSprite;
						}
					}
					if (element.OElement != null)
						element.OElement.effectColor = element.NormalColor;
					break;
				case buttonState.highlighted:
					if (element.GElement != null)
					{
						element.GElement.color = element.HighlightedColor;
						if (element.NormalSprite != null)
						{
							if (element.HighlightedSprite != null)
							{
								element.GElement.GetComponent<Image>().sprite = element.HighlightedSprite;
							}
							else
							{
								element.GElement.GetComponent<Image>().sprite = element.NormalSprite;
							}
						}
					}
					if (element.OElement != null)
						element.OElement.effectColor = element.HighlightedColor;
					break;
				case buttonState.pressed:
					if (element.GElement != null)
					{
						element.GElement.color = element.PressedColor;
						if (element.NormalSprite != null)
						{
							if (element.PressedSprite != null)
							{
								element.GElement.GetComponent<Image>().sprite = element.PressedSprite;
							}
							else
							{
								element.GElement.GetComponent<Image>().sprite = element.NormalSprite;
							}
						}
					}
					if (element.OElement != null)
						element.OElement.effectColor = element.PressedColor;
					break;
				case buttonState.disabled:
					if (element.GElement != null)
					{
						element.GElement.color = element.DisabledColor;
						if (element.DisabledSprite != null)
						{
							element.GElement.GetComponent<Image>().sprite = element.DisabledSprite;
						}
					}
					if (element.OElement != null)
						element.OElement.effectColor = element.DisabledColor;
					break;
				default:
					break;
				}
			}
		}
	}
	
	
}
