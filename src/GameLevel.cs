/*
 * Runs one hidden-object round on the level image this component sits on. Awake picks 15 distinct
 * map objects that have display names and builds a scrolling word strip from them. Taps come in
 * through GamePanel.OnPointerClick and are hit-tested against the map children, and misses feed an
 * error counter. Removals finish through DelayTimeAnimationEndTouchEvent, which re-lays the strip
 * and ends the round once the strip is empty. Update drives pinch zoom, the idle hint pulse and
 * the error cooldown, all stopped by GameManager.Instance.Pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;

public partial class GameLevel : MonoBehaviour {
	/// <summary>
	/// Set in Awake so GamePanel can reach the running level; a later level instance overwrites it.
	/// </summary>
	public static GameLevel Instance = null;
	
	private GamePanel panelScript;
	
	private Canvas canvas;
	
	private Transform hintButton;
	
	/// <summary>
	/// Width of one word slot in the strip, also used as the strip height; slot i is centred at i *
	/// 216 + 108.
	/// </summary>
	private float wordDistance = 216.0f;
	
	private Transform grid;
	
	private GameObject canvasObject;
	
	private GameObject hintEffect;
	private GameObject findEffect;
	/// <summary>
	/// Map object found by the last hint; Update keeps hintEffect on top of it.
	/// </summary>
	private GameObject hintObject;
	private Vector3 findPosition;
	
	private string gamePanel;
	
	private bool isResponseScale;
	private float minScale;
	private float maxScale;
	private Vector2 oldPosition1;
	private Vector2 oldPosition2;
	
	/// <summary>
	/// Misses counted toward the three-miss limit; Update clears it when 0.8 s pass without another
	/// miss.
	/// </summary>
	private int errorNumber;
	/// <summary>
	/// Seconds since the last miss, reset by ShowErrorTips and also used as the cooldown timer in
	/// Update.
	/// </summary>
	private float errorAcc;
	/// <summary>
	/// Seconds since the last hit or hint pulse; above 10 the hint button pulses.
	/// </summary>
	private float tipsAcc;
	
	private bool isCoolingOff;
	
	private Level level;
	
	/// <summary>
	/// Names of the map objects still to find, in word-strip order; MoveToScreenCenter hints at the
	/// first.
	/// </summary>
	private List<string> _removeMapObjectNames;
	
	private List<string> _alreadyRemoveObjectNames;
	
	/// <summary>
	/// Queue consumed oldest first by DelayTimeAnimationEndTouchEvent, together with
	/// _removeIconObjectList, one object from each per call.
	/// </summary>
	private List<GameObject> _removeGameObjectList;
	
	private List<GameObject> _removeIconObjectList;
	
	/// <summary>
	/// Set once the end-of-round coroutine starts, so RefreshIcons cannot start it twice.
	/// </summary>
	private bool isStopGame;
	
	/// <summary>
	/// Package and level that were current before SetNextLevel, restored by BackLastLevel.
	/// </summary>
	private Package lastPackage;
	private Level lastLevel;
	
	/// <summary>
	/// Setup order matters: the lists must exist before GenerateRandWords fills them, and ShowWords
	/// builds the strip only after the names are chosen.
	/// </summary>
	void Awake() {
		Instance = this;
		gamePanel = "/Canvas/GamePanel";
		// The panel path depends on the IsIPhoneX flag, and the hint button and word grid are
		// found under it.
		if(GameManager.Instance.IsIPhoneX) {
			gamePanel = "/Canvas/GamePanelX";
		}
		level = Levels.Instance.Current;
		// Marks the level as opened and persists that immediately.
		level.isNew = false;
		Levels.Instance.Save();
		canvasObject = GameManager.Instance.canvas;
		canvas = canvasObject.GetComponent<Canvas>();
		panelScript = transform.Find(gamePanel).GetComponent<GamePanel>();
		hintButton = transform.Find(gamePanel + "/GUI/HintButton");
		grid = transform.Find(gamePanel + "/GUI/ScrollView/Grid");
		_removeMapObjectNames = new List<string>();
		_alreadyRemoveObjectNames = new List<string>();
		_removeGameObjectList = new List<GameObject>();
		_removeIconObjectList = new List<GameObject>();
		GameManager.Instance.Pause = false;
		GenerateRandWords();
		ShowWords();
	}
	
	void Start() {
		Native.Instance.CrashLog("GameLevel");
		// The scale at start is the zoom-out limit; pinch zoom may reach twice that.
		minScale = transform.localScale.x;
		maxScale = minScale * 2;
		// Puts the level's background image, if any, first among the children so it draws behind
		// every map object.
		Transform imageBG = transform.Find(level.PrefabName().ToUpper()+ "_bg");
		if(imageBG) {
			imageBG.SetAsFirstSibling();
		}
		transform.parent.SetSiblingIndex(1);
		GameTimer.Instance.StartTimer();
	}
	
	private void GenerateRandWords() {
		foreach (Transform child in transform) {
			// With raycastTarget off, the map images take no UI clicks themselves; OnPointerClick
			// hit-tests them by rectangle instead.
			child.GetComponent<Image>().raycastTarget = false;
		}
		_removeMapObjectNames.Clear();
		// Draws children until 15 distinct names are collected; a repeated draw is dropped by the
		// Contains check.
		while(_removeMapObjectNames.Count < 15) {
			// Random.value * 200 is folded into the child range, e.g. 0.37 gives 74, which with 30
			// children gives index 14.
			int index = (int)(UnityEngine.Random.value * 200) % transform.childCount;
			Transform child = transform.GetChild(index);
			string name = child.name;
			// The Icons container, names with "_bg" and names with the second marker are never
			// candidates.
			if(name.Equals("Icons") || name.Contains("_bg") || name.Contains("图层")) {
				continue;
			}

			// When IsIPhoneX is set, objects left of x = -900 in local space are excluded.
			if(GameManager.Instance.IsIPhoneX) {
				if(child.localPosition.x < -900) {
					continue;
				}
			}

			// Only objects the level can name qualify; a null display name rejects the child.
			string result = level.GetDisplayName(name);
			if(result == null) {
				continue;
			}
			if(!_removeMapObjectNames.Contains(name)) {
				_removeMapObjectNames.Add(name);
			}
		}
	}
	
	private void DebugWords() {
		foreach (Transform child in transform) {
			string name = child.name;
			if(name.Equals("Icons") || name.Contains("_bg") || name.Contains("图层")) {
				continue;
			}

			if(GameManager.Instance.IsIPhoneX) {
				if(child.localPosition.x < -900) {
					continue;
				}
			}

			string result = level.GetDisplayName(name);
			if(result == null) {
				continue;
			}
			if(!_removeMapObjectNames.Contains(name)) {
				_removeMapObjectNames.Add(name);
			}
        }
	}
	
	private void ShowWords() {
		// The strip is one slot per word wide, e.g. 15 words give 3240 by 216, and the grid, its
		// cell and its first child all take that size.
		Vector2 size = new Vector2(_removeMapObjectNames.Count * wordDistance, wordDistance);
		RectTransform gridRect = grid.GetComponent<RectTransform>();
		gridRect.sizeDelta = size;
		GridLayoutGroup gridLayout = grid.GetComponent<GridLayoutGroup>();
		gridLayout.cellSize = size;
		RectTransform rect = grid.GetChild(0).GetComponent<RectTransform>();
		rect.sizeDelta = size;
		for (int i = 0; i < _removeMapObjectNames.Count; i++) {
			// Each label is a Words prefab under the grid's first child, named after its map
			// object, anchored left-middle at its slot centre and sized 213 by 58.
			GameObject puzzleIcon = GameManager.Instance.DynamicLoadObject("Words", rect);
			puzzleIcon.name = _removeMapObjectNames[i];
			puzzleIcon.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
			puzzleIcon.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
			puzzleIcon.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(i * wordDistance + wordDistance /2, 0, 0);
			puzzleIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(426, 116) / 2.0f;
			string result = level.GetDisplayName(_removeMapObjectNames[i]);
			puzzleIcon.GetComponentInChildren<Text>().text = result;
		}
		// The level's Icons child is removed once the word strip exists.
		Transform iconsTransform = transform.Find("Icons");
		if(iconsTransform) {
			GameObject.Destroy(iconsTransform.gameObject);
		}
	}
	
	private	void RefreshIcons() {
		// Tweens each remaining label over 0.3 s to the slot matching its current child index,
		// closing gaps left by removed labels.
		for (int i = 0; i < grid.GetChild(0).childCount; i++) {
			Transform trans = grid.GetChild(0).GetChild(i);
			Vector3 result = new Vector3(wordDistance * i + wordDistance / 2, 0, 0);

			trans.GetComponent<RectTransform>().DOLocalMove(result, 0.3f, false);
		}

		// Width follows the remaining name count but never drops below the scroll viewport width.
		Vector2 size = new Vector2(_removeMapObjectNames.Count * wordDistance, wordDistance);

		if(size.x <  grid.parent.GetComponent<RectTransform>().sizeDelta.x) {
			size.x = grid.parent.GetComponent<RectTransform>().sizeDelta.x;
		}

		RectTransform gridRect = grid.GetComponent<RectTransform>();
		gridRect.sizeDelta = size;
		GridLayoutGroup gridLayout = grid.GetComponent<GridLayoutGroup>();
		gridLayout.cellSize = size;
		RectTransform rect = grid.GetChild(0).GetComponent<RectTransform>();
		rect.sizeDelta = size;

		// An empty strip ends the round, and isStopGame lets this happen only once.
		if(grid.GetChild(0).childCount <= 0 && !isStopGame) {
			isStopGame = true;
			StartCoroutine(StopGame());
			Native.Instance.CrashLog("StartCoroutine StopGame");
		}
	}

	/// <summary>
	/// Locks the pause and hint buttons, waits one second, hides the panel GUI and shows the
	/// complete panel over it.
	/// </summary>
	private IEnumerator StopGame() {
		panelScript.Disable();
		yield return new WaitForSeconds(1.0f);
		panelScript.Complete();	
		GameManager.Instance.DynamicLoadObject(Constants.CompletePanel, panelScript.transform);
	}
	
	/// <summary>
	/// The screen point is converted into each child's local space and checked against its rect;
	/// the first child for which ClickHiddenObject returns true ends the search.
	/// </summary>
	public void OnPointerClick(Transform content, PointerEventData eventData) {		
		bool isHit = false;
		foreach (Transform child in content) {
			Vector2 position;
			// Children whose name contains "bg" are not tappable.
			if(child.name.Contains("bg")) {
				continue;
			}

			if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(child.GetComponent<RectTransform>(), eventData.position, canvas.worldCamera, out position)) {
				continue;
			}

			if(!child.GetComponent<RectTransform>().rect.Contains(position)) {
				continue;
			}

			isHit = ClickHiddenObject(child);
			if(isHit) {
				break;
			}
		}

		// A miss plays the wrong-tap sound and counts an error; a hit restarts the idle timer for
		// the hint pulse.
		if(!isHit) {
			AudioManager.Instance.PlaySound("tapwrong");
			ShowErrorTips(eventData.position);
		} else {
			tipsAcc = 0;
		}
	}
	
	/// <summary>
	/// Destroys the oldest queued map object and label, if any, then re-lays the strip;
	/// RefreshIcons is what notices that the strip has emptied.
	/// </summary>
	public void DelayTimeAnimationEndTouchEvent() {
		if(_removeGameObjectList.Count > 0) {
			DestroyImmediate(_removeGameObjectList[0]);
			_removeGameObjectList.RemoveAt(0);
		}
		if(_removeIconObjectList.Count > 0) {
			DestroyImmediate(_removeIconObjectList[0]);
			_removeIconObjectList.RemoveAt(0);
		}
		RefreshIcons();
	}
	
	void Update() {
		// While paused nothing below runs, including pinch zoom and all timers.
		if(GameManager.Instance.Pause) {
			return;
		}

		ScaleFunction();
		tipsAcc += Time.deltaTime;
		// After 10 s without a hit the hint button pulses if hints remain, and the timer restarts
		// either way.
		if(tipsAcc > 10) {
			tipsAcc = 0;
			if(panelScript.hintCount != 0) {
				ShowHintAnimation();
			}
		}

		// A miss counts toward three only if it comes within 0.8 s of the previous one, since each
		// miss zeroes errorAcc.
		if(errorNumber > 0) {
			errorAcc += Time.deltaTime;
			if(errorAcc > 0.8f) {
				errorNumber = 0;
			}
		}

		// The cooldown ends 2 s after the third miss.
		if(isCoolingOff) {
			errorAcc += Time.deltaTime;
			if(errorAcc > 2.0f) {
				errorAcc = 0;
				isCoolingOff = false;
			}
		}

		// The hint effect follows its map object as the level is zoomed or moved.
		if(hintEffect != null) {
			if(hintObject != null) {
				hintEffect.transform.position = hintObject.transform.position;
			}
		}
	}

	/// <summary>
	/// Sets a new pivot and shifts anchoredPosition by the pivot change times Constants.levelWidth
	/// or levelHeight and the x scale, e.g. pivot x 0.5 to 0.6 at scale 1.5 adds 0.15 * levelWidth.
	/// </summary>
	public void changePivot(GameObject pGameObject, Vector2 pPivot) {	  
		RectTransform tTransform = pGameObject.GetComponent<RectTransform>();	  
		float sc = tTransform.localScale.x;        
		Vector2 ttPivot = tTransform.pivot;  
		tTransform.pivot = pPivot;	  
		tTransform.anchoredPosition =  new Vector2	  
		(
			tTransform.anchoredPosition.x + (pPivot.x - ttPivot.x) * Constants.levelWidth * sc,
			tTransform.anchoredPosition.y + (pPivot.y - ttPivot.y) * Constants.levelHeight * sc
		);

	}
	
	/// <summary>
	/// The first frame with two touches only records the finger positions; later frames with
	/// movement scale by the ratio of the new finger spread to the recorded one.
	/// </summary>
	public void ScaleFunction() {
		if(Input.touches.Length > 1) {
			if(!isResponseScale) {
				isResponseScale = true;
				oldPosition1 = Input.GetTouch(0).position;
				oldPosition2 = Input.GetTouch(1).position;
			} else if(Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved) {
				Vector2 newPosition1 = Input.GetTouch(0).position;
				Vector2 newPosition2 = Input.GetTouch(1).position;
				float oldTwoPointDistance = Vector2.Distance(oldPosition1, oldPosition2);
				float newTwoPointDistance = Vector2.Distance(newPosition1, newPosition2);
				// E.g. a spread going from 200 to 180 gives value 0.9 and dis 0.1, so scale 1.2
				// becomes 1.08.
				float value = newTwoPointDistance / oldTwoPointDistance;
				float dis = 1.0f - value;
				// Changes under 2% return without updating the stored positions, so slow pinches
				// add up until they pass the threshold.
				if(Mathf.Abs(dis) < 0.02f) {
					return;
				}
				oldPosition1 = newPosition1;
				oldPosition2 = newPosition2;
				float scale = gameObject.GetComponent<RectTransform>().localScale.x;
				
				float newScale = scale * value;
				
				// Scale stays between the start scale and twice that.
				if(newScale < minScale) {
					newScale = minScale;
				} else if (newScale > maxScale) {
					newScale = maxScale;
				}
				
				if(newScale != scale) {
					Vector2 lastPosition = gameObject.GetComponent<RectTransform>().anchoredPosition;
					
					Vector3 centerPoint = 0.5f * (newPosition1 + newPosition2);
					
					Vector2 localPoint;
					
					if(RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.GetComponent<RectTransform>(), centerPoint, canvas.worldCamera, out localPoint)) {
						float width = Constants.levelWidth * 2;
						float height = Constants.levelHeight * 2;
						
						// Maps the pinch midpoint from local space, spanning twice the level size,
						// to a 0..1 pivot.
						float xx = (localPoint.x + width / 2) / width;
						float yy = (localPoint.y + height /2) / height;
					
						// Scaling around a pivot at the fingers keeps that point steady;
						// afterwards the pivot returns to the centre.
						changePivot(gameObject, new Vector2(xx, yy));					
						
						gameObject.GetComponent<RectTransform>().localScale = new Vector3(newScale, newScale, 1.0f);
							
						changePivot(gameObject, new Vector2(0.5f, 0.5f));
						
						// Position is clamped only when zooming out.
						if(dis > 0) {
							CheckOutside();
						}
					}
				}
			} 
		}
		else {
			// Fewer than two touches clears the state, so the next pinch starts from fresh
			// positions.
			isResponseScale = false;
		}
	}
	
	/// <summary>
	/// Clamps the level position with a size of 1024 by 768 times the current scale: x ends within
	/// [designWidth - size.x, size.x] and y within [-size.y, size.y - designHeight].
	/// </summary>
	public void CheckOutside() {
		Vector2 size = new Vector2(1024, 768) * transform.localScale.x;

		float right = transform.localPosition.x - size.x;
		if(right > 0) {
			transform.localPosition = new Vector3(transform.localPosition.x - right, transform.localPosition.y, 0);
		}
		float left = transform.localPosition.x + size.x;
		if(left < Constants.designWidth) {
			left = Constants.designWidth - left;
			transform.localPosition = new Vector3(transform.localPosition.x + left, transform.localPosition.y, 0);
		}
		float bottom = transform.localPosition.y + size.y;
		if(bottom < 0) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - bottom, 0);
		}
		float top = transform.localPosition.y - size.y;
		if(top > -Constants.designHeight) {
			top = Constants.designHeight + top;
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - top, 0);
		}
	}
	
	/// <summary>
	/// Returns the display name of the hinted object, or an empty string when no names remain.
	/// </summary>
	public string MoveToScreenCenter() {
		string str = string.Empty;
		if(_removeMapObjectNames.Count > 0) {
			str = _removeMapObjectNames[0];
			// The grid's scroll offset is cleared and added to each label's x instead, so labels
			// keep their place on screen until RefreshIcons tweens them into their slots.
			Vector3 localMove = grid.GetComponent<RectTransform>().anchoredPosition3D;

			grid.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

			for (int i = 0; i < grid.GetChild(0).childCount; i++) {
				Transform trans = grid.GetChild(0).GetChild(i);
				RectTransform rt = trans.GetComponent<RectTransform>();
				rt.localPosition += new Vector3(localMove.x, 0, 0);
			}
			RefreshIcons();

			hintObject = transform.Find(str).gameObject;
			Vector2 position = new Vector2(Screen.width / 2, Screen.height / 2);
			Vector2 delta = Vector2.zero;
			// The screen centre in the level's local space, minus the object's anchoredPosition
			// and scaled by the zoom, is the shift that brings the object to the centre;
			// CheckOutside may pull it back, and the scroll's inertia is stopped.
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(gameObject.GetComponent<RectTransform>(), position, canvas.worldCamera, out delta)) {
				delta -= hintObject.GetComponent<RectTransform>().anchoredPosition;
				float scale = gameObject.GetComponent<RectTransform>().localScale.x;
				delta *= scale;
				transform.localPosition += new Vector3(delta.x, delta.y,0);
				CheckOutside();

				panelScript.scroll.StopMovement();
			}
			PlayHintAnimation(hintObject.transform.position);
			return level.GetDisplayName(str);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// The effect is parented to the canvas and placed by world position; hintEffect keeps the
	/// latest instance so that Update can move it.
	/// </summary>
	public void PlayHintAnimation(Vector3 position) {
		hintEffect = GameManager.Instance.DynamicLoadSprite("HintEffect", GameManager.Instance.canvas.transform);
		hintEffect.transform.localScale = new Vector3(1.954102f, 1.954102f, 1.0f);
		hintEffect.transform.position = position;
	}
	
	public void PlayFindSuccessAnimation(Vector3 position) {
		findEffect = GameManager.Instance.DynamicLoadSprite("FindEffect", GameManager.Instance.canvas.transform);
		findEffect.transform.localScale = new Vector3(1.954102f, 1.954102f, 1.0f);
		findEffect.transform.position = position;
	}
	
	/// <summary>
	/// Records the current package and level first, even when false is returned, then advances
	/// within the package or to the first level of the next one; false means PackageNext found
	/// none.
	/// </summary>
	public bool SetNextLevel() {
		
		lastPackage = Packages.Instance.Current;
		lastLevel = Levels.Instance.Current;
		
		List<Level> levels = Packages.Instance.Current.levels;
		int index = Packages.Instance.GetCurrentLevelIndex();
		index++;
		if(index >= levels.Count) {
			if(Packages.Instance.PackageNext()) {
				Levels.Instance.Current = Packages.Instance.Current.levels[0];
			} else {
				return false;
			}
		} else {
			Levels.Instance.Current = Packages.Instance.Current.levels[index];
		}
	
		return true;
	}
	
	public void BackLastLevel() {
		Packages.Instance.Current = lastPackage;
		Levels.Instance.Current = lastLevel;
	}
	
	/// <summary>
	/// Each miss shows a TapWrong marker at the tap point in the parent's local space; the third
	/// counted miss also shows ErrorTips there, starts the 2 s cooldown and reports to GameTimer.
	/// </summary>
	private void ShowErrorTips(Vector2 position) {
		errorNumber++;
		errorAcc = 0;
		Vector2 localPosition;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), position, canvas.worldCamera, out localPosition);
		GameObject tipObject = GameManager.Instance.DynamicLoadImageObject("TapWrong", transform.parent);
		tipObject.transform.localPosition = localPosition;
		if(errorNumber == 3) {
			errorNumber = 0;
			errorAcc = 0;
			isCoolingOff = true;
			GameObject tips = GameManager.Instance.DynamicLoadImageObject("ErrorTips", transform.parent);
			tips.transform.localPosition = localPosition;
			GameTimer.Instance.TapError();
		}
	}
	
	/// <summary>
	/// Two pulses of the hint button to 1.15 and back, 0.25 s per step, 1 s in all.
	/// </summary>
	private void ShowHintAnimation() {
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(hintButton.DOScale(1.15f, 0.25f));
		mySequence.Append(hintButton.DOScale(1.0f, 0.25f));
		
		mySequence.Append(hintButton.DOScale(1.15f, 0.25f));
		mySequence.Append(hintButton.DOScale(1.0f, 0.25f));
		
		mySequence.Play();
	}
}
