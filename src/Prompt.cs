/*
 * Per-prompt data read by PromptManager, which also sets visible.
 */
using UnityEngine;

public class Prompt : MonoBehaviour {
    public string animationName;
    public bool visible;
    public float animationSpeed = 2.0f;
}
