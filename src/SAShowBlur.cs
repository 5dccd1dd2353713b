/*
 * Fades a blur overlay in. Start saves the image's active state, size and color, forces it active,
 * and resets it to size 0 and white. Each Tick then interpolates over ShowTime toward the
 * configured blur size and color. Unlike the hide action, it leaves the image active at the end,
 * and Revert restores the saved values.
 */
using UnityEngine;

public class SAShowBlurMetadata
{
	public CalvinorBlurImage BlurImage;
}

public class SAShowBlur : ScriptActionBase
{
    public SAShowBlurMetadata Metadata = new SAShowBlurMetadata();

	float time;
	float blurSizeCurr;
	float blurSizeTarget;
	Color blurColorCurr;
	Color blurColorTarget;

	bool origActive;
	float origBlurSize;
	Color origBlurColor;

    public SAShowBlur() : base(null)
    {
		// Without a config, the image is found as the object named "Blur Image" rather than under
		// a target.
		Metadata.BlurImage = UFind.FirstAll("Blur Image")?.GetComponent<CalvinorBlurImage>();
    }

    public SAShowBlur(ScriptActionConfig cfg) : base(cfg)
    {
		if(cfg.Target != null)
		{
			Metadata.BlurImage = UFind.FirstAll<CalvinorBlurImage>(cfg.Target);
		}
    }

    public override void Start()
    {
		origActive = Metadata.BlurImage.gameObject.activeSelf;
		Metadata.BlurImage.gameObject.SetActive(true);
        
		origBlurSize = Metadata.BlurImage.GetBlurSize();
		blurSizeCurr = 0.0f;
		Metadata.BlurImage.SetBlurSize(blurSizeCurr);

		origBlurColor = Metadata.BlurImage.GetBlurColor();
		blurColorCurr = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Metadata.BlurImage.SetBlurColor(blurColorCurr);

		time = CalvinorBlurConfig.THIS.ShowTime;
		blurSizeTarget = CalvinorBlurConfig.THIS.Blur;
		blurColorTarget = CalvinorBlurConfig.THIS.Color;
    }

    public override bool Tick()
    {
		time = time - Time.deltaTime;
		if(time < 0)
		{
			// Clamping at 0 lets the last Tick reach the configured values exactly.
			time = 0;
		}
		// Example: ShowTime 1, Blur 4 and 0.75 s remaining give Lerp(4, 0, 0.75) = 1, so the blur
		// grows from 0 toward 4.
		blurSizeCurr = Mathf.Lerp(blurSizeTarget, 0, time / CalvinorBlurConfig.THIS.ShowTime);
		Metadata.BlurImage.SetBlurSize(blurSizeCurr);
		blurColorCurr = new Color(
			Mathf.Lerp(blurColorTarget.r, 1, time / CalvinorBlurConfig.THIS.ShowTime), 
			Mathf.Lerp(blurColorTarget.g, 1, time / CalvinorBlurConfig.THIS.ShowTime), 
			Mathf.Lerp(blurColorTarget.b, 1, time / CalvinorBlurConfig.THIS.ShowTime), 
			Mathf.Lerp(blurColorTarget.a, 1, time / CalvinorBlurConfig.THIS.ShowTime));
		Metadata.BlurImage.SetBlurColor(blurColorCurr);
        return (time > 0);
    }

	public override void Revert ()
	{
		Metadata.BlurImage.SetBlurColor(origBlurColor);
        Metadata.BlurImage.SetBlurSize(origBlurSize);
		Metadata.BlurImage.gameObject.SetActive(origActive);
	}
}
