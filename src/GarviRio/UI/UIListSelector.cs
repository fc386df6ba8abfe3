using System.Collections.Generic;

using GarviRio;

using UnityEngine;

namespace GarviRio.UI
{
/// <summary>
/// Steps through a list one item at a time with its child buttons "PreviousItem" and "NextItem"
/// (wrapping at the ends), and raises OnNewItemGenerated for each item it comes to; the handler
/// builds what is shown.
/// </summary>
public class UIListSelector : UIElement
{
    public delegate void ListSelectorHandler(object listItem, ListSelectorEventArgs e);

    public class ListSelectorEventArgs
    {
        public int listItemIndex;
        public object listItem;
    }

    public event ListSelectorHandler OnNewItemGenerated;

    private List<object> items;
    private int itemIndex;

    /// <summary>
    /// Keeps the list and raises OnNewItemGenerated for the item at initialIndex at once, wrapping
    /// an index past the end into the list as Previous/Next do.
    /// </summary>
    public void CreateItemList(List<object> items, int initialIndex)
    {
        this.items = items;
        GenerateItem(initialIndex);
    }

    public override void ProcessMessage(UIElement sender, string message)
    {
        if (message == "OnButtonPressed" &&
            items != null &&
            items.Count > 0)
        {
            if (sender.transform == transform.FindChild("PreviousItem"))
            {
                GenerateItem((itemIndex + items.Count - 1) % items.Count);
                return;
            }
            if (sender.transform == transform.FindChild("NextItem"))
            {
                GenerateItem((itemIndex + 1) % items.Count);
                return;
            }
        }
        base.ProcessMessage(sender, message);
    }

    private void GenerateItem(int index)
    {
        itemIndex = index;
        if (items.Count == 0)
        {
            return;
        }
        itemIndex = index % items.Count;
        if (OnNewItemGenerated != null)
        {
            ListSelectorEventArgs e = new ListSelectorEventArgs();
            e.listItemIndex = itemIndex;
            e.listItem = items[itemIndex];
            OnNewItemGenerated(e.listItem, e);
        }
    }
};
};
