/*
 * Tutorial hint for item usage. While enabled, it plays its animation and shows the amount copied
 * from realAmountLabel, and FadeIn and FadeOut drive the click indicator's alpha pulse.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemUsageTutorial : MonoBehaviour
{
    public AlphaPulseMeshRenderer clickAlphaController;
    public StringLabel amount;
	public Animation _animation;
    public StringLabel realAmountLabel;

    public void OnEnable()
    {
		_animation.Play();
        // Copied on every enable, so it shows realAmountLabel's text at that moment rather than
        // any later change.
        amount.UpdateText(realAmountLabel.display.text);
     }

	void OnDisable()
	{
		_animation.Stop();
	}

    public void Enable()
    {
        this.gameObject.SetActive(true);
    }

    public void Disable()
    {
        this.gameObject.SetActive(false);
    }

    public void FadeIn()
    {
        clickAlphaController.SetParams(false, false, 0.5f);
        clickAlphaController.ChangeState(AlphaPulse.AnimState.FadeIn);
    }

    public void FadeOut()
    {
        clickAlphaController.SetParams(false,false,0.5f);
        clickAlphaController.ChangeState(AlphaPulse.AnimState.FadeOut);
    }
}
