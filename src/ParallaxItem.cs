/*
 * Moves a background object against the game camera's per-frame motion, scaled by scrollRatio, and
 * wraps it back to the right once it leaves the view on the left. BackgroundManager calls
 * LateUpdateCustom every frame, and AddProp builds items from BackgroundItem settings.
 */
using UnityEngine;

public class ParallaxItem : MonoBehaviour
{
    public float depth = 1.0f;
    public Vector2 scrollRatio = new Vector2( 0.0f, 0.0f );
    public float Width;
    public bool wrapX = true;
    public string group = string.Empty;

    private void Awake()
    {
        var p = transform.localPosition;
        p.z = depth;
        transform.localPosition = p;
    }

    public void LateUpdateCustom( BackgroundManager backgroundManager )
    {
        var p = transform.localPosition;
        var d = backgroundManager.DeltaPos;

        p.x -= scrollRatio.x * d.x;
        p.y -= scrollRatio.y * d.y;

        if( wrapX ) {
            // Loop the background altogether when possible.
            if( p.x < backgroundManager.LeftMargin - Width / 2.0f ) {
                // Wrapping starts once the right edge passes the left margin. With LeftMargin
                // -8.89 and Width 4 that means x below -10.89. An ungrouped item then reappears at
                // 10.89, just off the right edge, while a grouped item follows its group's
                // rightmost member.
                if( !string.IsNullOrEmpty( group ) ) {
                    p.x = backgroundManager.GetRightMostPointForGroup( group ) + Width / 2.0f;
                } else {
                    p.x = backgroundManager.RightMargin + ( Width / 2.0f );
                }
            }
        }

        transform.localPosition = p;
    }
}

public class BackgroundItem
{
    public string spriteName;
    public Vector3 pos;
    public Vector2 scrollRatio;
    /// <summary>
    /// The default scale of -1 makes AddProp turn off maintainAspectRatio on the sprite.
    /// </summary>
    public float scale = -1.0f;
    public string group = string.Empty;

    public Vector2 size = Vector2.zero;

    public BackgroundItem()
    {
    }
}
