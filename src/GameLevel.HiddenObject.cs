using UnityEngine;
using DG.Tweening;

public partial class GameLevel : MonoBehaviour {
	// A tap on an object whose word is still listed finds it: the word leaves the list, the find
	// effect plays at the object, and the object and its word go after a short animation that ends
	// in DelayTimeAnimationEndTouchEvent.
	private bool ClickHiddenObject(Transform child) {
		string name = child.name;
		if(!_removeMapObjectNames.Contains(name)) {
			return false;
		}

		_removeMapObjectNames.Remove(name);
		_alreadyRemoveObjectNames.Add(name);

		if(hintObject == child.gameObject && hintEffect != null) {
			Destroy(hintEffect);
		}
		if(findEffect != null) {
			Destroy(findEffect);
		}
		findPosition = child.position;
		PlayFindSuccessAnimation(findPosition);

		Transform icon = grid.GetChild(0).Find(name);
		_removeGameObjectList.Add(child.gameObject);
		_removeIconObjectList.Add(icon.gameObject);

		Sequence sequence = DOTween.Sequence();
		sequence.Append(child.DOScale(child.localScale.x * 1.2f, 0.25f));
		sequence.Join(icon.DOScale(0, 0.25f));
		sequence.AppendCallback(DelayTimeAnimationEndTouchEvent);
		sequence.Play();
		return true;
	}
}
