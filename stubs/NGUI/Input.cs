// Stand-in for NGUI's input side: UICamera's touch state and notifications, event listeners, buttons, toggles, inputs, bars, localize.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds NGUI's touch, button, toggle, input, bar and localize state without polling any input. No
/// class here has an Update, so currentTouch and its current object hold only what other code
/// assigns, whereas NGUI's UICamera raycasts and fills them every frame.
/// </summary>
public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos, lastPos, delta, totalDelta;
		public GameObject current, pressed, dragged, last;
		public float clickTime, pressTime;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool touchBegan = true, pressStarted, dragStarted;
		public bool isOverUI { get { return current != null; } }
	}

	public static List<UICamera> list = new List<UICamera>();
	public static string OnSelect = "OnSelect";
	public static UICamera current;
	public static Camera currentCamera;
	public static int currentTouchID = -100;
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;
	public static GameObject selectedObject;
	public static bool isDragging;
	static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	public LayerMask eventReceiverMask = -1;
	public bool useMouse = true, useTouch = true, allowMultiTouch = true;
	public float mouseClickThreshold = 10f, touchClickThreshold = 40f;
	[System.NonSerialized] Camera mCam;

	public Camera cachedCamera { get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; } }
	public static Camera mainCamera { get { var m = first; return m != null ? m.cachedCamera : null; } }
	public static UICamera first { get { return list.Count > 0 ? list[0] : null; } }

	/// The touch with that id (mouse buttons are -1..-3), made when asked for and missing.
	public static MouseOrTouch GetTouch(int id) { return GetTouch(id, true); }
	public static MouseOrTouch GetTouch(int id, bool createIfMissing)
	{
		if (mTouches.TryGetValue(id, out var t)) return t;
		if (!createIfMissing) return null;
		t = new MouseOrTouch();
		mTouches[id] = t;
		return t;
	}
	public static void RemoveTouch(int id) { mTouches.Remove(id); }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// Sends the press/release/click messages for the current touch to the object under it.
	public void ProcessTouch(bool pressed, bool released)
	{
		var t = currentTouch;
		if (t == null) return;
		// Only OnPress and OnClick are sent here. NGUI's UICamera also sends the drag messages,
		// OnDrop and OnDoubleClick for a quick second click, and it moves the selection on press.
		if (pressed)
		{
			t.pressStarted = true;
			t.pressed = t.current;
			t.dragged = t.current;
			t.totalDelta = Vector2.zero;
			t.pressTime = RealTime.time;
			Notify(t.pressed, "OnPress", true);
		}
		if (released && t.pressStarted)
		{
			t.pressStarted = false;
			Notify(t.pressed, "OnPress", false);
			float threshold = currentTouchID < 0 ? mouseClickThreshold : touchClickThreshold;
			bool click = t.clickNotification == ClickNotification.Always ||
				(t.clickNotification == ClickNotification.BasedOnDelta && t.totalDelta.sqrMagnitude < threshold * threshold);
			if (t.pressed != null && t.pressed == t.current && click)
			{
				t.clickTime = RealTime.time;
				Notify(t.pressed, "OnClick", null);
			}
			t.dragStarted = false;
			t.pressed = null;
			t.dragged = null;
		}
	}

	protected virtual void Awake() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); if (currentCamera == null) currentCamera = cachedCamera; }
	protected virtual void OnDisable() { list.Remove(this); }
	protected virtual void OnDestroy() { list.Remove(this); if (current == this) current = null; }
}

/// Relays an object's UI messages to delegates.
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void FloatDelegate(GameObject go, float delta);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);
	public delegate void ObjectDelegate(GameObject go, GameObject obj);
	public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

	public object parameter;
	public VoidDelegate onSubmit, onClick, onDoubleClick, onDragStart, onDragEnd;
	public BoolDelegate onHover, onPress, onSelect;
	public FloatDelegate onScroll;
	public VectorDelegate onDrag;
	public ObjectDelegate onDrop;
	public KeyCodeDelegate onKey;

	protected virtual void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
	protected virtual void OnClick() { if (onClick != null) onClick(gameObject); }
	protected virtual void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
	protected virtual void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	protected virtual void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	protected virtual void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
	protected virtual void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
	protected virtual void OnDragStart() { if (onDragStart != null) onDragStart(gameObject); }
	protected virtual void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
	protected virtual void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
	protected virtual void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
	protected virtual void OnKey(KeyCode key) { if (onKey != null) onKey(gameObject, key); }

	public static UIEventListener Get(GameObject go)
	{
		var l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}

/// Tints its target widget by state (normal, hover, pressed, disabled).
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	[System.NonSerialized] GameObject mTweenTarget;
	[System.NonSerialized] bool mTweenTargetSet;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;
	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone;
	[System.NonSerialized] protected State mState = State.Normal;
	[System.NonSerialized] protected GameObject mGo;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public GameObject tweenTarget
	{
		get { return mTweenTargetSet ? mTweenTarget : cachedGameObject; }
		set { mTweenTarget = value; mTweenTargetSet = true; mInitDone = false; }
	}
	public State state { get { return mState; } set { SetState(value, false); } }
	public Color defaultColor
	{
		get { if (!mInitDone) OnInit(); return mDefaultColor; }
		set { if (!mInitDone) OnInit(); mDefaultColor = value; if (mState == State.Normal) ApplyColor(value); }
	}
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void OnInit()
	{
		mInitDone = true;
		var w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		mDefaultColor = w != null ? w.color : Color.white;
	}

	protected void ApplyColor(Color c)
	{
		var w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = c;
	}

	/// <summary>
	/// The color is applied at once, and duration and instant are ignored; NGUI's UIButtonColor
	/// tweens to it over duration unless instant is set. No OnHover or OnPress handler exists here,
	/// so the state changes only when code sets it.
	/// </summary>
	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone) OnInit();
		mState = state;
		switch (state)
		{
			case State.Hover: ApplyColor(hover); break;
			case State.Pressed: ApplyColor(pressed); break;
			case State.Disabled: ApplyColor(disabledColor); break;
			default: ApplyColor(mDefaultColor); break;
		}
	}

	public void ResetDefaultColor() { defaultColor = mDefaultColor; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;
	/// While set, no button reacts to clicks.
	public static bool DisableAll = false;

	public bool dragHighlight = false;
	public List<EventDelegate> onClick = new List<EventDelegate>();
	[SerializeField] string mNormalSprite;
	[SerializeField] string mHoverSprite, mPressedSprite, mDisabledSprite;
	[System.NonSerialized] bool mDisabled;

	/// <summary>
	/// Disabling only sets a flag here, while NGUI's UIButton switches the collider and reads the
	/// enabled state back from it.
	/// </summary>
	public override bool isEnabled
	{
		get { return enabled && !mDisabled; }
		set
		{
			mDisabled = !value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public string normalSprite
	{
		get { if (!mInitDone) OnInit(); return mNormalSprite; }
		set { if (!mInitDone) OnInit(); mNormalSprite = value; if (mState == State.Normal) SetSprite(value); }
	}
	public string hoverSprite { get { return mHoverSprite; } set { mHoverSprite = value; } }
	public string pressedSprite { get { return mPressedSprite; } set { mPressedSprite = value; } }
	public string disabledSprite { get { return mDisabledSprite; } set { mDisabledSprite = value; } }

	protected override void OnInit()
	{
		base.OnInit();
		var sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
		if (sp != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = sp.spriteName;
	}

	void SetSprite(string sprite)
	{
		var sp = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
		if (sp != null && !string.IsNullOrEmpty(sprite)) sp.spriteName = sprite;
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		switch (state)
		{
			case State.Hover: SetSprite(string.IsNullOrEmpty(mHoverSprite) ? mNormalSprite : mHoverSprite); break;
			case State.Pressed: SetSprite(string.IsNullOrEmpty(mPressedSprite) ? mNormalSprite : mPressedSprite); break;
			case State.Disabled: SetSprite(string.IsNullOrEmpty(mDisabledSprite) ? mNormalSprite : mDisabledSprite); break;
			default: SetSprite(mNormalSprite); break;
		}
	}

	/// Runs the onClick delegates (the message a click sends).
	protected virtual void OnClick()
	{
		if (DisableAll || current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>
/// There are no message handlers here, so no sound plays on any trigger; NGUI's UIPlaySound plays
/// audioClip at volume and pitch when its trigger fires.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom, OnEnable, OnDisable }
	/// Sound key of the ordinary button touch.
	public static string normalTouch = "sound_ui_touch";
	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;
}

public class UIToggle : MonoBehaviour
{
	public static List<UIToggle> list = new List<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[System.NonSerialized] bool mIsActive;
	[System.NonSerialized] bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (group == 0 || value || optionCanBeNone) Set(value, true); }
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (var t in list) if (t != null && t.group == group && t.mIsActive) return t;
		return null;
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }
	protected virtual void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive, true);
	}

	protected virtual void OnClick() { if (enabled) value = !value; }

	/// Sets the state: shows the active sprite, turns off the group's other toggles, runs onChange.
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted) { mStarted = true; mIsActive = !state; startsActive = state; }
		if (mIsActive == state) return;
		if (group != 0 && state)
			foreach (var t in list.ToArray()) if (t != this && t != null && t.group == group && t.mIsActive) t.Set(false, notify);
		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		if (notify && current == null)
		{
			var prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UIInput : MonoBehaviour
{
	public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
	public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
	public enum InputType { Standard, AutoCorrect, Password }
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public OnValidate onValidate;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected string mValue;
	[System.NonSerialized] protected string mDefaultText;
	[System.NonSerialized] bool mDefaultSet;
	[System.NonSerialized] protected GameObject mGo;

	public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
	public string defaultText
	{
		get { if (!mDefaultSet) { mDefaultSet = true; mDefaultText = label != null ? label.text : ""; } return mDefaultText; }
		set { mDefaultSet = true; mDefaultText = value; UpdateLabel(); }
	}
	public bool isSelected
	{
		get { return selection == this; }
		// Selecting only sets the static selection, so no keyboard, caret or typed text reaches
		// the input, unlike NGUI's UIInput, which takes keys while selected.
		set { if (!value) { if (selection == this) selection = null; } else selection = this; }
	}

	public string value
	{
		get { return mValue ?? ""; }
		set
		{
			string d = defaultText;
			string v = Validate(value ?? "");
			if (mValue == v) { UpdateLabel(); return; }
			mValue = v;
			UpdateLabel();
			var prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	string Validate(string text)
	{
		var sb = new System.Text.StringBuilder();
		foreach (char c in text)
		{
			if (characterLimit > 0 && sb.Length >= characterLimit) break;
			char ch = c;
			if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
			else if (validation != Validation.None) ch = ValidateChar(sb.ToString(), ch);
			if (ch != 0) sb.Append(ch);
		}
		return sb.ToString();
	}

	char ValidateChar(string text, char ch)
	{
		switch (validation)
		{
			case Validation.Integer: return (char.IsDigit(ch) || (ch == '-' && text.Length == 0)) ? ch : (char)0;
			case Validation.Float: return (char.IsDigit(ch) || (ch == '-' && text.Length == 0) || (ch == '.' && !text.Contains("."))) ? ch : (char)0;
			case Validation.Alphanumeric: return char.IsLetterOrDigit(ch) ? ch : (char)0;
			case Validation.Username: return (char.IsLetterOrDigit(ch) || ch == '_' || ch == '-') ? char.ToLowerInvariant(ch) : (char)0;
			// Name keeps the case as typed; NGUI's Name validation also capitalizes the first
			// letter of each word and lowercases the rest.
			case Validation.Name: return (char.IsLetter(ch) || ch == ' ' || ch == '\'') ? ch : (char)0;
			case Validation.Filename: return "/\\:*?\"<>|".IndexOf(ch) < 0 ? ch : (char)0;
		}
		return ch;
	}

	void UpdateLabel()
	{
		if (label == null) return;
		string d = defaultText;
		label.text = string.IsNullOrEmpty(mValue) ? d : (inputType == InputType.Password ? new string('*', mValue.Length) : mValue);
	}

	/// Runs the onSubmit delegates with this input as current.
	public void Submit()
	{
		var prev = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = prev; }
	}

	public void RemoveFocus() { isSelected = false; }
	protected virtual void Start() { string d = defaultText; UpdateLabel(); }
}

/// A bar with a 0..1 value; its foreground widget shows the value as fill or width.
public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] protected float mValue = 1f;
	[SerializeField] protected int mSteps = 0;
	[System.NonSerialized] int mFullSize = -1;

	public int numberOfSteps { get { return mSteps; } set { mSteps = value; ForceUpdate(); } }
	public float value
	{
		get { return mSteps > 1 ? Mathf.Round(mValue * (mSteps - 1)) / (mSteps - 1) : mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before != this.value)
			{
				ForceUpdate();
				if (current == null)
				{
					current = this;
					try { EventDelegate.Execute(onChange); }
					finally { current = null; }
				}
			}
		}
	}
	public float alpha { get { return foregroundWidget != null ? foregroundWidget.alpha : 1f; } set { if (foregroundWidget != null) foregroundWidget.alpha = value; } }

	public virtual void ForceUpdate()
	{
		if (foregroundWidget == null) return;
		if (foregroundWidget is UIBasicSprite sp && sp.type == UIBasicSprite.Type.Filled) { sp.fillAmount = value; return; }
		bool horizontal = fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft;
		if (mFullSize < 0) mFullSize = horizontal ? foregroundWidget.width : foregroundWidget.height;
		int size = Mathf.RoundToInt(mFullSize * value);
		// The widget itself is resized here, and RightToLeft or TopToBottom shrink it the same way
		// as their opposites. NGUI instead keeps the size and narrows the draw region, reversed
		// for those two directions.
		if (horizontal) foregroundWidget.width = size; else foregroundWidget.height = size;
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar
{
	[SerializeField] protected float mSize = 1f;
	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); ForceUpdate(); } }
	/// <summary>
	/// The body is empty, so the scroll bar's foreground is never moved or resized; NGUI's
	/// UIScrollBar places the thumb from value and barSize.
	/// </summary>
	public override void ForceUpdate() { }
}

/// Sets its label's text to the localized string of key.
public class UILocalize : MonoBehaviour
{
	public string key;
	[System.NonSerialized] bool mStarted;

	public string value
	{
		set
		{
			var lbl = GetComponent<UILabel>();
			if (lbl != null) lbl.text = value;
		}
	}

	/// <summary>
	/// An empty key localizes nothing here; NGUI's UILocalize then takes the key from the label's
	/// text, and it can also set a sprite's name or an input's default text.
	/// </summary>
	public void OnLocalize() { if (!string.IsNullOrEmpty(key)) value = Localization.Get(key); }
	protected virtual void OnEnable() { if (mStarted) OnLocalize(); }
	protected virtual void Start() { mStarted = true; OnLocalize(); }
}
