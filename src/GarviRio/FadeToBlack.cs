/*
 * Draws a full-screen black overlay whose opacity is animated to fade the screen out and back in,
 * cycling through the states In, FadingOut, Out and FadingIn. FadeOut and FadeIn start a fade only
 * from a settled state. Update then steps the alpha each frame and settles the state at the end,
 * raising an event at each start and each finish. The alpha is held both in overlayColor and in a
 * small texture, which OnGUI stretches over the screen in every state except In.
 */
using UnityEngine;
using System;
using System.Linq;

namespace GarviRio
{
    public class FadeToBlack : MonoBehaviour
    {
        [SerializeField]
        private FadeState startState = FadeState.In;

        public Color testColor;

        private Texture2D overlayTexture;

        private Color overlayColor;

        private GUIStyle overlayStyle = new GUIStyle();

        private FadeState state = FadeState.In;

        /// <summary>
        /// A lower GUI depth draws on top, so this keeps the overlay above other OnGUI content.
        /// </summary>
        private int overlayDepth = -1000;

        private float fadeTime = 0.5f;

        private int texSize = 64;

        private static FadeToBlack instance;

        /// <summary>
        /// Occurs when fade to black out starts.
        /// </summary>
        public event EventHandler<EventArgs> OnFadingOut;

        /// <summary>
        /// Occurs when fade to black is completely out.
        /// </summary>
        public event EventHandler<EventArgs> OnOut;

        /// <summary>
        /// Occurs when fade to black in starts.
        /// </summary>
        public event EventHandler<EventArgs> OnFadingIn;

        /// <summary>
        /// Occurs when fade to black is completely in.
        /// </summary>
        public event EventHandler<EventArgs> OnIn;

        public static FadeToBlack Instance {
            get {
                return instance;
            }
        }

        enum FadeState
        {
            FadingOut,
            Out,

            FadingIn,
            In
        }

        private void Awake()
        {
            instance = this;

            overlayTexture = new Texture2D( texSize, texSize, TextureFormat.RGBA32, false );
            overlayStyle.normal.background = overlayTexture;

            // The starting alpha matches startState: clear when it is In and opaque otherwise. A
            // start in FadingOut therefore settles to Out on the first Update, and a start in
            // FadingIn fades from fully black.
            if( startState == FadeState.In ) {
                SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
            } else {
                SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, 1.0f ) );
            }

            this.state = startState;
        }

        private void OnDestroy()
        {
            Destroy( overlayTexture );
        }

        private void Update()
        {
            if( state == FadeState.FadingOut ) {
                // Alpha moves at 1/fadeTime per second, which is 2 per second by default, so a
                // fade lasts 0.5 s of clamped time.
                var newFade = overlayColor.a + ( 1.0f / fadeTime ) * ClampedDeltaTime;

                // On reaching full opacity the alpha is pinned to exactly 1 before the state
                // switches to Out and OnOut is raised.
                if( newFade >= 1.0f ) {
                    SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, 1.0f ) );
                    state = FadeState.Out;

                    if( OnOut != null ) {
                        OnOut( this, EventArgs.Empty );
                    }
                } else {
                    SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, newFade ) );
                }
            } else if( state == FadeState.FadingIn ) {
                var newFade = overlayColor.a - ( 1.0f / fadeTime ) * ClampedDeltaTime;

                if( newFade <= 0.0f ) {
                    SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
                    state = FadeState.In;

                    if( OnIn != null ) {
                        OnIn( this, EventArgs.Empty );
                    }
                } else {
                    SetOverlayColor( new Color( 0.0f, 0.0f, 0.0f, newFade ) );
                }
            }
        }

        /// <summary>
        /// Clamps the frame time to between 1/60 and 1/15 s. At the default rate each frame then
        /// moves the alpha by at least 1/30 and at most 2/15, so a full fade takes between 8 and 30
        /// frames.
        /// </summary>
        private float ClampedDeltaTime {
            get {
                return Mathf.Clamp( Time.deltaTime, 1.0f / 60.0f, 1.0f / 15.0f );
            }
        }

        private void OnGUI()
        {
            if( state != FadeState.In ) {
                GUI.depth = overlayDepth;
                GUI.Label( new Rect( 0, 0, Screen.width, Screen.height ), overlayTexture, overlayStyle );
            }
        }

        /// <summary>
        /// Initiate the fade out process if possible.
        /// </summary>
        public void FadeOut()
        {
            // Ignored unless fully faded in, so calls made during a fade or while faded out do
            // nothing.
            if( state == FadeState.In ) {
                state = FadeState.FadingOut;

                if( OnFadingOut != null ) {
                    OnFadingOut( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Initiate the fade in process if possible.
        /// </summary>
        public void FadeIn()
        {
            // Ignored unless fully faded out.
            if( state == FadeState.Out ) {
                state = FadeState.FadingIn;

                if( OnFadingIn != null ) {
                    OnFadingIn( this, EventArgs.Empty );
                }
            }
        }

        /// <summary>
        /// Sets the overlay color.
        /// </summary>
        /// <param name="newColor">New color.</param>
        private void SetOverlayColor( Color newColor )
        {
            // Refills all 64 × 64 pixels with the one colour and uploads them with Apply. This
            // happens on every frame of a fade.
            var pixels = Enumerable.Repeat( newColor, texSize * texSize ).ToArray();

            testColor = newColor;
            overlayColor = newColor;

            overlayTexture.SetPixels( pixels );
            overlayTexture.Apply();
        }
    }
}
