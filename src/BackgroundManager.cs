/*
 * Tracks how far the game camera moves each frame and drives every parallax item and background
 * layer from that movement, using its own orthographic camera to define the visible horizontal
 * range. Update records the camera delta. LateUpdate then hands it to all items first and all
 * layers second, so they move after the game camera has. AddProp and AddLayer build and register
 * new entries.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GarviRio.Sprite;

[RequireComponent( typeof( Camera ) )]
public class BackgroundManager : MonoBehaviour
{
    private static BackgroundManager _instance;

    public static BackgroundManager Instance {
        get {
            return _instance;
        }
    }

    public Camera gameCamera;
    private Camera _camera;

    public List<ParallaxItem> items = new List<ParallaxItem>();
    public List<BackgroundLayer> layers = new List<BackgroundLayer>();

    private Vector3 lastPos;
    private Vector3 deltaPos;

    public Vector3 DeltaPos {
        get {
            return deltaPos;
        }
    }

    /// <summary>
    /// The margins lie half the orthographic view width either side of centre. With
    /// orthographicSize 5 and aspect 16/9 they are about ±8.89, and Width is about 17.78.
    /// </summary>
    public float LeftMargin {
        get {
            return -_camera.orthographicSize * _camera.aspect;
        }
    }

    public float RightMargin {
        get {
            return _camera.orthographicSize * _camera.aspect;
        }
    }

    public float Width {
        get {
            return RightMargin - LeftMargin;
        }
    }

    /// <summary>
    /// Returns the largest right edge among the items of the given group. The group must contain at
    /// least one item, because Last throws on an empty sequence.
    /// </summary>
    public float GetRightMostPointForGroup( string groupName )
    {
        return items.Where( i => ( i.group == groupName ) ).OrderBy( i => i.transform.localPosition.x + ( i.Width / 2.0f ) ).Select( i => i.transform.localPosition.x + ( i.Width / 2.0f ) ).Last();
    }

    private void Awake()
    {
        // The most recently awoken manager becomes the static instance.
        _instance = this;
        _camera = GetComponent<Camera>();

        lastPos = transform.position;
        deltaPos = Vector3.zero;
    }

    private void Start()
    {
    }

    private void Update()
    {
        deltaPos = gameCamera.transform.position - lastPos;
        lastPos = gameCamera.transform.position;
    }

    private void LateUpdate()
    {
        foreach( var item in items ) {
            item.LateUpdateCustom( this );
        }

        foreach( var layer in layers ) {
            layer.LateUpdate( this );
        }
    }

    public void AddProp( BackgroundItem prop )
    {
        var g = new GameObject( prop.spriteName, typeof( WorldSprite ), typeof( ParallaxItem ) );
        var sprite = g.GetComponent<WorldSprite>();
        var item = g.GetComponent<ParallaxItem>();

        // The position is set before parenting, so prop.pos is read as a world-space position.
        g.transform.position = prop.pos;
        g.transform.parent = transform;
        g.layer = LayerMask.NameToLayer( "Background" );

        sprite.spriteName = prop.spriteName;
        sprite.scale = prop.scale;

        if( prop.scale <= 0.0f ) {
            sprite.maintainAspectRatio = false;
        }

        sprite.size = prop.size;
        sprite.Create();

        item.scrollRatio = prop.scrollRatio;
        item.group = prop.group;

        items.Add( item );

        // Width, which ParallaxItem uses for wrapping, is read from the sprite's size after
        // Create.
        item.Width = sprite.size.x;
    }

    public void AddLayer( BackgroundLayer layer )
    {
        layer.Initialise( this );
        layers.Add( layer );
    }
}
