/*
 * Creates the scene's GameObjects in code: plain objects, UI objects that carry a RectTransform,
 * and components added to them, each parented under a given transform. Button and ColoredButton
 * build on Ui, while Label, Slider and Blank supply parts that the scene builders attach. Button
 * reads Sounds.Instance, so the Sounds manager must exist before any button is built, which is why
 * the scene loaders call Managers.Create first.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Small helpers that build scene objects the way the editor would: named objects under a parent,
/// UI elements with a RectTransform, buttons with their listeners.
/// </summary>
public static class Build
{
    public static GameObject Obj(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the scene root. Passing false keeps the local
        // position, rotation and scale as they are instead of preserving world placement.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static T Obj<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    public static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // The RectTransform is present from creation, which makes this a UI element. The active
        // flag is applied after parenting, so an inactive screen is already hidden when the caller
        // starts adding to it.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    public static T Ui<T>(string name, Transform parent) where T : Component
    {
        return Ui(name, parent).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text label = Ui<Text>(name, parent);
        label.text = text;
        return label;
    }

    public static AdvancedButton Button(string name, Transform parent, UI ui, params UnityAction[] onClick)
    {
        AdvancedButton button = Ui<AdvancedButton>(name, parent);
        button.ui = ui;
        button.clipSound = Sounds.Instance.sfx_click;
        // Listeners are added in the order given. With no actions the button has no listeners, and
        // the caller adds its own later, as the calendar days and sound buttons do.
        foreach (UnityAction action in onClick)
            button.onClick.AddListener(action);
        return button;
    }

    /// <summary>
    /// A button whose ButtonChangeChilds colours its elements by the button's state.
    /// </summary>
    public static ButtonChangeChilds ColoredButton(string name, Transform parent, UI ui, UnityAction onClick)
    {
        AdvancedButton button = Button(name, parent, ui, onClick);
        ButtonChangeChilds colors = button.gameObject.AddComponent<ButtonChangeChilds>();
        colors.advancedButton = button;
        return colors;
    }

    public static Slider Slider(string name, Transform parent)
    {
        Slider slider = Ui<Slider>(name, parent);
        slider.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 40);
        return slider;
    }

    public static Sprite Blank()
    {
        // Each call makes a new 4x4 texture and a sprite covering all of it, with its pivot at the
        // centre, so every call returns a distinct sprite.
        Texture2D texture = new Texture2D(4, 4);
        return Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }

    public static TextAsset Data(string file)
    {
        string path = Path.Combine(Application.dataPath, file);
        // Returns null when the file is absent under Application.dataPath, which leaves the
        // receiving field empty. A read error on an existing file still throws.
        return File.Exists(path) ? new TextAsset(File.ReadAllText(path)) : null;
    }
}
