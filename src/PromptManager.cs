/*
 * Finds the Prompt components among its children at Awake and shows or hides them by GameObject
 * name. Showing reuses or adds a WorldSprite and starts the prompt's animation. Hiding destroys
 * that WorldSprite and any mesh components at once. Prompt.visible records the state, so a
 * repeated ShowPrompt is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using GarviRio.Sprite;

public class PromptManager : MonoBehaviour
{
    static PromptManager instance;
    
    public static PromptManager Instance
    {
        get
        {
            return instance;
        }
    }
    
    public float spriteScale = -1.0f;
    
    List<Prompt> prompts;
    
    private void Awake()
    {
        // The last PromptManager to run Awake becomes Instance; before any Awake, Instance is
        // null.
        instance = this;
        // Collected once, from active children and this object, so prompts added later are not
        // found.
        prompts = new List<Prompt>(GetComponentsInChildren<Prompt>());
    }
    
    private void Start()
    {
        
    }
    
    private void Update()
    {
        
    }
    
    public void ShowPrompt(string promptName)
    {
        // Matches the first prompt whose GameObject has this name.
        Prompt p = prompts.Find((x) => x.name == promptName);
        
        if(p == null)
        {
            Debug.LogError("Prompt " + promptName + " not found!");
            return;
        }
        
        // Skipping an already visible prompt keeps its animation from restarting.
        if(p.visible == true)
            return;
        
        WorldSprite ws = p.GetComponent<WorldSprite>();
        
        if(!ws)
        {
            ws = p.gameObject.AddComponent<WorldSprite>();
        }
        
        ws.scale = spriteScale;
        ws.PlayAnimation(p.animationName, p.animationSpeed, true);
        
        p.visible = true;
    }
    
    public void HidePrompt(string promptName)
    {
        Prompt p = prompts.Find((x) => x.name == promptName);
        
        if(p == null)
        {
            Debug.LogError("Prompt " + promptName + " not found!");
            return;
        }
        
        p.visible = false;
        
        // Hiding a prompt that has no WorldSprite only clears the visible flag.
        if(p.GetComponent<WorldSprite>())
        {
            // Removed at once, so a ShowPrompt in the same frame builds a new WorldSprite instead
            // of reusing one about to be destroyed.
            DestroyImmediate(p.GetComponent<WorldSprite>());
            DestroyImmediate(p.GetComponent<MeshFilter>());
            DestroyImmediate(p.GetComponent<MeshRenderer>());
        }
    }
    
    public void HideAllPrompts()
    {
        foreach(Prompt prompt in prompts)
        {
            // Hides by name, so if two prompts share a name only the first is ever hidden.
            HidePrompt(prompt.name);
        }
    }
}
