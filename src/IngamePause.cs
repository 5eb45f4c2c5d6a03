/*
 * Enable shows the pause holder at its parent's origin and the bar one unit below it.
 */
using UnityEngine;

public class IngamePause : MonoBehaviour
{
    public GameObject holder;
    public GameObject bar;

    public void Enable()
    {
        holder.SetActive(true);
        bar.SetActive(true);

        holder.transform.localPosition = Vector3.zero;
        bar.transform.localPosition = new Vector3(0 , -1,0);
    }
}
