/*
 * Fills this object's Image over three seconds, counted from its first LateUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    float accumulate = 0f;

    private void LateUpdate()
    {
        accumulate += Time.deltaTime;
        gameObject.GetComponent<Image>().fillAmount = accumulate / 3f;
    }
}
