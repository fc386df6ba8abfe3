/*
 * A UIElement that adds no behaviour; InitUI only defers to the base.
 */
using GarviRio;

using UnityEngine;

namespace GarviRio.UI
{
public class UIFrame : UIElement
{
    public override void InitUI()
    {
        base.InitUI();
    }
};
};
