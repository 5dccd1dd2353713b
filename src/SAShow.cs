/*
 * Shows a target object, optionally fading the alpha of its CanvasGroup or first SpriteRenderer
 * from 0 to 1 with cubic ease-in-out over the configured fade-in time. The constructor classifies
 * the target once as UI or sprite. Start activates the target and picks the fade path from those
 * flags. Tick decides whether the script waits for the fade, FastForward jumps to full alpha, and
 * Revert hides the target at alpha 0.
 */
using Uween;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SAShowMetadata
{
    public bool WaitForTween = false;
    /// <summary>
    /// Fading is on by default, unlike SAHide, where it is off.
    /// </summary>
    public bool FadeIn = true;
}

public class SAShow : ScriptActionBase
{
    public SAShowMetadata Metadata;
    public bool IsGUI;
    public bool IsSpriteRenderer;
    public TweenVec1 Tween;
    public bool TweenFinished;

    public SAShow(ScriptActionConfig cfg) : base(cfg)
    {
        // As in the wait actions, null or empty metadata gives the defaults.
        if (cfg.Metadata != null && cfg.Metadata.Length > 0)
        {
            Metadata = JsonUtility.FromJson<SAShowMetadata>(cfg.Metadata);
        }
        else
        {
            Metadata = new SAShowMetadata();
        }
        if(Config.Target != null)
        {
            // UI targets are detected by their RectTransform; the sprite lookup runs only for the
            // rest.
            IsGUI = Config.Target.GetComponent<RectTransform>() != null;
            if(!IsGUI)
            {
                IsSpriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target) != null;
            }
        }
    }

    public override void Start()
    {   
        TweenFinished = false;
        // Activation comes before the fade, so the tween animates an object that is already
        // visible.
        Config.Target?.SetActive(true);
        if(Config.Target != null && Metadata.FadeIn)
        {
            GameObject go = Config.Target;
            if(IsGUI)
            {
                CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();
                if(canvasGroup == null)
                {
                    canvasGroup = go.AddComponent<CanvasGroup>();
                }
                // Alpha starts at 0 so the fade always begins from invisible, whatever value the
                // group held before.
                canvasGroup.alpha = 0;
                Tween = TweenCGA.Add(go, CalvinorFadeConfig.THIS.FadeInTime, 1).EaseInOutCubic().Then(() => 
                {
                    TweenFinished = true;
                });
            }
            else if(IsSpriteRenderer)
            {
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(go);
                // The same reset to alpha 0 happens before the renderer's object is tweened up to
                // 1.
                Color c = spriteRenderer.color;
                c.a = 0;
                spriteRenderer.color = c;
                Tween = TweenSRA.Add(spriteRenderer.gameObject, CalvinorFadeConfig.THIS.FadeInTime, 1).EaseInOutCubic().Then(() =>
                {
                    TweenFinished = true;
                });
            }
        }
    }

	public override bool Tick() 
	{        
        if(Tween == null)
        {
            // No fade was started, so there is nothing to wait for.
            return false;
        }
        // With WaitForTween false, the script moves on while the fade keeps running.
        if(!Metadata.WaitForTween)
        {
            return false;
        }
        return !TweenFinished;
    }

    public override void FastForward()
    {
        Config.Target?.SetActive(true);
        if(Config.Target != null)
        {
            if(IsGUI)
            {
                CanvasGroup canvasGroup = Config.Target.GetComponent<CanvasGroup>();
                if(canvasGroup != null)
                {
                    canvasGroup.alpha = 1;
                }
            }
            else
            {
                // Unlike Start, this branch does not check IsSpriteRenderer; any non-UI target
                // with a SpriteRenderer below it is set to alpha 1.
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target);
                if(spriteRenderer != null)
                {
                    Color c = spriteRenderer.color;
                    c.a = 1;
                    spriteRenderer.color = c;
                }
            }
        }
    }

    public override void Revert()
    {
        Config.Target?.SetActive(false);
        if(Config.Target != null)
        {
            if(Tween != null)
            {
                // The tween is destroyed before alpha is reset, so an unfinished fade cannot raise
                // alpha again afterward.
                GameObject.Destroy(Tween);
                Tween = null;
            }
            if(IsGUI)
            {
                CanvasGroup canvasGroup = Config.Target.GetComponent<CanvasGroup>();
                if(canvasGroup != null)
                {
                    canvasGroup.alpha = 0;
                }
            }
            else
            {
                SpriteRenderer spriteRenderer = UFind.FirstAll<SpriteRenderer>(Config.Target);
                if(spriteRenderer != null)
                {
                    Color c = spriteRenderer.color;
                    c.a = 0;
                    spriteRenderer.color = c;
                }
            }
        }
    }
}
