/*
 * Keeps a fixed design-resolution area visible on any screen. When the canvas is larger than the
 * design size, it draws bars over the extra area and can shrink cameras to the matching centred
 * viewport. Apply runs on enable and again from Update whenever the canvas size or screen size
 * changes, updating the bars first and then the cameras. The first instance to set camera rects
 * becomes the static owner and other instances leave cameras alone. The owner restores full-screen
 * rects and releases ownership when it is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设计分辨率黑边保护区。
///
/// CanvasScaler 的 Screen Match Mode 必须设为 Expand：只有 Expand 会把逻辑画布撑开，
/// 画布超出设计区的部分才会被黑条盖住。
///
/// applyCameraLetterbox 开启时，把主相机（及 extraCameras）的 Camera.rect 收缩到
/// 与 UI 保护区相同的居中矩形，3D 与 UI 才对齐。
/// 若未指定相机，取 Camera.main。
///
/// applyCameraLetterbox = false 时只有黑条，3D 不对齐。
/// </summary>
[RequireComponent(typeof(Canvas))]
[DisallowMultipleComponent]
public class CanvasSafeAreaLetterbox : MonoBehaviour
{
	[Header("设计基准（必须与 CanvasScaler 的 Reference Resolution 一致）")]
	[SerializeField] private Vector2 designResolution = new Vector2(1920f, 1080f);

	[Header("黑边外观")]
	[SerializeField] private Color barColor = Color.black;
	[SerializeField] private bool createBars = true;

	[Header("相机 Letterbox")]
	[Tooltip("开启后相机会被裁到与 UI 保护区完全相同的矩形，UI 与 3D 的对应关系才不会错位")]
	[SerializeField] private bool applyCameraLetterbox = true;

	[Tooltip("其它需要一并裁切的相机（如 UI 专用相机，一般不用填）")]
	[SerializeField] private List<Camera> extraCameras = new List<Camera>();

	[Header("调试")]
	[SerializeField] private bool logOnResolutionChange = true;

	[Tooltip("留空则自动取 Camera.main")]
	[SerializeField] private Camera mainCamera;

	/// <summary>
	/// EnsureBar looks for these child names, so bars already under the canvas are reused instead
	/// of being created twice.
	/// </summary>
	private const string BarTop = "__SafeAreaBar_Top";
	private const string BarBottom = "__SafeAreaBar_Bottom";
	private const string BarLeft = "__SafeAreaBar_Left";
	private const string BarRight = "__SafeAreaBar_Right";

	private Canvas _canvas;
	private RectTransform _canvasRect;
	/// <summary>
	/// The slots are top, bottom, left and right, in that order.
	/// </summary>
	private readonly RectTransform[] _bars = new RectTransform[4];
	/// <summary>
	/// Apply records these values and Update compares against them, so Apply runs only when
	/// something changes.
	/// </summary>
	private Vector2 _lastCanvasSize = Vector2.zero;
	private Vector2 _lastScreen = Vector2.zero;

	/// <summary>
	/// 保护区可能由多个画布共享，只有占用相机的那个实例负责裁切和恢复相机。
	/// </summary>
	private static CanvasSafeAreaLetterbox _cameraOwner;

	private void Awake()
	{
		_canvas = GetComponent<Canvas>();
		_canvasRect = GetComponent<RectTransform>();

		if (mainCamera == null)
		{
			// Camera.main can be null here; CollectCameras tries it again later.
			mainCamera = Camera.main;
		}
	}

	private void OnEnable()
	{
		// Recomputes bars and cameras every time the component is enabled.
		Apply(true);
	}

	private void Update()
	{
		if (_canvasRect == null)
		{
			return;
		}

		Vector2 size = _canvasRect.rect.size;
		Vector2 screen = new Vector2(Screen.width, Screen.height);
		if (size != _lastCanvasSize || screen != _lastScreen)
		{
			Apply(false);
		}
	}

	private void Apply(bool force)
	{
		if (_canvasRect == null)
		{
			return;
		}

		Vector2 size = _canvasRect.rect.size;
		Vector2 screen = new Vector2(Screen.width, Screen.height);
		// These are stored before the zero-size return, so a zero-size canvas does not trigger
		// Apply again every frame until its size changes.
		_lastCanvasSize = size;
		_lastScreen = screen;

		if (size.x <= 0f || size.y <= 0f)
		{
			return;
		}

		float halfW = size.x * 0.5f;
		float halfH = size.y * 0.5f;
		float halfDesignW = designResolution.x * 0.5f;
		float halfDesignH = designResolution.y * 0.5f;

		// The 0.01 margin keeps float noise from producing bars a fraction of a unit wide. For
		// example, a 1920×1440 canvas against a 1920×1080 design needs only vertical bars.
		bool needHorizontal = halfW > halfDesignW + 0.01f;
		bool needVertical = halfH > halfDesignH + 0.01f;

		CanvasScaler scaler = _canvas.GetComponent<CanvasScaler>();
		if ((needHorizontal || needVertical) && scaler != null)
		{
			// Warns only when bars are needed and the scaler scales with screen size but not in
			// Expand mode.
			if (scaler.uiScaleMode == CanvasScaler.ScaleMode.ScaleWithScreenSize
				&& scaler.screenMatchMode != CanvasScaler.ScreenMatchMode.Expand
				&& logOnResolutionChange)
			{
				Debug.LogWarning("[SafeArea] CanvasScaler 的 Screen Match Mode 不是 Expand，"
					+ "逻辑画布不会被撑开，黑边不会生效。请改为 Expand。", this);
			}
		}

		if (createBars)
		{
			UpdateBars(size, halfW, halfH, halfDesignW, halfDesignH, needHorizontal, needVertical);
		}

		if (applyCameraLetterbox)
		{
			UpdateCameras(screen);
		}

		if (logOnResolutionChange)
		{
			Debug.Log($"[SafeArea] 屏幕 {Screen.width}x{Screen.height}  "
				+ $"逻辑画布 {size.x:F0}x{size.y:F0}  scaleFactor {_canvas.scaleFactor:F4}  "
				+ $"保护区 {designResolution.x}x{designResolution.y}  "
				+ $"黑边 {((needHorizontal || needVertical) ? "已启用" : "无（画布未超出设计区）")}", this);
		}
	}

	// ───────────────────────────────────────────────── 黑边

	private void UpdateBars(Vector2 size, float halfW, float halfH,
		float halfDesignW, float halfDesignH, bool needHorizontal, bool needVertical)
	{
		// 画布比保护区高出的那一截，顶/底各占一半
		float verticalExtra = halfH - halfDesignH;
		if (needVertical && verticalExtra > 0.01f)
		{
			_bars[0] = EnsureBar(BarTop, 0);
			_bars[1] = EnsureBar(BarBottom, 1);
			// Example: canvas 1920×1440 and design 1920×1080 give verticalExtra 180. Each bar is
			// 1920×180, centred at y ±630, and covers 540 to 720 from the centre, which is exactly
			// the area outside the design rect.
			ApplyBar(_bars[0], new Vector2(size.x, verticalExtra),
				new Vector2(0f, halfDesignH + verticalExtra * 0.5f));
			ApplyBar(_bars[1], new Vector2(size.x, verticalExtra),
				new Vector2(0f, -(halfDesignH + verticalExtra * 0.5f)));
			SetBarActive(_bars[0], true);
			SetBarActive(_bars[1], true);
		}
		else
		{
			// Bars are deactivated rather than destroyed so they can be reused. SetBarActive
			// ignores slots that were never created.
			SetBarActive(_bars[0], false);
			SetBarActive(_bars[1], false);
		}

		float horizontalExtra = halfW - halfDesignW;
		if (needHorizontal && horizontalExtra > 0.01f)
		{
			_bars[2] = EnsureBar(BarLeft, 2);
			_bars[3] = EnsureBar(BarRight, 3);
			ApplyBar(_bars[2], new Vector2(horizontalExtra, size.y),
				new Vector2(-(halfDesignW + horizontalExtra * 0.5f), 0f));
			ApplyBar(_bars[3], new Vector2(horizontalExtra, size.y),
				new Vector2(halfDesignW + horizontalExtra * 0.5f, 0f));
			SetBarActive(_bars[2], true);
			SetBarActive(_bars[3], true);
		}
		else
		{
			SetBarActive(_bars[2], false);
			SetBarActive(_bars[3], false);
		}
	}

	// ───────────────────────────────────────────────── 相机

	private void UpdateCameras(Vector2 screen)
	{
		if (screen.x <= 0f || screen.y <= 0f)
		{
			return;
		}
		// Another instance already owns the cameras, so this one leaves them alone.
		if (_cameraOwner != null && _cameraOwner != this)
		{
			return;
		}
		// Ownership is taken before the scaleFactor check, so an owner can keep it even when it
		// returns early below.
		_cameraOwner = this;

		// Camera.rect 用归一化视口坐标，必须与 UI 保护区（designResolution）一致。
		//
		// 用 Canvas 的 scaleFactor 把设计分辨率换算成屏幕像素；
		// Expand 模式下 scaleFactor = min(实际宽/设计宽, 实际高/设计高)。

		float scaleFactor = _canvas.scaleFactor;
		if (scaleFactor <= 0f)
		{
			return;
		}

		// Example: a 1920×1440 screen with a 1920×1080 design has scaleFactor min(1, 1.333) = 1.
		// That gives a view of 1920×1080, rectY = (1440 − 1080) × 0.5 / 1440 = 0.125, and a height
		// of 0.75.
		float viewW = designResolution.x * scaleFactor;
		float viewH = designResolution.y * scaleFactor;
		// 不超过实际屏幕尺寸。
		viewW = Mathf.Min(viewW, screen.x);
		viewH = Mathf.Min(viewH, screen.y);
		float rectX = (screen.x - viewW) * 0.5f / screen.x;
		float rectY = (screen.y - viewH) * 0.5f / screen.y;
		Rect letterbox = new Rect(rectX, rectY, viewW / screen.x, viewH / screen.y);

		List<Camera> cams = CollectCameras();
		for (int i = 0; i < cams.Count; i++)
		{
			Camera cam = cams[i];
			if (cam == null)
			{
				continue;
			}
			cam.rect = letterbox;
		}
	}

	private List<Camera> CollectCameras()
	{
		if (mainCamera == null)
		{
			mainCamera = Camera.main;
		}

		var result = new List<Camera>(4);
		if (mainCamera != null)
		{
			result.Add(mainCamera);
		}
		if (extraCameras != null)
		{
			for (int i = 0; i < extraCameras.Count; i++)
			{
				Camera cam = extraCameras[i];
				// Skips nulls and any camera already added, such as a main camera also listed in
				// extraCameras.
				if (cam != null && !result.Contains(cam))
				{
					result.Add(cam);
				}
			}
		}

		return result;
	}

	// ───────────────────────────────────────────────── 辅助

	private RectTransform EnsureBar(string barName, int index)
	{
		if (_bars[index] != null)
		{
			return _bars[index];
		}

		// Reuses a bar left under the canvas by an earlier enable. If the found child is not a
		// RectTransform, a new bar is created.
		Transform existing = _canvasRect.Find(barName);
		if (existing != null)
		{
			_bars[index] = existing as RectTransform;
			if (_bars[index] != null)
			{
				return _bars[index];
			}
		}

		var go = new GameObject(barName, typeof(RectTransform), typeof(CanvasRenderer), typeof(Image));
		go.layer = gameObject.layer == 0 ? go.layer : gameObject.layer;
		var rt = go.GetComponent<RectTransform>();
		// Passing false keeps local values, so ApplyBar sets position and size in canvas units.
		rt.SetParent(_canvasRect, false);
		// 黑条不能盖住业务界面；放在最底层，也不接收射线
		rt.SetAsFirstSibling();

		var img = go.GetComponent<Image>();
		img.color = barColor;
		img.raycastTarget = false;
		img.maskable = false;

		_bars[index] = rt;
		return rt;
	}

	private void ApplyBar(RectTransform rt, Vector2 size, Vector2 anchoredPos)
	{
		if (rt == null)
		{
			return;
		}

		// Centre anchors make anchoredPos an offset from the canvas centre, matching the half-size
		// math in UpdateBars.
		rt.anchorMin = new Vector2(0.5f, 0.5f);
		rt.anchorMax = new Vector2(0.5f, 0.5f);
		rt.pivot = new Vector2(0.5f, 0.5f);
		rt.anchoredPosition = anchoredPos;
		rt.sizeDelta = size;
		rt.localScale = Vector3.one;

		var img = rt.GetComponent<Image>();
		if (img != null)
		{
			// barColor is reapplied on every update so an Inspector colour change shows on the
			// next Apply.
			img.color = barColor;
		}
	}

	private void SetBarActive(RectTransform rt, bool active)
	{
		if (rt == null)
		{
			return;
		}
		// Calls SetActive only when the state actually changes.
		if (rt.gameObject.activeSelf != active)
		{
			rt.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// 恢复相机为全屏视口。
	/// </summary>
	public void RestoreCameras()
	{
		// Resets every collected camera to the full screen whether or not this instance owns them,
		// and leaves _cameraOwner unchanged.
		var cams = CollectCameras();
		for (int i = 0; i < cams.Count; i++)
		{
			if (cams[i] != null)
			{
				cams[i].rect = new Rect(0f, 0f, 1f, 1f);
			}
		}
	}

	private void OnDisable()
	{
		// Only the owner restores the cameras. Clearing ownership lets another instance claim the
		// cameras on its next update.
		if (applyCameraLetterbox && _cameraOwner == this)
		{
			RestoreCameras();
			_cameraOwner = null;
		}
	}

	/// <summary>
	/// 获取保护区矩形（以画布中心为原点，单位为设计分辨率）。
	/// </summary>
	public Rect GetSafeRect()
	{
		// Centred on the canvas origin; for example, a 1920×1080 design gives (−960, −540, 1920,
		// 1080).
		return new Rect(
			-designResolution.x * 0.5f,
			-designResolution.y * 0.5f,
			designResolution.x,
			designResolution.y);
	}
}
