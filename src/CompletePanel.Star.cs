using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class CompletePanel : MonoBehaviour
{
    // Brings in the earned big stars one after another from the state Start leaves them in, and
    // blocks touch until UnblockTouch frees it. Each star that lands is ready for rays.
    void ShowStar()
    {
        blockTouch = true;
        StartCoroutine(UnblockTouch());

        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < starCount; i++)
        {
            GameObject star = bigStars[i];
            sequence.AppendCallback(() =>
            {
                star.SetActive(true);
                starIndex++;
            });
            sequence.Append(star.transform.DOScale(1f, 0.25f));
            sequence.Join(star.GetComponent<Image>().DOFade(1f, 0.25f));
            sequence.Join(star.transform.DOLocalMoveY(star.transform.localPosition.y - 25, 0.25f));
            sequence.AppendCallback(ReadyForRay);
        }
        sequence.Play();
    }

    // A ray on star i: it grows and fades, then RemoveSelf takes it away and waits for the next.
    void MakeStarRay(int i)
    {
        GameObject ray = GameManager.Instance.DynamicLoadSprite("StarRay", bigStars[i].transform);
        ray.transform.localScale = Vector3.zero;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(ray.transform.DOScale(1f, 0.5f));
        sequence.Append(ray.GetComponent<Image>().DOFade(0f, 0.5f));
        sequence.AppendCallback(() => RemoveSelf(ray, i));
        sequence.Play();
    }
}
