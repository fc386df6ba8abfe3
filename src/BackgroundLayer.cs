/*
 * Builds one horizontally tiled strip of background sprites, with an optional gradient and solid
 * fill beneath it, and scrolls them. BackgroundManager.AddLayer calls Initialise once to create
 * the sprites as children of the manager. The manager then calls LateUpdate every frame, which
 * reads the manager's DeltaPos and LeftMargin to move the sprites and recycle them. The sprites
 * list is shared state: GetRightMostPoint scans it both when laying out new sprites and when
 * wrapping old ones.
 */
using UnityEngine;
using System.Collections.Generic;
using GarviRio.Sprite;
using System.Linq;

public class BackgroundLayer
{
    public float scale = 1.0f;
    public float horizon = 0.0f;
    public float depth = 1.0f;
    public Vector2 scrollRatio = new Vector2( 0.0f, 0.0f );

    public List<string> spriteNames = new List<string>();
    public string gradientName = "";
    public string solidName = "";

    private List<WorldSprite> sprites = new List<WorldSprite>();
    private WorldSprite gradient;

    /// <summary>
    /// Returns the largest right edge (centre x plus half width) among the sprites, so that a new
    /// sprite can be butted against it. With no sprites it returns -20, so a first sprite of width
    /// 10 sits at x = -15 and spans -20 to -10.
    /// </summary>
    private float GetRightMostPoint()
    {
        if( sprites.Count == 0 ) {
            return -20.0f;
        }

        return sprites.OrderBy( i => i.transform.localPosition.x + ( i.size.x / 2.0f ) ).Select( i => i.transform.localPosition.x + ( i.size.x / 2.0f ) ).Last();
    }

    public void Initialise( BackgroundManager backgroundManager )
    {
        // Add props.
        foreach( var spriteName in spriteNames ) {
            var g = new GameObject( spriteName, typeof( WorldSprite ) );
            var s = g.GetComponent<WorldSprite>();

            g.transform.parent = backgroundManager.transform;
            g.layer = LayerMask.NameToLayer( "Background" );

            s.spriteName = spriteName;
            s.scale = scale;
            s.uvPaddingPixels = 1;

            if( scale <= 0.0f ) {
                s.maintainAspectRatio = false;
            }

            s.Create();

            // Each sprite goes just right of those already placed, with its bottom edge on the
            // horizon, so the strip grows left to right in list order.
            g.transform.localPosition = new Vector3( GetRightMostPoint() + ( s.size.x / 2.0f ), horizon + ( s.size.y / 2.0f ), depth );

            sprites.Add( s );
        }

        if( !string.IsNullOrEmpty( gradientName ) ) {
            var g = new GameObject( gradientName, typeof( WorldSprite ) );
            gradient = g.GetComponent<WorldSprite>();

            g.transform.parent = backgroundManager.transform;
            g.layer = LayerMask.NameToLayer( "Background" );

            gradient.spriteName = gradientName;
            gradient.maintainAspectRatio = false;
            gradient.scale = -1.0f;
            gradient.size = new Vector2( backgroundManager.Width, 10.0f * scale );
            gradient.uvPaddingPixels = 2;

            gradient.Create();

            // Puts the gradient's top edge 0.1 above the horizon so it overlaps the base of the
            // sprites, and sets it 0.2 further along z than the sprites.
            g.transform.localPosition = new Vector3( 0.0f, horizon - ( gradient.size.y / 2.0f ) + 0.1f, depth + 0.2f );

            if( !string.IsNullOrEmpty( solidName ) ) {
                var gs = new GameObject( gradientName + "_solid", typeof( WorldSprite ) );

                gs.transform.parent = g.transform;
                var s = gs.GetComponent<WorldSprite>();

                gs.layer = LayerMask.NameToLayer( "Background" );

                s.spriteName = solidName;
                s.maintainAspectRatio = false;
                s.scale = -1.0f;
                s.size = new Vector2( backgroundManager.Width, 20.0f * scale );
                s.uvPaddingPixels = 1;

                s.Create();

                // This position is local to the gradient: the solid's top edge sits 0.1 above the
                // gradient's bottom edge, so the two overlap with no gap.
                s.transform.localPosition = new Vector3( 0.0f, -( s.size.y / 2.0f + gradient.size.y / 2.0f ) + 0.1f, depth - 0.1f );
            }
        }
    }

    public void LateUpdate( BackgroundManager backgroundManager )
    {
        var deltaPos = backgroundManager.DeltaPos;
        var deltaScaled = new Vector3( scrollRatio.x * deltaPos.x, scrollRatio.y * deltaPos.y, 0.0f );

        // Every sprite is shifted before any wrapping, so GetRightMostPoint in the next loop sees
        // this frame's positions.
        foreach( var s in sprites ) {
            s.transform.localPosition = s.transform.localPosition - deltaScaled;
        }

        foreach( var s in sprites ) {
            var pos = s.transform.localPosition;
            var width = s.size.x;

            // Loop the background altogether when possible.
            if( pos.x < backgroundManager.LeftMargin - width / 2.0f ) {
                // A sprite wraps once its right edge has passed the view's left margin, and it
                // moves behind the current rightmost sprite. For example, a rightmost edge at 20
                // and a width of 10 give x = 25.
                pos.x = GetRightMostPoint() + width / 2.0f;
            }

            s.transform.localPosition = pos;
        }

        // The gradient spans the full view width, so it follows only vertical scrolling.
        if( gradient != null ) {
            var gPos = gradient.transform.localPosition;
            gPos.y -= deltaScaled.y;
            gradient.transform.localPosition = gPos;
        }
    }
}
