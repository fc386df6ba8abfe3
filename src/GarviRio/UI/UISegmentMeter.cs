/*
 * Draws a bar of numSegments sprites, laid out from the element's origin in steps of segmentOffset
 * and lit in proportion to value and secondaryValue out of totalValue. The sprites are built when
 * the element is shown and destroyed when it is hidden. UpdateSprites rebuilds them if they are
 * missing and picks each one's sprite name. SetValue clamps its inputs and redraws at once.
 */
using GarviRio;
using GarviRio.Sprite;
using System.Collections.Generic;
using UnityEngine;

namespace GarviRio.UI
{
public class UISegmentMeter : UIElement
{
    public int value = 0;
    public int secondaryValue = 0;
    public int totalValue;
    public int numSegments = 8;
    public UnityEngine.Vector3 segmentOffset = new UnityEngine.Vector3(0, 1, 0);
    public string spriteNameOn;
    public string spriteNameSecondary;
    public string spriteNameOff;
    public float scale;

    private List<WorldSprite> sprites = null;

    protected override void OnShow()
    {
        InitSprites();
        UpdateSprites();
        base.OnShow();
    }

    protected override void OnHide()
    {
        DestroySprites();
        base.OnHide();
    }

    protected void DestroySprites()
    {
        if (sprites == null)
        {
            return;
        }
        foreach (WorldSprite sprite in sprites)
        {
            GameObject.Destroy(sprite.gameObject);
        }
        sprites = null;
    }

    protected void InitSprites()
    {

        // Destroying first means a repeated call never leaves stale segments under this transform.
        DestroySprites();

        // Create
        sprites = new List<WorldSprite>();
        for (int i = 0; i < numSegments; ++i)
        {
            GameObject spriteObject = new GameObject("Segment" + i.ToString(), new System.Type[] {typeof(WorldSprite)});
            WorldSprite sprite = spriteObject.GetComponent<WorldSprite>();
            spriteObject.transform.parent = this.transform;
            spriteObject.layer = this.gameObject.layer;
            sprites.Add(sprite);
        }
    }

    protected void UpdateSprites()
    {
        if (sprites == null)
        {
            InitSprites();
        }

        // Alignment
        Vector3 position = Vector3.zero;

        // Import
        int numSegmentsOn = Mathf.RoundToInt((float)value / (float)totalValue * numSegments);
        // Both counts map values to whole segments by rounding. Value 5 of 10 with 8 segments
        // gives round(4.0) = 4 lit segments, and value 3 of 8 gives 3.
        int numSegmentsOnSecondary = Mathf.RoundToInt((float)secondaryValue / (float)totalValue * numSegments);

        // Update Sprites
        for (int i = 0; i < sprites.Count; ++i)
        {
            WorldSprite sprite = sprites[i];
            string spriteName = spriteNameOff;

            if (i < numSegmentsOnSecondary &&
                !string.IsNullOrEmpty(spriteNameSecondary))
            {
                spriteName = spriteNameSecondary;
            }
            // Primary is checked after secondary, so it wins on shared indices. The secondary
            // sprite shows only on segments between the two counts.
            if (i < numSegmentsOn)
            {
                spriteName = spriteNameOn;
            }
            // Every segment's sprite is recreated on each update, so changes to the sprite names
            // or scale take effect on the next redraw.
            sprite.scale = scale;
            sprite.Create(spriteName);
            sprite.transform.localPosition = position;

            position += segmentOffset;
        }
    }

    public void SetValue(int newValue, int newSecondaryValue, int newTotalValue)
    {
        totalValue = Mathf.Max(newTotalValue, 0);
        secondaryValue = Mathf.Max(newSecondaryValue, 0);
        // value is clamped to the range 0 to totalValue, but secondaryValue only has a floor of 0.
        value = Mathf.Clamp(newValue, 0, totalValue);
        UpdateSprites();
    }
};
};
