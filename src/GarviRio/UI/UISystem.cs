using System.Collections.Generic;

using GarviRio;
using GarviRio.Font;

using UnityEngine;

namespace GarviRio.UI
{
/// <summary>
/// One on each scene's UI root. Finds the UIElements below it by GameObject name, loads their fonts
/// and initialises them, shows initialBaseElement, and each frame hands new touches to the shown
/// elements (only to the ModalDialog while one is set) and updates the shown elements.
/// </summary>
public class UISystem : MonoBehaviour
{
    public UIElement initialBaseElement;

    private static UISystem instance;
    public static UISystem Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Receives the messages of the ModalDialog's buttons.
    /// </summary>
    public UIController ModalListner { get; set; }

    /// <summary>
    /// While set, only this dialog and the elements below it get input.
    /// </summary>
    public UIController ModalDialog { get; set; }

    private Dictionary<string, UIElement> elements;
    private UIElement currentElement;

    protected void Awake()
    {
        instance = this;
        InputManager.Initialise();
    }

    protected void Start()
    {
        RefreshChildren();

        UIElement[] allElements = GetComponentsInChildren<UIElement>();
        foreach (UIElement element in allElements)
        {
            if (!string.IsNullOrEmpty(element.fontName))
            {
                FontManager.Instance.LoadFont(element.fontName, FontManager.Importer.ShoeBox);
            }
        }
        foreach (UIElement element in allElements)
        {
            element.InitUI();
        }

        if (initialBaseElement != null)
        {
            currentElement = initialBaseElement;
            currentElement.Show();
        }
    }

    protected void Update()
    {
        // Looked up every frame, so clones made since are included.
        UIElement[] allElements = GetComponentsInChildren<UIElement>();

        // Input
        for (int i = 0; i < InputManager.touchCount; ++i)
        {
            InputManager.Touch touch = InputManager.GetTouch(i);
            if (touch == null ||
                touch.phase != TouchPhase.Began)
            {
                continue;
            }
            foreach (UIElement element in allElements)
            {
                if (element.IsHidden ||
                    !element.AllowInput ||
                    (ModalDialog != null && !IsBelow(element.transform, ModalDialog.transform)))
                {
                    continue;
                }
                if (element.ProcessInput(touch))
                {
                    break;
                }
            }
        }

        // Update
        foreach (UIElement element in allElements)
        {
            // Elements destroyed by an earlier update are skipped.
            if (element != null &&
                !element.IsHidden)
            {
                element.UpdateUI(Time.deltaTime);
            }
        }
    }

    private static bool IsBelow(Transform t, Transform root)
    {
        for (; t != null; t = t.parent)
        {
            if (t == root)
            {
                return true;
            }
        }
        return false;
    }

    public static UIElement Element(string name)
    {
        return Instance.GetElement(name);
    }

    /// <summary>
    /// Returns null when no element of that name was found.
    /// </summary>
    public UIElement GetElement(string name)
    {
        if (elements == null)
        {
            RefreshChildren();
        }
        UIElement element;
        elements.TryGetValue(name, out element);
        return element;
    }

    /// <summary>
    /// Hides the current screen and shows the named one.
    /// </summary>
    public void NavigateTo(string name)
    {
        if (currentElement != null)
        {
            currentElement.RequestHide();
        }
        currentElement = GetElement(name);
        currentElement.Show();
    }

    /// <summary>
    /// Finds the elements by name again, taking in the ones added since; the first of a name wins.
    /// </summary>
    public void RefreshChildren()
    {
        elements = new Dictionary<string, UIElement>();
        foreach (UIElement element in GetComponentsInChildren<UIElement>())
        {
            if (!elements.ContainsKey(element.name))
            {
                elements.Add(element.name, element);
            }
        }
    }
};
};
