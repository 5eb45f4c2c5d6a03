/*
 * Popup handler that forwards button choices to the SniperAppRater singleton and then hides its
 * object. RateAction maps 0 to skip, 1 to low and 2 to high. LowAction only swaps to the thanks
 * panel, so a low rating is recorded when thanksOK runs.
 */
using UnityEngine;

public class RaterWindow : MonoBehaviour
{
	public GameObject raterWindow;
	public GameObject thanksWindow;
	public static bool show = false;

	void Awake()
	{
		DontDestroyOnLoad(transform);
	}

	public void RateAction(int i)
	{
		// Values other than 0, 1 and 2 do nothing.
		switch(i)
		{
		case 0:
			MIVEFEN.Rater.Standard.StandardRaterBase<SniperAppRater>.Instance.NoAction();
			gameObject.SetActive(false);
			break;
		case 1:
			MIVEFEN.Rater.Standard.StandardRaterBase<SniperAppRater>.Instance.LowAction();
			gameObject.SetActive(false);
			break;
		case 2:
			MIVEFEN.Rater.Standard.StandardRaterBase<SniperAppRater>.Instance.HighAction();
			gameObject.SetActive(false);
			break;
		}
	}
		
	public void Notnow()
	{
		RateAction(0);
		show = false;
	}

	public void LowAction()
	{
		raterWindow.SetActive(false);
		thanksWindow.SetActive(true);
	}
		
	public void thanksOK()
	{
		RateAction(1);
		show = false;
	}
		

	public void HightAction()
	{
		RateAction(2);
		show = false;
	}
}
