/*
 * Fades the assigned image to transparent over 1.5 seconds, then destroys its own object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TapWrong : MonoBehaviour
{
    public Image tapWrong;
    // Start is called before the first frame update
    void Start()
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(tapWrong.DOFade(0, 1.5f));
        sequence.AppendCallback(DestroySelf);
        sequence.Play();
    }

    void DestroySelf()
    {
        Destroy(gameObject);
    }
}
